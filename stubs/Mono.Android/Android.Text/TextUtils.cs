// Stand-in for Android.Text.TextUtils: text helpers; here only where a long text is cut.
namespace Android.Text
{
    public class TextUtils : Java.Lang.Object
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            public static readonly TruncateAt Start = new TruncateAt();
            public static readonly TruncateAt Middle = new TruncateAt();
            public static readonly TruncateAt End = new TruncateAt();
            public static readonly TruncateAt Marquee = new TruncateAt();
        }
    }
}
