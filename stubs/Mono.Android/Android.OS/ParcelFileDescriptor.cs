// Stand-in for Android.OS.ParcelFileDescriptor: an open file handed across processes; here it
// keeps the file's path and mode.
using System;
using Android.Runtime;

namespace Android.OS
{
    public class ParcelFileDescriptor : Java.Lang.Object
    {
        ParcelFileDescriptor(string path, ParcelFileMode mode)
        {
            Path = path;
            Mode = mode;
        }

        internal string Path { get; }

        internal ParcelFileMode Mode { get; }

        public long StatSize => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : -1;

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (file == null || ((mode & ParcelFileMode.Create) == 0 && !file.Exists()))
                throw new Java.IO.FileNotFoundException(file?.Path);
            // No file is opened here, and Create does not create a missing file as it does on
            // Android; only the path and mode are kept.
            return new ParcelFileDescriptor(file.AbsolutePath, mode);
        }

        public void Close() { }
    }

    [Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 268435456,
        WriteOnly = 536870912,
        ReadWrite = 805306368,
        Create = 134217728,
        Truncate = 67108864,
        Append = 33554432,
    }
}
