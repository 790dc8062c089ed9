// Stand-in for Android.Graphics.BitmapFactory: makes bitmaps from files, streams and bytes.
namespace Android.Graphics
{
    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
        }
    }
}
