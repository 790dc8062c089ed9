// Stand-in for Android.OS.Environment: the device's shared storage, a folder "sdcard" under the
// host's data root (see Android.App.AndroidHost).
using System.IO;
using Android.App;

namespace Android.OS
{
    public static class Environment
    {
        public const string MediaMounted = "mounted";
        public static readonly string DirectoryPictures = "Pictures";
        public static readonly string DirectoryDcim = "DCIM";
        public static readonly string DirectoryDownloads = "Download";
        public static readonly string DirectoryMovies = "Movies";
        public static readonly string DirectoryMusic = "Music";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(AndroidHost.Folder(Path.Combine(AndroidHost.DataRoot, "sdcard")));

        /// <summary>
        /// Always reports mounted, unlike Android, which reports the storage's real state.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File DataDirectory => new Java.IO.File(AndroidHost.DataRoot);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(AndroidHost.Folder(Path.Combine(ExternalStorageDirectory.AbsolutePath, type ?? "")));
    }
}
