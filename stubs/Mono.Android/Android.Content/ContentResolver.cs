// Stand-in for Android.Content.ContentResolver: the way to other apps' data by content URI. Here
// "file:" URIs open local files; no other content provider answers (queries give no cursor).
using System;
using System.IO;
using Android.Runtime;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public const string SchemeContent = "content";
        public const string SchemeFile = "file";
        public const string SchemeAndroidResource = "android.resource";

        protected ContentResolver() { }

        static string LocalPath(Android.Net.Uri uri) => uri != null && uri.Scheme == SchemeFile ? uri.Path : null;

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var p = LocalPath(uri);
            if (p == null)
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return new FileStream(p, FileMode.Open, FileAccess.Read);
        }

        public Stream OpenOutputStream(Android.Net.Uri uri)
        {
            var p = LocalPath(uri);
            if (p == null)
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return new FileStream(p, FileMode.Create, FileAccess.Write);
        }

        public string GetType(Android.Net.Uri uri) => null;

        public void NotifyChange(Android.Net.Uri uri, Android.Database.ContentObserver observer) { }
    }
}
