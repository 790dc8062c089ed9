// Stand-in for Android.Media.ExifInterface: the EXIF tags of a JPEG file. The orientation tag is
// read from the file's APP1 (Exif) segment; other tags are not looked for.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Media
{
    /// <summary>
    /// Only a JPEG's orientation is read. Any other tag gives the default value, or null from
    /// GetAttribute, even when the file holds it. Android's ExifInterface reads all the standard
    /// tags.
    /// </summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public const int OrientationUndefined = 0;
        public const int OrientationNormal = 1;
        public const int OrientationRotate180 = 3;
        public const int OrientationRotate90 = 6;
        public const int OrientationRotate270 = 8;

        readonly int _Orientation;

        public ExifInterface(string filename)
        {
            // A missing file throws .NET's FileNotFoundException here, not Java's IOException.
            using (var f = File.OpenRead(filename))
                _Orientation = ReadOrientation(f);
        }

        protected ExifInterface(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int GetAttributeInt(string tag, int defaultValue) =>
            tag == TagOrientation && _Orientation > 0 ? _Orientation : defaultValue;

        public string GetAttribute(string tag) => tag == TagOrientation && _Orientation > 0 ? _Orientation.ToString() : null;

        // Walks the JPEG segments to APP1 "Exif", then IFD0's entries for tag 0x0112.
        static int ReadOrientation(System.IO.Stream s)
        {
            var r = new BinaryReader(s);
            if (s.Length < 4 || r.ReadByte() != 0xFF || r.ReadByte() != 0xD8)
                return 0;
            while (s.Position + 4 <= s.Length)
            {
                if (r.ReadByte() != 0xFF)
                    return 0;
                var marker = r.ReadByte();
                var length = (r.ReadByte() << 8) | r.ReadByte();
                var next = s.Position + length - 2;
                if (marker == 0xE1 && length >= 16)
                {
                    var head = r.ReadBytes(6);
                    if (head[0] == 'E' && head[1] == 'x' && head[2] == 'i' && head[3] == 'f')
                        return ReadTiff(r.ReadBytes(length - 8));
                }
                if (marker == 0xDA)
                    return 0;
                s.Position = next;
            }
            return 0;
        }

        static int ReadTiff(byte[] t)
        {
            if (t.Length < 8)
                return 0;
            var little = t[0] == 'I';
            int U16(int o) => o + 2 > t.Length ? 0 : little ? t[o] | (t[o + 1] << 8) : (t[o] << 8) | t[o + 1];
            int U32(int o) => o + 4 > t.Length ? 0 : little ? t[o] | (t[o + 1] << 8) | (t[o + 2] << 16) | (t[o + 3] << 24) : (t[o] << 24) | (t[o + 1] << 16) | (t[o + 2] << 8) | t[o + 3];
            var ifd = U32(4);
            var count = U16(ifd);
            for (var i = 0; i < count; i++)
            {
                var e = ifd + 2 + i * 12;
                if (U16(e) == 0x0112)
                    return U16(e + 8);
            }
            return 0;
        }
    }
}
