// Part of the stand-in for Android's image decoders: the type and size an image file's header gives.
using System;

namespace Android.Graphics
{
    /// <summary>
    /// Reads MIME type, width and height from the start of PNG, GIF, BMP, WebP or JPEG bytes; true
    /// only if a format matched and both sizes are positive.
    /// </summary>
    internal static class ImageHeaders
    {
        internal static bool Read(byte[] d, out string mimeType, out int width, out int height)
        {
            mimeType = null;
            width = height = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                mimeType = "image/png";
                width = BigEndian(d, 16);
                height = BigEndian(d, 20);
            }
            else if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
            {
                mimeType = "image/gif";
                width = d[6] | d[7] << 8;
                height = d[8] | d[9] << 8;
            }
            else if (d.Length >= 26 && d[0] == 'B' && d[1] == 'M')
            {
                mimeType = "image/bmp";
                width = BitConverter.ToInt32(d, 18);
                height = Math.Abs(BitConverter.ToInt32(d, 22));
            }
            else if (d.Length >= 30 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F' && d[8] == 'W' && d[9] == 'E' && d[10] == 'B' && d[11] == 'P')
            {
                mimeType = "image/webp";
                if (d[15] == 'X')
                {
                    width = 1 + (d[24] | d[25] << 8 | d[26] << 16);
                    height = 1 + (d[27] | d[28] << 8 | d[29] << 16);
                }
                else if (d[15] == 'L')
                {
                    var bits = d[21] | d[22] << 8 | d[23] << 16 | d[24] << 24;
                    width = 1 + (bits & 0x3fff);
                    height = 1 + ((bits >> 14) & 0x3fff);
                }
                else
                {
                    width = (d[26] | d[27] << 8) & 0x3fff;
                    height = (d[28] | d[29] << 8) & 0x3fff;
                }
            }
            else if (d.Length >= 4 && d[0] == 0xff && d[1] == 0xd8)
            {
                // The first start-of-frame marker holds the size.
                for (var i = 2; i + 9 < d.Length;)
                {
                    if (d[i] != 0xff)
                        break;
                    var marker = d[i + 1];
                    var length = d[i + 2] << 8 | d[i + 3];
                    // C4, C8 and CC share the SOF range but are not frame headers, so they are
                    // skipped.
                    if (marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc)
                    {
                        mimeType = "image/jpeg";
                        height = d[i + 5] << 8 | d[i + 6];
                        width = d[i + 7] << 8 | d[i + 8];
                        break;
                    }
                    i += 2 + length;
                }
            }
            return mimeType != null && width > 0 && height > 0;
        }

        static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
    }
}
