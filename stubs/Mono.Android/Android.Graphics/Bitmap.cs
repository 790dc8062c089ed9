// Stand-in for Android.Graphics.Bitmap: a picture held in memory; it keeps its size and its pixels
// (one ARGB int each).
using System;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        int[] _Pixels;

        Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            _Config = config;
            _Pixels = new int[Math.Max(0, width) * Math.Max(0, height)];
        }

        readonly Config _Config;

        public int Width { get; }

        public int Height { get; }

        public bool IsRecycled { get; private set; }

        public Config GetConfig() => _Config;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config);
        }

        public int GetPixel(int x, int y) => _Pixels[y * Width + x];

        public void SetPixel(int x, int y, int color) => _Pixels[y * Width + x] = color;

        public void Recycle()
        {
            IsRecycled = true;
        }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config("ARGB_8888");
            public static readonly Config Rgb565 = new Config("RGB_565");
            public static readonly Config Alpha8 = new Config("ALPHA_8");

            readonly string _Name;

            Config(string name)
            {
                _Name = name;
            }

            public override string ToString() => _Name;
        }
    }
}
