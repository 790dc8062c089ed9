// Stand-in for Android.Graphics.BitmapFactory: makes bitmaps from files, streams and bytes. A PNG
// gives its pixels; a JPEG, GIF, BMP or WebP gives its size and type, its pixels left transparent
// (no decoder for them here); anything else gives null, as Android does for what it cannot decode.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;
using BigGustave;

namespace Android.Graphics
{
    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (data == null)
                return null;
            return Decode(new ArraySegment<byte>(data, offset, length).ToArray(), opts);
        }

        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
                return null;
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return Decode(memory.ToArray(), opts);
        }

        public static Task<Bitmap> DecodeStreamAsync(Stream stream) => Task.Run(() => DecodeStream(stream));

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            return pathName != null && File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;
        }

        public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.Run(() => DecodeFile(pathName));

        // A drawable resource: res/drawable*/<name>.png (or .jpg...) of the app's resource folder.
        public static Bitmap DecodeResource(Resources res, int id) => DecodeResource(res, id, null);

        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            var path = Views.AppResourceFiles.FindDrawable(Views.AppResourceFiles.NameOf("Drawable", id));
            return path == null ? null : DecodeFile(path, opts);
        }

        static Bitmap Decode(byte[] data, Options opts)
        {
            string mimeType;
            int width, height;
            if (!ImageHeaders.Read(data, out mimeType, out width, out height))
                return null;
            // InSampleSize is used as given here, but Android rounds it down to a power of 2. A
            // 300-pixel-wide image with a sample size of 3 gets OutWidth 100 here but 150 on
            // Android.
            var sample = opts == null || opts.InSampleSize < 1 ? 1 : opts.InSampleSize;
            if (opts != null)
            {
                opts.OutMimeType = mimeType;
                opts.OutWidth = width / sample;
                opts.OutHeight = height / sample;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            var config = opts?.InPreferredConfig ?? Bitmap.Config.Argb8888;
            var bitmap = mimeType == "image/png"
                ? Bitmap.FromPng(Png.Open(new MemoryStream(data)), config)
                : Bitmap.CreateBitmap(width, height, config);
            return sample == 1 ? bitmap : Bitmap.CreateScaledBitmap(bitmap, width / sample, height / sample, false);
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; }
            /// <summary>
            /// Decode reads only InJustDecodeBounds, InSampleSize and InPreferredConfig. InBitmap,
            /// InMutable, InPurgeable and InTempStorage are kept but ignored here, whereas Android
            /// reuses InBitmap's memory and makes the result mutable when InMutable is set.
            /// </summary>
            public Bitmap InBitmap { get; set; }
            public bool InMutable { get; set; }
            public bool InPurgeable { get; set; }
            public System.Collections.Generic.IList<byte> InTempStorage { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
        }
    }
}
