// Stand-in for the TraceWriter of HockeyApp's Xamarin SDK, the helper that writes a managed
// exception as a crash trace for HockeyApp's CrashManager to find and report. Here the trace,
// with the listener's description, is written to a file of its own in HockeyApp's files folder
// (Constants.FilesPath, else the app's files folder); the CrashManager binding reaches no
// service on this machine, so nothing sends it.
using System;
using System.IO;

namespace Net.Hockeyapp.Android
{
    public static class TraceWriter
    {
        static CrashManagerListener _Listener;

        public static void Initialize(CrashManagerListener listener)
        {
            _Listener = listener;
        }

        public static void WriteTrace(object exception)
        {
            var folder = Constants.FilesPath ?? global::Android.App.Application.Context.FilesDir.AbsolutePath;
            Directory.CreateDirectory(folder);
            var trace = "Date: " + DateTime.UtcNow.ToString("o") + Environment.NewLine
                + exception + Environment.NewLine;
            if (_Listener != null && _Listener.Description != null)
                trace += Environment.NewLine + _Listener.Description + Environment.NewLine;
            File.WriteAllText(Path.Combine(folder, Guid.NewGuid() + ".stacktrace"), trace);
        }
    }
}
