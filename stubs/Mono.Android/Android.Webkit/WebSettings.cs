// Stand-in for Android.Webkit.WebSettings: a web view's settings, kept as set.
using System;
using Android.Runtime;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }

        protected WebSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public enum RenderPriority
        {
            Normal = 0,
            High = 1,
            Low = 2,
        }

        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool LightTouchEnabled { get; set; }
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;
        /// <summary>
        /// A fixed string in this stub; Android builds it from the device and the WebView, and
        /// setting null restores that default, where here null is kept.
        /// </summary>
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 5.0; stand-in) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/37.0.0.0 Mobile Safari/537.36";
        public int TextZoom { get; set; } = 100;

        public bool SupportZoom { get; private set; } = true;
        public RenderPriority Priority { get; private set; } = RenderPriority.Normal;
        public bool GeolocationEnabled { get; private set; } = true;
        public string GeolocationDatabasePath { get; private set; }

        public void SetSupportZoom(bool support) => SupportZoom = support;
        public void SetRenderPriority(RenderPriority priority) => Priority = priority;
        public void SetGeolocationEnabled(bool flag) => GeolocationEnabled = flag;
        public void SetGeolocationDatabasePath(string databasePath) => GeolocationDatabasePath = databasePath;
    }

    public enum CacheModes
    {
        Default = -1,
        Normal = 0,
        CacheElseNetwork = 1,
        NoCache = 2,
        CacheOnly = 3,
    }

    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }
}
