// Stand-in for Android.Graphics.Drawables.Icon: a picture named by where it is (a content URI or a
// file path), kept to be drawn later by whoever receives it.
namespace Android.Graphics.Drawables
{
    public sealed class Icon : Java.Lang.Object
    {
        Icon() { }

        internal Android.Net.Uri Uri { get; private set; }

        internal string FilePath { get; private set; }

        public static Icon CreateWithContentUri(Android.Net.Uri uri) => new Icon { Uri = uri };

        public static Icon CreateWithFilePath(string path) => new Icon { FilePath = path };
    }
}
