// Stand-in for Android.Graphics.Bitmap: a picture held in memory; it keeps its size, its config and
// its pixels (one ARGB int each). Compress writes a PNG (any format asked for is written as PNG).
using System;
using System.IO;
using BigGustave;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        readonly int[] _Pixels;

        Bitmap(int width, int height, Config config)
        {
            // Negative sizes are clamped to 0 and a zero size is accepted; Android's CreateBitmap
            // throws IllegalArgumentException for a width or height not above 0.
            Width = Math.Max(0, width);
            Height = Math.Max(0, height);
            _Config = config ?? Config.Argb8888;
            _Pixels = new int[Width * Height];
        }

        Config _Config;

        public int Width { get; }

        public int Height { get; }

        public int Density { get; set; } = 160;

        public bool IsRecycled { get; private set; }

        public Config GetConfig() => _Config;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config);
        }

        // The part of source from (x, y), width by height.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            var result = new Bitmap(width, height, source._Config);
            for (var row = 0; row < result.Height; row++)
                Array.Copy(source._Pixels, (y + row) * source.Width + x, result._Pixels, row * result.Width, result.Width);
            return result;
        }

        // Scaled by taking the nearest source pixel.
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // filter is ignored, so no smoothing is done even when it is true, unlike Android.
            var result = new Bitmap(dstWidth, dstHeight, src._Config);
            for (var y = 0; y < result.Height; y++)
            {
                for (var x = 0; x < result.Width; x++)
                    result._Pixels[y * result.Width + x] = src._Pixels[(y * src.Height / result.Height) * src.Width + x * src.Width / result.Width];
            }
            return result;
        }

        public Bitmap Copy(Config config, bool isMutable)
        {
            // isMutable is ignored and the pixels are copied unchanged whatever the config;
            // Android converts them to the new config.
            var copy = new Bitmap(Width, Height, config);
            Array.Copy(_Pixels, copy._Pixels, _Pixels.Length);
            return copy;
        }

        public int GetPixel(int x, int y) => _Pixels[y * Width + x];

        /// <summary>
        /// Every bitmap takes writes here; Android throws IllegalStateException on an immutable or
        /// recycled one.
        /// </summary>
        public void SetPixel(int x, int y, int color) => _Pixels[y * Width + x] = color;

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (var row = 0; row < height; row++)
                Array.Copy(_Pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
        }

        public void EraseColor(int c)
        {
            for (var i = 0; i < _Pixels.Length; i++)
                _Pixels[i] = c;
        }

        public void Recycle()
        {
            // This only sets the flag: pixel reads and writes keep working, whereas Android throws
            // IllegalStateException after recycling.
            IsRecycled = true;
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (IsRecycled || Width == 0 || Height == 0)
                return false;
            var png = PngBuilder.Create(Width, Height, true);
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    var c = _Pixels[y * Width + x];
                    png.SetPixel(new Pixel((byte)(c >> 16), (byte)(c >> 8), (byte)c, (byte)(c >> 24), false), x, y);
                }
            }
            png.Save(stream);
            return true;
        }

        // A bitmap of a PNG's pixels.
        internal static Bitmap FromPng(Png png, Config config)
        {
            var bitmap = new Bitmap(png.Width, png.Height, config);
            for (var y = 0; y < png.Height; y++)
            {
                for (var x = 0; x < png.Width; x++)
                {
                    var p = png.GetPixel(x, y);
                    bitmap._Pixels[y * bitmap.Width + x] = (p.A << 24) | (p.R << 16) | (p.G << 8) | p.B;
                }
            }
            return bitmap;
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

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
            public static readonly CompressFormat Png = new CompressFormat("PNG");
            public static readonly CompressFormat Webp = new CompressFormat("WEBP");

            readonly string _Name;

            CompressFormat(string name)
            {
                _Name = name;
            }

            public override string ToString() => _Name;
        }
    }
}
