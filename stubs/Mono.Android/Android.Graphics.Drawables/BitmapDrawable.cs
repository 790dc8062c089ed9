// Stand-in for Android.Graphics.Drawables.BitmapDrawable: a drawable that holds a bitmap.
namespace Android.Graphics.Drawables
{
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap != null ? Bitmap.Width : -1;

        public override int IntrinsicHeight => Bitmap != null ? Bitmap.Height : -1;

        public override void Draw(Canvas canvas)
        {
        }
    }
}
