// Stand-in for Android.Content.UriMatcher: matches content URIs against authority/path patterns
// ("#" a number segment, "*" any segment) and answers the code given with the pattern.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Content
{
    public class UriMatcher : Java.Lang.Object
    {
        public const int NoMatch = -1;

        readonly int _Root;
        readonly List<KeyValuePair<string[], int>> _Patterns = new List<KeyValuePair<string[], int>>();

        public UriMatcher(int code) { _Root = code; }

        public void AddURI(string authority, string path, int code)
        {
            var segments = new List<string> { authority ?? "" };
            if (!string.IsNullOrEmpty(path))
                segments.AddRange(path.TrimStart('/').Split('/'));
            _Patterns.Add(new KeyValuePair<string[], int>(segments.ToArray(), code));
        }

        public int Match(Android.Net.Uri uri)
        {
            if (uri == null)
                return _Root;
            var segments = new List<string> { uri.Authority ?? "" };
            segments.AddRange(uri.PathSegments);
            if (segments.Count == 1 && segments[0].Length == 0)
                return _Root;
            // Patterns are tried whole, in the order they were added; Android walks a pattern tree
            // segment by segment and never goes back.
            foreach (var p in _Patterns)
                if (p.Key.Length == segments.Count && p.Key.Select((s, i) => Fits(s, segments[i])).All(x => x))
                    return p.Value;
            return NoMatch;
        }

        static bool Fits(string pattern, string segment) =>
            pattern == "*" || (pattern == "#" ? segment.Length > 0 && segment.All(char.IsDigit) : pattern == segment);
    }
}
