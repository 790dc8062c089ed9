// Stand-in for Android.Webkit.WebViewClient and WebChromeClient: what a web view tells about its
// loading and asks of its app (with Android's default answers).
using System;
using Android.Graphics;
using Android.Runtime;

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }

        protected WebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }

        public virtual void OnLoadResource(WebView view, string url) { }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        UnsupportedAuthScheme = -3,
        Authentication = -4,
        ProxyAuthentication = -5,
        Connect = -6,
        Io = -7,
        Timeout = -8,
        RedirectLoop = -9,
        UnsupportedScheme = -10,
        FailedSslHandshake = -11,
        BadUrl = -12,
        File = -13,
        FileNotFound = -14,
        TooManyRequests = -15,
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }

        protected WebChromeClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnProgressChanged(WebView view, int newProgress) { }

        public virtual void OnReceivedTitle(WebView view, string title) { }

        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;

        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;

        public virtual bool OnJsConfirm(WebView view, string url, string message, JsResult result) => false;

        public virtual bool OnJsPrompt(WebView view, string url, string message, string defaultValue, JsPromptResult result) => false;

        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }

        public virtual void OnGeolocationPermissionsHidePrompt() { }

        public virtual void OnPermissionRequest(PermissionRequest request) => request?.Deny();
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string _Message, _SourceId;
        readonly int _LineNumber;

        public ConsoleMessage(string message, string sourceId, int lineNumber, MessageLevel messageLevel)
        {
            _Message = message;
            _SourceId = sourceId;
            _LineNumber = lineNumber;
            Level = messageLevel;
        }

        public string Message() => _Message;

        public string SourceId() => _SourceId;

        public int LineNumber() => _LineNumber;

        public MessageLevel Level { get; }

        public enum MessageLevel
        {
            Tip = 0,
            Log = 1,
            Warning = 2,
            Error = 3,
            Debug = 4,
        }
    }

    /// <summary>
    /// A result only records Confirm or Cancel in this stub; on Android, calling it answers the
    /// script dialog that is waiting.
    /// </summary>
    public class JsResult : Java.Lang.Object
    {
        public bool? Confirmed { get; private set; }

        public void Confirm() => Confirmed = true;

        public void Cancel() => Confirmed = false;
    }

    public class JsPromptResult : JsResult
    {
        public string Result { get; private set; }

        public void Confirm(string result)
        {
            Result = result;
            Confirm();
        }
    }

    public sealed class GeolocationPermissions : Java.Lang.Object
    {
        GeolocationPermissions() { }

        public interface ICallback : IJavaObject
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public abstract class PermissionRequest : Java.Lang.Object
    {
        public abstract Android.Net.Uri Origin { get; }

        public abstract string[] GetResources();

        public abstract void Grant(string[] resources);

        public abstract void Deny();
    }
}
