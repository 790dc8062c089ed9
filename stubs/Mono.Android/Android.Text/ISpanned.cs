// Stand-in for Android.Text.ISpanned and ISpannable: text with markup objects over ranges of it.
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Object what, int start, int end, SpanTypes flags);
    }
}
