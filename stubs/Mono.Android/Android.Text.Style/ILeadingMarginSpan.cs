// Stand-in for Android.Text.Style.ILeadingMarginSpan and its LeadingMarginSpan2: a span that
// indents the first lines of a paragraph.
using Android.Graphics;
using Android.Runtime;

namespace Android.Text.Style
{
    public interface ILeadingMarginSpan : IJavaObject
    {
        void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom, Java.Lang.ICharSequence text, int start, int end, bool first, Layout layout);
        int GetLeadingMargin(bool first);
    }

    public interface ILeadingMarginSpanLeadingMarginSpan2 : ILeadingMarginSpan
    {
        int LeadingMarginLineCount { get; }
    }
}
