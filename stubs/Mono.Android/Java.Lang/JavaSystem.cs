// Stand-in for Java.Lang.JavaSystem (java.lang.System): time, properties and the GC hint.
using System;

namespace Java.Lang
{
    public static class JavaSystem
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeMillis() => (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;

        public static long NanoTime() => (long)(System.Diagnostics.Stopwatch.GetTimestamp() * (1e9 / System.Diagnostics.Stopwatch.Frequency));

        public static void Gc() => GC.Collect();

        public static string GetProperty(string key) => Environment.GetEnvironmentVariable(key);

        public static string LineSeparator() => Environment.NewLine;
    }
}
