// Stand-in for Android.Text.Html: turns HTML into styled text. Nothing is styled here: the result
// is the HTML's text (tags dropped, <br> and </p> as line breaks, entities decoded).
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Text
{
    public class Html : Java.Lang.Object
    {
        public static ISpanned FromHtml(string source)
        {
            if (source == null)
                return new SpannableString("");
            var text = Regex.Replace(source, @"<\s*br\s*/?\s*>|<\s*/\s*p\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            return new SpannableString(WebUtility.HtmlDecode(text));
        }

        public static ISpanned FromHtml(string source, IImageGetter imageGetter, ITagHandler tagHandler)
        {
            return FromHtml(source);
        }

        public interface IImageGetter : IJavaObject
        {
            Drawable GetDrawable(string source);
        }

        public interface ITagHandler : IJavaObject
        {
        }
    }
}
