// Stand-in for the CropImage library's CropImageLib.Util: picture helpers; rotateImage turns a
// bitmap by a right angle (the degrees are rounded to the nearest one).
using System;
using Android.Graphics;

namespace CropImageLib
{
    public class Util : Java.Lang.Object
    {
        public static Bitmap rotateImage(Bitmap src, float degree)
        {
            if (src == null)
                return null;
            var quarterTurns = (((int)Math.Round(degree / 90.0)) % 4 + 4) % 4;
            if (quarterTurns == 0)
                return src;
            int w = src.Width, h = src.Height;
            var result = quarterTurns == 2 ? Bitmap.CreateBitmap(w, h, src.GetConfig()) : Bitmap.CreateBitmap(h, w, src.GetConfig());
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    var c = src.GetPixel(x, y);
                    switch (quarterTurns)
                    {
                        case 1: result.SetPixel(h - 1 - y, x, c); break;
                        case 2: result.SetPixel(w - 1 - x, h - 1 - y, c); break;
                        default: result.SetPixel(y, w - 1 - x, c); break;
                    }
                }
            }
            return result;
        }
    }
}
