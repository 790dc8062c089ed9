// Stand-in for Android.OS.SystemClock and Process: the uptime clock, and this process's ids.
using System;
using System.Diagnostics;

namespace Android.OS
{
    public static class SystemClock
    {
        static readonly Stopwatch Since = Stopwatch.StartNew();

        // Milliseconds since the stand-in device (this process) started.
        public static long UptimeMillis() => Since.ElapsedMilliseconds;

        public static long ElapsedRealtime() => Since.ElapsedMilliseconds;

        public static void Sleep(long ms) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(ms));
    }

    public static class Process
    {
        // The app's user id: Android gives apps ids from 10000; this one app has the first.
        public const int FirstApplicationUid = 10000;

        public static int MyPid() => System.Environment.ProcessId;

        public static int MyUid() => FirstApplicationUid;
    }
}
