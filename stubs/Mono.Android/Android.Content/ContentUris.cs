// Stand-in for Android.Content.ContentUris: a content URI's trailing id.
using System;

namespace Android.Content
{
    public static class ContentUris
    {
        // The last path segment as a number, or -1 when there is none.
        public static long ParseId(Android.Net.Uri contentUri)
        {
            var last = contentUri?.LastPathSegment;
            if (last == null)
                return -1;
            if (!long.TryParse(last, out var id))
                throw new Java.Lang.NumberFormatException("Invalid long: \"" + last + "\"");
            return id;
        }

        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            contentUri.BuildUpon().AppendEncodedPath(id.ToString()).Build();
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }
}
