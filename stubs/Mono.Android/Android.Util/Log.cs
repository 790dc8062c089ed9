// Stand-in for Android.Util.Log: the system log, written here to standard error.
using System;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public static class Log
    {
        static readonly object Gate = new object();

        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            var line = priority.ToString().Substring(0, 1) + "/" + tag + ": " + msg;
            lock (Gate)
                Console.Error.WriteLine(line);
            return line.Length;
        }

        static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);

        static string With(string msg, Java.Lang.Throwable tr) => tr == null ? msg : msg + "\n" + tr;

        public static int Verbose(string tag, string msg) => WriteLine(LogPriority.Verbose, tag, msg);
        public static int Verbose(string tag, string format, params object[] args) => WriteLine(LogPriority.Verbose, tag, Format(format, args));
        public static int Debug(string tag, string msg) => WriteLine(LogPriority.Debug, tag, msg);
        public static int Debug(string tag, string format, params object[] args) => WriteLine(LogPriority.Debug, tag, Format(format, args));
        public static int Debug(string tag, string msg, Java.Lang.Throwable tr) => WriteLine(LogPriority.Debug, tag, With(msg, tr));
        public static int Info(string tag, string msg) => WriteLine(LogPriority.Info, tag, msg);
        public static int Info(string tag, string format, params object[] args) => WriteLine(LogPriority.Info, tag, Format(format, args));
        public static int Warn(string tag, string msg) => WriteLine(LogPriority.Warn, tag, msg);
        public static int Warn(string tag, string format, params object[] args) => WriteLine(LogPriority.Warn, tag, Format(format, args));
        public static int Warn(string tag, string msg, Java.Lang.Throwable tr) => WriteLine(LogPriority.Warn, tag, With(msg, tr));
        public static int Error(string tag, string msg) => WriteLine(LogPriority.Error, tag, msg);
        public static int Error(string tag, string format, params object[] args) => WriteLine(LogPriority.Error, tag, Format(format, args));
        public static int Error(string tag, string msg, Java.Lang.Throwable tr) => WriteLine(LogPriority.Error, tag, With(msg, tr));
        public static int Wtf(string tag, string msg) => WriteLine(LogPriority.Assert, tag, msg);

        /// <summary>
        /// Always true here, unlike Android, where a tag's default level is Info, so Debug and
        /// Verbose are not loggable until the level is set lower.
        /// </summary>
        public static bool IsLoggable(string tag, LogPriority level) => true;

        public static string GetStackTraceString(Java.Lang.Throwable tr) => tr?.ToString() ?? "";
    }
}
