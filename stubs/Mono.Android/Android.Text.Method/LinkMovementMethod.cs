// Stand-in for Android.Text.Method.IMovementMethod and LinkMovementMethod: how a text view moves
// through its text; the link one follows the clickable spans that are touched.
using Android.Runtime;

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}
