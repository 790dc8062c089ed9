// Stand-in for Android.Text.Style.ClickableSpan: a span that reacts when its text is clicked.
using Android.Views;

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);
    }
}
