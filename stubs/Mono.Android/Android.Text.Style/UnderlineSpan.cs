// Stand-in for Android.Text.Style.UnderlineSpan: an underline over a range of text.
namespace Android.Text.Style
{
    public class UnderlineSpan : Java.Lang.Object
    {
    }
}
