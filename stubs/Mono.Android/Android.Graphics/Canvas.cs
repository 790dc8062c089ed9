// Stand-in for Android.Graphics.Canvas: what a view draws on; it draws nothing visible.
namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; }
    }
}
