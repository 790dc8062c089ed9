// Stand-in for Android.Webkit.CookieManager: the web views' cookies, kept per host in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Webkit
{
    public class CookieManager : Java.Lang.Object
    {
        readonly Dictionary<string, Dictionary<string, string>> _Cookies = new Dictionary<string, Dictionary<string, string>>();

        protected CookieManager() { }

        public static CookieManager Instance { get; } = new CookieManager();

        static string Host(string url) => Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.Host : url ?? "";

        // Keeps "name=value" (what comes before the first ';') under the URL's host.
        public void SetCookie(string url, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            // Attributes after the first ';' (Expires, Max-Age, Domain, Path) are dropped in this
            // stub, so an expired cookie is kept, where Android removes it.
            var pair = value.Split(';')[0];
            var eq = pair.IndexOf('=');
            var name = (eq < 0 ? pair : pair.Substring(0, eq)).Trim();
            lock (_Cookies)
            {
                if (!_Cookies.TryGetValue(Host(url), out var jar))
                    _Cookies[Host(url)] = jar = new Dictionary<string, string>();
                jar[name] = eq < 0 ? "" : pair.Substring(eq + 1).Trim();
            }
        }

        public string GetCookie(string url)
        {
            // Only cookies stored under exactly this host come back here; Android also matches
            // cookies by their Domain and Path attributes.
            lock (_Cookies)
                return _Cookies.TryGetValue(Host(url), out var jar) && jar.Count > 0
                    ? string.Join("; ", jar.Select(kv => kv.Key + "=" + kv.Value))
                    : null;
        }

        public bool HasCookies()
        {
            lock (_Cookies)
                return _Cookies.Values.Any(j => j.Count > 0);
        }

        public void RemoveAllCookie()
        {
            lock (_Cookies)
                _Cookies.Clear();
        }

        public bool AcceptCookie { get; private set; } = true;

        public void SetAcceptCookie(bool accept) => AcceptCookie = accept;
    }
}
