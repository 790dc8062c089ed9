// Stand-in for Android.Graphics.Shader and BitmapShader: what a paint fills with.
namespace Android.Graphics
{
    public class Shader : Java.Lang.Object
    {
        internal Matrix LocalMatrix { get; private set; }

        public void SetLocalMatrix(Matrix localM)
        {
            LocalMatrix = localM;
        }

        public enum TileMode
        {
            Clamp = 0,
            Repeat = 1,
            Mirror = 2,
        }
    }

    public class BitmapShader : Shader
    {
        /// <summary>
        /// The tile modes are ignored here, unlike Android, which tiles the bitmap by them.
        /// </summary>
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY)
        {
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; }
    }
}
