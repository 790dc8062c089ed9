// Stand-in for Android.Net.Uri: an immutable URI reference (parsed with System.Uri where it is
// absolute, kept as text otherwise).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Net
{
    /// <summary>
    /// Each URI keeps its text, which StringUri splits into scheme, authority, path, query and
    /// fragment. Authority, Host and Fragment come back as written, where Android decodes them.
    /// Parse and FromFile return null for null, where Android throws.
    /// </summary>
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static readonly Uri Empty = new StringUri("");

        protected Uri() { }

        protected Uri(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static Uri Parse(string uriString) => uriString == null ? null : new StringUri(uriString);

        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new StringUri(scheme + ":" + Encode(ssp) + (fragment == null ? "" : "#" + Encode(fragment)));

        public static Uri FromFile(Java.IO.File file) => file == null ? null : new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => baseUri.BuildUpon().AppendEncodedPath(pathSegment).Build();

        /// <summary>
        /// System.Uri.EscapeDataString also escapes ! * ' ( ), which Android's Uri.encode leaves as
        /// they are.
        /// </summary>
        public static string Encode(string s) => s == null ? null : System.Uri.EscapeDataString(s);

        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public abstract string Scheme { get; }
        public abstract string SchemeSpecificPart { get; }
        public abstract string Authority { get; }
        public abstract string Host { get; }
        public abstract int Port { get; }
        public abstract string Path { get; }
        public abstract string EncodedPath { get; }
        public abstract string Query { get; }
        public abstract string EncodedQuery { get; }
        public abstract string Fragment { get; }
        public abstract IList<string> PathSegments { get; }
        public string LastPathSegment => PathSegments.LastOrDefault();
        public bool IsAbsolute => Scheme != null;
        public bool IsRelative => Scheme == null;
        public bool IsHierarchical => Scheme == null || SchemeSpecificPart.StartsWith("/");

        public string GetQueryParameter(string key) => GetQueryParameters(key).FirstOrDefault();

        public IList<string> GetQueryParameters(string key)
        {
            var q = EncodedQuery;
            if (string.IsNullOrEmpty(q))
                return new List<string>();
            return q.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .Where(kv => Decode(kv[0]) == key)
                .Select(kv => kv.Length > 1 ? Decode(kv[1].Replace('+', ' ')) : "").ToList();
        }

        public ICollection<string> QueryParameterNames =>
            string.IsNullOrEmpty(EncodedQuery) ? new List<string>() : EncodedQuery.Split('&').Select(p => Decode(p.Split('=')[0])).Distinct().ToList();

        public Builder BuildUpon() => new Builder().Scheme(Scheme).EncodedAuthority(Authority).EncodedPath(EncodedPath).EncodedQuery(EncodedQuery).EncodedFragment(Fragment);

        public override bool Equals(object obj) => obj is Uri u && u.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();

        public static bool operator ==(Uri a, Uri b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(Uri a, Uri b) => !(a == b);

        sealed class StringUri : Uri
        {
            readonly string _Text;
            readonly string _Scheme, _Ssp, _Authority, _Path, _Query, _Fragment;

            public StringUri(string text)
            {
                _Text = text;
                var rest = text;
                var hash = rest.IndexOf('#');
                if (hash >= 0) { _Fragment = rest.Substring(hash + 1); rest = rest.Substring(0, hash); }
                var colon = rest.IndexOf(':');
                var slash = rest.IndexOf('/');
                if (colon > 0 && (slash < 0 || colon < slash)) { _Scheme = rest.Substring(0, colon); rest = rest.Substring(colon + 1); }
                _Ssp = rest;
                var q = rest.IndexOf('?');
                if (q >= 0) { _Query = rest.Substring(q + 1); rest = rest.Substring(0, q); }
                if (rest.StartsWith("//"))
                {
                    rest = rest.Substring(2);
                    var end = rest.IndexOf('/');
                    _Authority = end < 0 ? rest : rest.Substring(0, end);
                    rest = end < 0 ? "" : rest.Substring(end);
                }
                _Path = rest;
            }

            public override string Scheme => _Scheme;
            public override string SchemeSpecificPart => Decode(_Ssp);
            public override string Authority => _Authority;
            public override string Host
            {
                get
                {
                    if (_Authority == null) return null;
                    var h = _Authority.Substring(_Authority.IndexOf('@') + 1);
                    var c = h.LastIndexOf(':');
                    return c >= 0 && !h.EndsWith("]") ? h.Substring(0, c) : h;
                }
            }
            public override int Port
            {
                get
                {
                    var h = _Authority?.Substring(_Authority.IndexOf('@') + 1);
                    var c = h?.LastIndexOf(':') ?? -1;
                    return c >= 0 && int.TryParse(h.Substring(c + 1), out var p) ? p : -1;
                }
            }
            /// <summary>
            /// An opaque URI such as mailto:a gives a here, where Android's getPath gives null.
            /// </summary>
            public override string Path => string.IsNullOrEmpty(_Path) ? (_Authority == null && _Scheme != null ? null : _Path) : Decode(_Path);
            public override string EncodedPath => _Path;
            public override string Query => _Query == null ? null : Decode(_Query);
            public override string EncodedQuery => _Query;
            public override string Fragment => _Fragment;
            public override IList<string> PathSegments => (_Path ?? "").Split('/').Where(s => s.Length > 0).Select(Decode).ToList();
            public override string ToString() => _Text;
        }

        public sealed class Builder : Java.Lang.Object
        {
            string _Scheme, _Authority, _Path, _Query, _Fragment;

            public Builder() { }

            public Builder Scheme(string scheme) { _Scheme = scheme; return this; }
            public Builder Authority(string authority) { _Authority = authority == null ? null : Encode(authority); return this; }
            public Builder EncodedAuthority(string authority) { _Authority = authority; return this; }
            public Builder Path(string path) { _Path = path == null ? null : string.Join("/", path.Split('/').Select(Encode)); return this; }
            public Builder EncodedPath(string path) { _Path = path; return this; }
            public Builder AppendPath(string segment) => AppendEncodedPath(Encode(segment));
            public Builder AppendEncodedPath(string segment)
            {
                if (string.IsNullOrEmpty(segment)) return this;
                var p = _Path ?? "";
                _Path = p.EndsWith("/") || segment.StartsWith("/") ? p + segment : p + "/" + segment;
                return this;
            }
            /// <summary>
            /// Query and Fragment store their text unchanged, where Android's Builder encodes it
            /// first, so here they act like EncodedQuery and EncodedFragment.
            /// </summary>
            public Builder Query(string query) { _Query = query; return this; }
            public Builder EncodedQuery(string query) { _Query = query; return this; }
            public Builder AppendQueryParameter(string key, string value)
            {
                var pair = Encode(key) + "=" + Encode(value ?? "");
                _Query = string.IsNullOrEmpty(_Query) ? pair : _Query + "&" + pair;
                return this;
            }
            public Builder ClearQuery() { _Query = null; return this; }
            public Builder Fragment(string fragment) { _Fragment = fragment; return this; }
            public Builder EncodedFragment(string fragment) { _Fragment = fragment; return this; }

            public Uri Build()
            {
                var s = "";
                if (_Scheme != null) s += _Scheme + ":";
                if (_Authority != null) s += "//" + _Authority;
                if (_Path != null) s += _Authority != null && _Path.Length > 0 && !_Path.StartsWith("/") ? "/" + _Path : _Path;
                if (_Query != null) s += "?" + _Query;
                if (_Fragment != null) s += "#" + _Fragment;
                return new StringUri(s);
            }

            public override string ToString() => Build().ToString();
        }
    }
}
