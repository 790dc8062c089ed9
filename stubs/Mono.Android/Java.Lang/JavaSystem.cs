// Stand-in for Java.Lang.JavaSystem (java.lang.System): time, properties and the GC hint. The
// standard properties answer what this runtime and machine are; others are unset (null).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Java.Lang
{
    public static class JavaSystem
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeMillis() => (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;

        public static long NanoTime() => (long)(System.Diagnostics.Stopwatch.GetTimestamp() * (1e9 / System.Diagnostics.Stopwatch.Frequency));

        /// <summary>
        /// Forces a full .NET collection at once, where Java's System.gc is only a request.
        /// </summary>
        public static void Gc() => GC.Collect();

        public static string GetProperty(string key)
        {
            switch (key)
            {
                // The machine's name for its processor, as Android's kernel gives it (uname -m).
                case "os.arch":
                    switch (RuntimeInformation.OSArchitecture)
                    {
                        case Architecture.X64: return "x86_64";
                        case Architecture.X86: return "i686";
                        case Architecture.Arm64: return "aarch64";
                        case Architecture.Arm: return "armv7l";
                        default: return RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
                    }
                case "os.name": return "Linux";
                case "os.version": return Environment.OSVersion.Version.ToString();
                case "java.io.tmpdir": return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
                case "user.dir": return Environment.CurrentDirectory;
                case "user.home": return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                case "user.name": return Environment.UserName;
                case "file.separator": return Path.DirectorySeparatorChar.ToString();
                case "path.separator": return Path.PathSeparator.ToString();
                case "line.separator": return LineSeparator();
                default: return null;
            }
        }

        public static string LineSeparator() => Environment.NewLine;
    }
}
