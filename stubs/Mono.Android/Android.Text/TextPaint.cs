// Stand-in for Android.Text.TextPaint: the paint a text view draws its text with.
using Android.Graphics;

namespace Android.Text
{
    public class TextPaint : Paint
    {
        public TextPaint()
        {
        }
    }
}
