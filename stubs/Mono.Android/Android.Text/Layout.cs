// Stand-in for Android.Text.Layout: how a text is laid out in lines.
namespace Android.Text
{
    public abstract class Layout : Java.Lang.Object
    {
    }
}
