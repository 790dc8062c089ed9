// Stand-in for Xamarin.Android's Android.Graphics.Color: an ARGB color value.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _Argb;

        public Color(int argb)
        {
            _Argb = argb;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            _Argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
        }

        public byte A => (byte)(_Argb >> 24);
        public byte R => (byte)(_Argb >> 16);
        public byte G => (byte)(_Argb >> 8);
        public byte B => (byte)_Argb;

        public int ToArgb() => _Argb;

        public static implicit operator int(Color c) => c._Argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        // "#RRGGBB", "#AARRGGBB" or one of the color names Android knows; black for anything else.
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#", StringComparison.Ordinal))
            {
                var hex = colorString.Substring(1);
                uint value;
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                    return new Color((int)(hex.Length == 6 ? value | 0xff000000 : value));
            }
            // Android also knows names such as green, yellow, cyan and magenta, but here they fall
            // through to black.
            switch (colorString?.ToLowerInvariant())
            {
                case "white": return White;
                case "red": return Red;
                case "blue": return Blue;
                case "gray": case "grey": return Gray;
                case "lightgray": case "lightgrey": return LightGray;
                case "darkgray": case "darkgrey": return DarkGray;
                case "transparent": return Transparent;
            }
            // Android throws IllegalArgumentException for a string it cannot parse, but this stub
            // gives black instead.
            return Black;
        }

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color White => new Color(unchecked((int)0xffffffff));
        public static Color WhiteSmoke => new Color(unchecked((int)0xfff5f5f5));
        public static Color Red => new Color(unchecked((int)0xffff0000));
        public static Color Blue => new Color(unchecked((int)0xff0000ff));
        public static Color Gray => new Color(unchecked((int)0xff808080));
        public static Color LightGray => new Color(unchecked((int)0xffd3d3d3));
        public static Color DarkGray => new Color(unchecked((int)0xffa9a9a9));

        public override string ToString() => "#" + _Argb.ToString("x8");
    }
}
