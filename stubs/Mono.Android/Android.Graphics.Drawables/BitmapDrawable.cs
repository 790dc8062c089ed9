// Stand-in for Android.Graphics.Drawables.BitmapDrawable: a drawable that holds a bitmap.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Resources res, Bitmap bitmap) : this(bitmap)
        {
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap != null ? Bitmap.Width : -1;

        public override int IntrinsicHeight => Bitmap != null ? Bitmap.Height : -1;

        internal Shader.TileMode TileModeX { get; private set; }

        internal Shader.TileMode TileModeY { get; private set; }

        public void SetTileModeXY(Shader.TileMode xmode, Shader.TileMode ymode)
        {
            TileModeX = xmode;
            TileModeY = ymode;
        }

        /// <summary>
        /// This draws nothing, whereas Android's BitmapDrawable paints its bitmap onto the canvas.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
        }
    }
}
