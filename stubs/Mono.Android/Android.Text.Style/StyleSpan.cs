// Stand-in for Android.Text.Style.StyleSpan: bold or italic over a range of text.
using Android.Graphics;

namespace Android.Text.Style
{
    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }
    }
}
