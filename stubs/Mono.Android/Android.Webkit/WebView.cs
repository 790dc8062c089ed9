// Stand-in for Android.Webkit.WebView: a view that shows web content. There is no browser engine
// here: the view keeps what it was asked to show (Url, or the HTML given to LoadData…) and its
// settings and bridges, and tells its clients the page started and finished loading (on the main
// looper, as Android does). Scripts do not run.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        readonly Dictionary<string, Java.Lang.Object> _Interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly List<string> _History = new List<string>();
        WebViewClient _Client;
        WebChromeClient _ChromeClient;

        public WebView(Context context) : base(context) { }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public string OriginalUrl { get; private set; }

        /// <summary>
        /// Title is never set here, as no page is read; Android sets it from the page and calls
        /// OnReceivedTitle.
        /// </summary>
        public string Title { get; private set; }

        // The HTML last given with LoadData/LoadDataWithBaseURL (null after LoadUrl).
        public string Data { get; private set; }

        public string MimeType { get; private set; }

        public int Progress { get; private set; }

        public bool IsPaused { get; private set; }

        public bool IsDestroyed { get; private set; }

        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => _Interfaces;

        /// <summary>
        /// Does nothing in this stub; Android turns on remote debugging of the app's web views.
        /// </summary>
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }

        public void SetWebViewClient(WebViewClient client) => _Client = client;

        public void SetWebChromeClient(WebChromeClient client) => _ChromeClient = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
        {
            if (interfaceName != null)
                _Interfaces[interfaceName] = obj;
        }

        public void RemoveJavascriptInterface(string interfaceName) => _Interfaces.Remove(interfaceName);

        public void LoadUrl(string url) => LoadUrl(url, null);

        /// <summary>
        /// The headers are ignored in this stub; Android sends them with the request.
        /// </summary>
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            if (IsDestroyed)
                return;
            Data = null;
            MimeType = null;
            Navigate(url);
        }

        public void LoadData(string data, string mimeType, string encoding) => LoadDataWithBaseURL(null, data, mimeType, encoding, null);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            if (IsDestroyed)
                return;
            Data = data;
            MimeType = mimeType;
            Navigate(baseUrl ?? "about:blank");
        }

        void Navigate(string url)
        {
            Url = url;
            OriginalUrl = url;
            Progress = 0;
            _History.Add(url);
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (IsDestroyed || Url != url)
                    return;
                _Client?.OnPageStarted(this, url, null);
                Progress = 100;
                _ChromeClient?.OnProgressChanged(this, 100);
                _Client?.OnPageFinished(this, url);
            });
        }

        /// <summary>
        /// The script is not run here: the callback always gets the string "null", where Android
        /// passes the script's result as JSON.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) =>
            new Handler(Looper.MainLooper).Post(() => resultCallback?.OnReceiveValue(new Java.Lang.String("null")));

        public bool CanGoBack() => _History.Count > 1;

        public void GoBack()
        {
            if (!CanGoBack())
                return;
            _History.RemoveAt(_History.Count - 1);
            var previous = _History[_History.Count - 1];
            _History.RemoveAt(_History.Count - 1);
            // Going back to a page given by LoadData loads its URL here with Data and MimeType
            // cleared; Android shows the earlier content again.
            LoadUrl(previous);
        }

        public void Reload()
        {
            if (Url != null)
            {
                _History.RemoveAt(_History.Count - 1);
                Navigate(Url);
            }
        }

        public void StopLoading() { }

        public void ClearCache(bool includeDiskFiles) { }

        public void ClearHistory() => _History.Clear();

        public void ClearFormData() { }

        public void FreeMemory() { }

        public void OnPause() => IsPaused = true;

        public void OnResume() => IsPaused = false;

        public void PauseTimers() { }

        public void ResumeTimers() { }

        public void Destroy()
        {
            IsDestroyed = true;
            _Interfaces.Clear();
        }
    }

    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    // Marks a method of a bridge object (AddJavascriptInterface) that scripts may call.
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }
}
