// Stand-in for Android.Text.Util.Linkify: finds links in a text view's text; a text view keeps the
// kinds of links it was asked to find.
using System;
using Android.Widget;

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        None = 0,
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15,
    }

    public class Linkify : Java.Lang.Object
    {
        public static bool AddLinks(TextView text, MatchOptions mask)
        {
            text.AutoLinkMask = mask;
            return mask != MatchOptions.None;
        }
    }
}
