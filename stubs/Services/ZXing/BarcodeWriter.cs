// Stands in for the Android build of ZXing.Net's BarcodeWriter and BitmapRenderer, which
// write a barcode into an Android Bitmap (the served ZXing.Net package is its .NET build and
// has no Android output). The barcode itself is encoded by the package; this only renders
// its modules, dark on light, into the Bitmap.
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
        public BarcodeWriter()
        {
            Renderer = new BitmapRenderer();
        }
    }
}

namespace ZXing.Rendering
{
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public BitmapRenderer()
        {
            Foreground = Color.Black;
            Background = Color.White;
        }

        public Color Foreground { get; set; }

        public Color Background { get; set; }

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var width = matrix.Width;
            var height = matrix.Height;
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            int dark = Foreground;
            int light = Background;
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, matrix[x, y] ? dark : light);
            }
            return bitmap;
        }
    }
}
