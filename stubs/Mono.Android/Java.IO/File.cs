// Stand-in for Java.IO.File (java.io.File): a path on the local file system.
using System;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Java.IO
{
    public class File : Java.Lang.Object, ISerializable
    {
        public static readonly string Separator = System.IO.Path.DirectorySeparatorChar.ToString();

        readonly string _Path;

        public File(string path) { _Path = path ?? ""; }

        public File(string parent, string child) { _Path = parent == null ? child : System.IO.Path.Combine(parent, child); }

        public File(File parent, string child) : this(parent?._Path, child) { }

        public File(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { _Path = ""; }

        public string Path => _Path;

        public string AbsolutePath => System.IO.Path.GetFullPath(_Path.Length == 0 ? "." : _Path);

        public File AbsoluteFile => new File(AbsolutePath);

        /// <summary>
        /// Symbolic links are not resolved here, unlike Java's getCanonicalPath.
        /// </summary>
        public string CanonicalPath => AbsolutePath;

        public string Name => System.IO.Path.GetFileName(_Path.TrimEnd(System.IO.Path.DirectorySeparatorChar));

        /// <summary>
        /// Taken from the absolute path, so a bare name such as "a" gives the current directory,
        /// where Java gives null.
        /// </summary>
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);

        public File ParentFile => Parent == null ? null : new File(Parent);

        public bool Exists() => System.IO.File.Exists(_Path) || Directory.Exists(_Path);

        public bool IsFile => System.IO.File.Exists(_Path);

        public bool IsDirectory => Directory.Exists(_Path);

        public long Length() => System.IO.File.Exists(_Path) ? new FileInfo(_Path).Length : 0;

        public long LastModified() => Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(_Path)).ToUnixTimeMilliseconds() : 0;

        /// <summary>
        /// Only existence is checked in this stub, while Java also checks the file's permissions.
        /// </summary>
        public bool CanRead() => Exists();

        public bool CanWrite() => Exists();

        public bool Mkdir()
        {
            if (Exists() || !Directory.Exists(Parent ?? ""))
                return false;
            Directory.CreateDirectory(_Path);
            return true;
        }

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            Directory.CreateDirectory(_Path);
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            using (System.IO.File.Create(_Path)) { }
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(_Path))
            {
                System.IO.File.Delete(_Path);
                return true;
            }
            if (Directory.Exists(_Path) && !Directory.EnumerateFileSystemEntries(_Path).Any())
            {
                Directory.Delete(_Path);
                return true;
            }
            return false;
        }

        public bool RenameTo(File dest)
        {
            if (dest == null || !Exists())
                return false;
            if (IsFile)
                System.IO.File.Move(_Path, dest._Path, true);
            else
                Directory.Move(_Path, dest._Path);
            return true;
        }

        public string[] List() => IsDirectory ? Directory.EnumerateFileSystemEntries(_Path).Select(System.IO.Path.GetFileName).ToArray() : null;

        public File[] ListFiles() => IsDirectory ? Directory.EnumerateFileSystemEntries(_Path).Select(p => new File(p)).ToArray() : null;

        public override string ToString() => _Path;
        public override bool Equals(object obj) => obj is File f && f._Path == _Path;
        public override int GetHashCode() => _Path.GetHashCode();

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            // The prefix is not checked here, while Java throws IllegalArgumentException for one
            // shorter than three characters.
            var dir = directory?.AbsolutePath ?? System.IO.Path.GetTempPath();
            var path = System.IO.Path.Combine(dir, prefix + Guid.NewGuid().ToString("N") + (suffix ?? ".tmp"));
            using (System.IO.File.Create(path)) { }
            return new File(path);
        }

        public static File CreateTempFile(string prefix, string suffix) => CreateTempFile(prefix, suffix, null);
    }
}
