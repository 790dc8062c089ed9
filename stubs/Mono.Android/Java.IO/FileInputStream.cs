// Stand-in for Java.IO.FileInputStream and FileDescriptor (java.io): a file opened for reading;
// the descriptor names the file.
using System;
using Android.Runtime;

namespace Java.IO
{
    public class FileInputStream : InputStream
    {
        readonly System.IO.FileStream _Stream;

        public FileInputStream(File file) : this(file?.AbsolutePath) { }

        public FileInputStream(string name)
        {
            // A null name throws FileNotFoundException here, where Java throws
            // NullPointerException.
            if (name == null || !System.IO.File.Exists(name))
                throw new FileNotFoundException(name);
            _Stream = new System.IO.FileStream(name, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            FD = new FileDescriptor(name);
        }

        protected FileInputStream(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FileDescriptor FD { get; }

        public int Available() => _Stream == null ? 0 : (int)Math.Min(int.MaxValue, _Stream.Length - _Stream.Position);

        public int Read() => _Stream?.ReadByte() ?? -1;

        public int Read(byte[] buffer, int offset, int length)
        {
            var n = _Stream?.Read(buffer, offset, length) ?? 0;
            return n == 0 && length > 0 ? -1 : n;
        }

        public void Close() => _Stream?.Dispose();
    }

    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) { Path = path; }

        internal string Path { get; }

        /// <summary>
        /// This stays true after Close while the file exists, where Java's turns false once the
        /// stream is closed.
        /// </summary>
        public bool Valid() => Path != null && System.IO.File.Exists(Path);
    }
}
