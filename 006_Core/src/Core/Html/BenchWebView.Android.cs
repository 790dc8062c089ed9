/*
 * Hosts an IHtmlProvider "screen" in an Android WebView and carries messages both ways between the
 * provider and the page's scripts. Setting Screen loads the provider's absolute URL or the HTML it
 * writes, and wires the provider's ToUi callback to SendEventToUi. Page-to-native messages come
 * through the NativeDdx object exposed as "nativeDdx", or through JavaScript prompts starting
 * "ddx:push:" and "ddx:pull:". Native-to-page messages wait in NativeDdx's queue until the page
 * pulls them. The page is prompted to pull either by sending a message into the WebView's
 * internals over JNI (handles looked up once, lazily, depending on SDK level) or by loading a
 * javascript: URL on the main thread.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Web;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Runtime;
using Android.Media;

using Java.IO;

namespace Core.Html
{
    /// <summary>
    /// All configuration and loading go through _View, which is this object when built with a
    /// context, or a separate WebView when built by Create.
    /// </summary>
    public class BenchWebView : WebView
    {
        /// <summary>
        /// Raised by DdxRouter.OnReceivedError, with the client error code cast to int and the
        /// error description.
        /// </summary>
        public delegate void PageLoadErrorHandler(object sender, PageLoadErrorEventArgs e);
        /// <summary>
        /// DoInit gives this value to _View.Id when the view's Id is 0, then increments it.
        /// </summary>
        private int _WebViewId = 31415969;
        /// <summary>
        /// With no subscriber, load errors are only written to the log.
        /// </summary>
        public event PageLoadErrorHandler PageLoadError;
        private readonly Queue<float> _FrameTime = new Queue<float>(10);
        private string _FpsText = "--- fps";
        /// <summary>
        /// Set to null by Cleanup; after that SendEventToUi and LoadUrlCallback do nothing.
        /// </summary>
        private NativeDdx _Ddx;

        /// <summary>
        /// Used only by Create, which passes no context to the base and then supplies the real
        /// WebView in _View.
        /// </summary>
        private BenchWebView() : base(null)
        {
        }

        /// <summary>
        /// The view itself as the web view, set up as Create sets up the one it wraps.
        /// </summary>
        public BenchWebView(Context context) : base(context)
        {
            // _View must be set before DoInit, because DoInit configures and registers everything
            // on _View.
            _View = this;
            DoInit();
        }

        /// <summary>
        /// Navigation client that reaches its owner through a SafeWeakReference rather than a
        /// direct field.
        /// </summary>
        private class DdxRouter : WebViewClient
        {
            private readonly SafeWeakReference _Context;

            public DdxRouter(BenchWebView context)
            {
                _Context = new SafeWeakReference(context);
            }

            /// <summary>
            /// Returning true stops the WebView from loading the URL. Order: ddx: URLs are consumed
            /// by RouteUrl, then a native handler is tried, and only a URL that neither takes gets
            /// the embedded cookie and is left for the WebView to load.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                var context = (BenchWebView)_Context.Target;
                if (context.RouteUrl(url))
                    return true;
                if (PlatformUtils.LaunchNativeHandlerIfPossible(url, context._View.Context, false, null))
                    return true;

                InstallCookie(url);

                return false;
            }

            /// <summary>
            /// The sender passed to handlers is this router, not the view.
            /// </summary>
            public override void OnReceivedError(global::Android.Webkit.WebView view, ClientError errorCode, string description, string failingUrl)
            {
                var context = (BenchWebView)_Context.Target;
                var handlers = context.PageLoadError;
                if (handlers != null)
                {
                    handlers(this, new PageLoadErrorEventArgs { Code = (int)errorCode, Message = description });
                }
                else
                    Logger.WriteLine("BenchWebView error: " + description);
            }
        }

        /// <summary>
        /// Handles media and location permission prompts, forwards console output to the log, and
        /// carries the prompt-based ddx channel.
        /// </summary>
        private class LoggingWebChromeClient : WebChromeClient
        {
            private readonly BenchWebView _Context;

            public LoggingWebChromeClient(BenchWebView context)
            {
                _Context = context;
            }

            /// <summary>
            /// async void, because the override must return before the user answers the dialog. Any
            /// exception from the dialog leaves answer false and is treated as a refusal.
            /// </summary>
            public override async void OnPermissionRequest(PermissionRequest request)
            {
                bool answer = false;
                try
                {
                    answer = await PlatformTasks.ConfirmationDialog((IContextProvider)_Context._View.Context, Vernacular.Catalog.GetString("Permission request"), Vernacular.Catalog.GetString("Grant media access?"), Vernacular.Catalog.GetString("No", "Yes/No"), Vernacular.Catalog.GetString("Yes", "Yes/No"));
                }
                catch(Exception)
                {
                }

                if (answer)
                {
                    Logger.WriteLine("Enabling WebRTC Permissions {0}", _Context.Label);
                    // Grants every resource the page asked for in a single call.
                    request.Grant(request.GetResources());
                }
                else
                    Logger.WriteLine("Permissions not granted");
            }

            /// <summary>
            /// Any dialog failure counts as a refusal. The third argument, false, means the
            /// decision is not retained for later requests.
            /// </summary>
            public override async void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                bool answer = false;
                try
                {
                    answer = await PlatformTasks.ConfirmationDialog((IContextProvider)_Context._View.Context, Vernacular.Catalog.GetString("Permission request"), Vernacular.Catalog.GetString("Grant location access?"), Vernacular.Catalog.GetString("No", "Yes/No"), Vernacular.Catalog.GetString("Yes", "Yes/No"));
                }
                catch (Exception)
                {
                }
                callback.Invoke(origin, answer, false);
            }

            /// <summary>
            /// Returning true marks the message as handled. Each line is tagged with the screen
            /// label, source id and line number.
            /// </summary>
            public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
            {
                Logger.WriteLine("WebUiLog-{0}: {1}, {2}, {3}", _Context.Label, consoleMessage.Message(), consoleMessage.SourceId(), consoleMessage.LineNumber());
                return true;
            }

            /// <summary>
            /// Prompt-based ddx channel. With ColonSplit splitting on ':', "ddx:pull:tok" splits
            /// into at most 3 parts, giving ["ddx","pull","tok"]. The pulled message (or null when
            /// the queue is empty) becomes the prompt's result.
            /// </summary>
            public override bool OnJsPrompt(WebView view, string url, string message, string defaultValue, JsPromptResult result)
            {
                if (message.StartsWith("ddx:pull:", StringComparison.Ordinal))
                {
                    result.Confirm(_Context._Ddx.Pull(message.Split(CommonUtils.ColonSplit, 3)[2]));
                    return true;
                }
                else if (message.StartsWith("ddx:push:", StringComparison.Ordinal))
                {
                    // The 5-part limit keeps colons inside the JSON intact. For example,
                    // "ddx:push:tok:evt:{\"a\":1}" gives token "tok", type "evt" and data
                    // "{\"a\":1}".
                    var parts = message.Split(CommonUtils.ColonSplit, 5);
                    _Context._Ddx.Push(parts[2], parts[3], parts[4]);
                    result.Confirm(string.Empty);
                    return true;
                }
                // Prompts without a ddx prefix get the default prompt behaviour.
                return base.OnJsPrompt(view, url, message, defaultValue, result);
            }
        }

        /// <summary>
        /// Register gives the class a Java name. Export and JavascriptInterface expose push and
        /// pull to page scripts under those names.
        /// </summary>
        [global::Android.Runtime.Register("core.html.BenchWebView_NativeDdx")]
        private class NativeDdx : Java.Lang.Object
        {
            private readonly BenchWebView _Context;
            /// <summary>
            /// Concurrent, because SendEventToUi enqueues from its callers' threads while Pull
            /// dequeues on the JavaScript bridge thread.
            /// </summary>
            private readonly ConcurrentQueue<DdxMessage> _ToUi;

            public NativeDdx(BenchWebView context)
            {
                _Context = context;
                _ToUi = new ConcurrentQueue<DdxMessage>();
            }

            /// <summary>
            /// Becomes true at the first Pull. Until then SendEventToUi only queues messages and
            /// does not prompt the page to pull.
            /// </summary>
            public bool JavascriptIsLoaded { get; private set; }

            [JavascriptInterface, Java.Interop.Export("push")]
            public void Push(string instanceToken, string type, string jsonData)
            {
                // The provider is captured once, so the task below still uses it if Screen changes
                // afterwards.
                var provider = _Context._Screen;
                if (provider == null)
                    return;

                var message = new DdxMessage { InstanceToken = instanceToken, Type = type, JsonData = jsonData };
                // FromUi runs on the thread pool so the JavaScript caller returns at once.
                // Exceptions from the task go to ExceptionSupport.IgnoreExceptions.
                ExceptionSupport.IgnoreExceptions(global::System.Threading.Tasks.Task.Run(() => provider.FromUi(message)), true);
            }

            /// <summary>
            /// Returns one queued message per call, as its ToString text, or null when the queue is
            /// empty. instanceToken is not consulted.
            /// </summary>
            [Java.Interop.Export("pull"), JavascriptInterface]
            public string Pull(string instanceToken)
            {
                JavascriptIsLoaded = true;
                DdxMessage message;
                if (!_ToUi.TryDequeue(out message))
                    return null;
                return message.ToString();
            }

            public void Enqueue(DdxMessage message)
            {
                _ToUi.Enqueue(message);
            }
        }

        /// <summary>
        /// Java string kept for the lifetime of the type. SendEventToUi stores its handle in the
        /// mUrl field of a GetUrlData object.
        /// </summary>
        private static global::Java.Lang.String _RefreshCommand = new Java.Lang.String("javascript:ddx.pullFromNative()");

        /// <summary>
        /// Called by DoInit, ForceTrimAllWebViewGl and InstallCookie. After the first run the flag
        /// skips the lock entirely.
        /// </summary>
        private static void LazyStaticInitializer()
        {
            if (_Initialized)
                return;

            lock (typeof(BenchWebView)) LockedLazyStaticInitializer();
            _Initialized = true;
        }

        /// <summary>
        /// Below KitKat, finds the internal WebViewCore classes, fields and methods by name; from
        /// KitKat on, only WebView.setWebContentsDebuggingEnabled is looked up. A lookup failure is
        /// logged and leaves the handles null or zero, and the callers test for that before using
        /// them.
        /// </summary>
        private static void LockedLazyStaticInitializer()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {
                try
                {
                    _WebView = Java.Lang.Class.ForName("android.webkit.WebView");
                    _WebViewCore = Java.Lang.Class.ForName("android.webkit.WebViewCore");
                    _WebViewCore_GetUrlData = Java.Lang.Class.ForName("android.webkit.WebViewCore$GetUrlData");

                    _GetUrlData_mUrl = JNIEnv.GetFieldID(_WebViewCore_GetUrlData.Handle, "mUrl", "Ljava/lang/String;");
                    _WebViewCore_sendMessage = JNIEnv.GetMethodID(_WebViewCore.Handle, "sendMessage", "(ILjava/lang/Object;)V");

                    // When WebView has no mWebViewCore field, the core is instead reached through
                    // mProvider, which is read as a WebViewClassic.
                    try
                    {
                        _WebView_mWebViewCore = JNIEnv.GetFieldID(_WebView.Handle, "mWebViewCore", "Landroid/webkit/WebViewCore;");
                    }
                    catch (Exception)
                    {
                        // We're likely using jellybean...
                        Logger.WriteLine("Must be jellybean style webview");

                        _WebViewClassic = Java.Lang.Class.ForName("android.webkit.WebViewClassic");
                        _WebView_mProvider = JNIEnv.GetFieldID(_WebView.Handle, "mProvider", "Landroid/webkit/WebViewProvider;");
                        _WebViewClassic_mWebViewCore = JNIEnv.GetFieldID(_WebViewClassic.Handle, "mWebViewCore", "Landroid/webkit/WebViewCore;");
                        _WebViewClassic_discardAllTextures = JNIEnv.GetMethodID(_WebViewClassic.Handle, "discardAllTextures", "()V");
                        _WebViewClassic_s_nativeOnTrimMemory = JNIEnv.GetStaticMethodID(_WebViewClassic.Handle, "nativeOnTrimMemory", "(I)V");
                    }
                }
                catch (Exception e)
                {
                    // Clearing these makes PostContentInvalidateAll do nothing and sends
                    // SendEventToUi to its main-thread fallback.
                    _WebView = null;
                    _WebViewCore_GetUrlData = null;
                    _WebViewCore = null;
                    _GetUrlData_mUrl = IntPtr.Zero;
                    _WebViewCore_sendMessage = IntPtr.Zero;
                    _WebView_mWebViewCore = IntPtr.Zero;
                    _WebView_mProvider = IntPtr.Zero;
                    _WebViewClassic = null;
                    _WebViewClassic_mWebViewCore = IntPtr.Zero;
                    Logger.WriteLine("HtmlProvider JNI Fail: {0}", e);
                }
            }
            else
            {
                try
                {
                    _WebView = Java.Lang.Class.ForName("android.webkit.WebView");
                    _WebView_s_setWebContentsDebuggingEnabled = JNIEnv.GetStaticMethodID(_WebView.Handle, "setWebContentsDebuggingEnabled", "(Z)V");
                }
                catch (Exception e)
                {
                    _WebView = null;
                    _WebView_s_setWebContentsDebuggingEnabled = IntPtr.Zero;
                    Logger.WriteLine("HtmlProvider JNI Fail: {0}", e);
                }
            }
        }

        /// <summary>
        /// JNI handles shared by every instance. IntPtr.Zero or null means the lookup was not done
        /// or failed.
        /// </summary>
        private static Java.Lang.Class _WebView;
        private static Java.Lang.Class _WebViewCore_GetUrlData;
        private static Java.Lang.Class _WebViewCore;
        private static IntPtr _GetUrlData_mUrl;
        private static IntPtr _WebViewCore_sendMessage;
        private static IntPtr _WebView_mWebViewCore;
        private static IntPtr _WebView_mProvider;
        private static Java.Lang.Class _WebViewClassic;
        private static IntPtr _WebViewClassic_mWebViewCore;
        private static IntPtr _WebViewClassic_discardAllTextures;
        private static IntPtr _WebViewClassic_s_nativeOnTrimMemory;
        private static IntPtr _WebView_s_setWebContentsDebuggingEnabled;

        /// <summary>
        /// The widget that is actually configured and loaded: this object, or the WebView made by
        /// Create.
        /// </summary>
        private WebView _View;
        public WebView View { get { return _View; } }

        /// <summary>
        /// The returned object's View is the configured widget; the returned object itself was
        /// built without a context.
        /// </summary>
        public static BenchWebView Create(Context context)
        {
            var newView = new BenchWebView();
            newView._View = new WebView(context);
            newView.DoInit();
            return newView;
        }

        /// <summary>
        /// Loads into View rather than into this object, which matters when the instance came from
        /// Create.
        /// </summary>
        private void LoadUrl(string url)
        {
            View.LoadUrl(url);
        }

        private void DoInit()
        {
            // Static JNI lookups must exist before any instance sends messages through them.
            LazyStaticInitializer();

            if (_View.Id == 0)
                _View.Id = _WebViewId++;

            _View.SetWebChromeClient(new LoggingWebChromeClient(this));
            _View.SetWebViewClient(new DdxRouter(this));

            _View.Settings.SetGeolocationEnabled(true);
            _View.Settings.SetGeolocationDatabasePath(PlatformUtils.AppDataDirectoryExternalTmp);

            // Registered before any page loads, so page scripts can reach it as window.nativeDdx.
            _Ddx = new NativeDdx(this);
            _View.AddJavascriptInterface(_Ddx, "nativeDdx");

            _View.Settings.JavaScriptEnabled = true;
            _View.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            _View.Settings.LightTouchEnabled = true;
            _View.Settings.DomStorageEnabled = true;
            _View.ScrollBarStyle = ScrollbarStyles.InsideOverlay;

            // Mixed-content mode needs Lollipop; the two file-URL access setters need JellyBean.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                _View.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                _View.Settings.AllowFileAccessFromFileURLs = false;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                _View.Settings.AllowUniversalAccessFromFileURLs = false;

            // SetLayerType needs Honeycomb.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                // Watch out for the emulator which crashes unless we do this
                if (Build.Fingerprint.Contains("generic"))
                    _View.SetLayerType(LayerType.Software, null);
            }          
        }

        private static bool _Initialized = false;
        private void LoadNetString(StringBuilder sb)
        {
            string encodedHtml = sb.ToString();
            _View.LoadDataWithBaseURL(string.Format("file:///screen/{0}//{1}", Screen.GetType().Name, Screen.InstanceToken), encodedHtml, "text/html", null, null);
        }

        /// <summary>
        /// Only has an effect where WebViewClassic.nativeOnTrimMemory was found, which can happen
        /// only below KitKat. Elsewhere it returns immediately.
        /// </summary>
        public static void ForceTrimAllWebViewGl()
        {
            LazyStaticInitializer();

            if (_WebViewClassic_s_nativeOnTrimMemory == IntPtr.Zero)
                return;

            // Passes ComponentLevel.Complete as an int trim level to the static native method.
            JNIEnv.CallStaticVoidMethod(_WebViewClassic.Handle, _WebViewClassic_s_nativeOnTrimMemory, new JValue((int)ComponentLevel.Complete));
        }

        /// <summary>
        /// Reaches WebViewCore through private fields and sends it message 175 with no object. The
        /// mProvider layout is tried first, then the direct field on Honeycomb or later. It does
        /// nothing when neither handle exists.
        /// </summary>
        public void PostContentInvalidateAll()
        {
            if (_WebView_mProvider != IntPtr.Zero)
            {
                var mWebViewProvider = JNIEnv.GetObjectField(_View.Handle, _WebView_mProvider);
                var mWebViewCore = JNIEnv.GetObjectField(mWebViewProvider, _WebViewClassic_mWebViewCore);
                JNIEnv.CallVoidMethod(mWebViewCore, _WebViewCore_sendMessage, new JValue(175), JValue.Zero);
                // Local references are deleted in reverse order so they do not build up in the JNI
                // local reference table.
                JNIEnv.DeleteLocalRef(mWebViewCore);
                JNIEnv.DeleteLocalRef(mWebViewProvider);
            }
            else if (_WebView_mWebViewCore != IntPtr.Zero && Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                var mWebViewCore = JNIEnv.GetObjectField(_View.Handle, _WebView_mWebViewCore);
                JNIEnv.CallVoidMethod(mWebViewCore, _WebViewCore_sendMessage, new JValue(175), JValue.Zero);
                JNIEnv.DeleteLocalRef(mWebViewCore);
            }
        }

        /// <summary>
        /// Uses the same lock as SendEventToUi, so no message is enqueued while the bridge is being
        /// torn down. Default clients replace the routing ones so callbacks stop reaching this
        /// object.
        /// </summary>
        public void Cleanup()
        {
            lock (this)
            {
                // The provider stays attached, but further events it sends are discarded.
                Screen.ToUi = Ignore;
                _View.SetWebChromeClient(new WebChromeClient());
                _View.SetWebViewClient(new WebViewClient());
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    _View.RemoveJavascriptInterface("nativeDdx");

                _View.LoadUrl("about:blank");

                ReduceMemory();

                _Ddx = null;

                if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
                    _View.FreeMemory();
            }
        }

        public void ReduceMemory()
        {
            _View.ClearFormData();
            _View.ClearHistory();
        }

        /// <summary>
        /// false clears only the in-memory cache and keeps cached files on disk.
        /// </summary>
        public void ReduceMemoryNotGoingBack()
        {
            _View.ClearCache(false);
        }

        /// <summary>
        /// Installed as the provider's ToUi by the Screen setter. Data is serialized to JSON, and
        /// null stays null. If the page has never pulled, the message waits in the queue for its
        /// first pull.
        /// </summary>
        protected void SendEventToUi(IHtmlProvider provider, string command, object data)
        {
            lock (this)
            {
                if (_Ddx == null)
                    return;

                _Ddx.Enqueue(new DdxMessage(provider) { Type = command, JsonData = data == null ? null : JsonUtils.SerializeObject(data) });
                if (!_Ddx.JavascriptIsLoaded)
                    return;

                if (_WebView_mProvider != IntPtr.Zero) // In JellyBean, the views are very different and JNI structure has changed
                {
                    // Below KitKat, builds a GetUrlData whose mUrl holds the pull command and
                    // sends it to WebViewCore as message 100, without going through the main
                    // thread.
                    var url = JNIEnv.CreateInstance(_WebViewCore_GetUrlData.Handle, "()V");
                    JNIEnv.SetField(url, _GetUrlData_mUrl, _RefreshCommand.Handle);
                    var provider2 = JNIEnv.GetObjectField(_View.Handle, _WebView_mProvider);
                    var core = JNIEnv.GetObjectField(provider2, _WebViewClassic_mWebViewCore);
                    JNIEnv.CallVoidMethod(core, _WebViewCore_sendMessage, new JValue(100), new JValue(url));              

                    JNIEnv.DeleteLocalRef(core);
                    JNIEnv.DeleteLocalRef(provider2);
                    JNIEnv.DeleteLocalRef(url);
                }
                else if (_WebView_mWebViewCore != IntPtr.Zero)
                {
                    var url = JNIEnv.CreateInstance(_WebViewCore_GetUrlData.Handle, "()V");
                    JNIEnv.SetField(url, _GetUrlData_mUrl, _RefreshCommand.Handle);
                    var core = JNIEnv.GetObjectField(_View.Handle, _WebView_mWebViewCore);
                    JNIEnv.CallVoidMethod(core, _WebViewCore_sendMessage, new JValue(100), new JValue(url));

                    JNIEnv.DeleteLocalRef(core);
                    JNIEnv.DeleteLocalRef(url);
                }
                else
                    global::Android.App.Application.SynchronizationContext.Post(LoadUrlCallback, null);
            }
        }

        /// <summary>
        /// Checks _Ddx again, because Cleanup may have run between posting this callback and its
        /// execution.
        /// </summary>
        private void LoadUrlCallback(object o)
        {
            if (_Ddx == null)
                return;
            _View.LoadUrl("javascript:ddx.pullFromNative()");
        }

        /// <summary>
        /// Always throws; RouteUrl reaches it only for the exact URL "ddx:pull".
        /// </summary>
        protected void PullEventsFromUi()
        {
            throw new Exception("Android requires push flow for communication");
        }

        /// <summary>
        /// Installs the OSM embedded cookie
        /// </summary>
        public static void InstallCookie(string url)
        {
            // The "http" prefix check is case-insensitive and also matches https. The cookie is
            // not set again when the current cookie string already contains it.
            LazyStaticInitializer();

            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return; // ddx urls

            var existingCookieString = CookieManager.Instance.GetCookie(url);
            if (existingCookieString != null && existingCookieString.Contains("OsmEmbedded=1"))
                return;

            var uri = new Uri(url);
            var host = uri.Host;

            var cookie = string.Format("OsmEmbedded=1; domain={0}", host);

            CookieManager.Instance.SetCookie(uri.Scheme + "://" + uri.Host + "/", cookie);
        }

        private IHtmlProvider _Screen;
        /// <summary>
        /// Assigning the same provider does nothing. The old provider's events are redirected to
        /// Ignore. A non-null provider is wired to SendEventToUi and loaded at once, while null
        /// only detaches the old one.
        /// </summary>
        public IHtmlProvider Screen
        {
            get { return _Screen; }
            set
            {
                if (object.ReferenceEquals(_Screen, value))
                    return;
                if (_Screen != null)
                {
                    // Handle shutdown of old file
                    _Screen.ToUi = Ignore;
                }

                _Screen = value;

                if (Screen == null)
                    return;

                _Screen.ToUi = SendEventToUi;
                LoadScreen();
            }
        }

        /// <summary>
        /// No-op sink with the ToUi signature, used to cut a provider off from the page.
        /// </summary>
        public static void Ignore(IHtmlProvider provider, string command, object args)
        {
        }

        public static string EmptyPageTemplate = "<html><body style='background-color:{0}; width:100%;height:100%;'></body></html>";

        /// <summary>
        /// The screen's type name, or "???" when no screen is set; used in log lines.
        /// </summary>
        public string Label { get { return _Screen != null ? _Screen.GetType().Name : "???"; } }

        /// <returns><c>true</c> if handled</returns>
        public bool RouteUrl(string url)
        {
            if (!url.StartsWith("ddx:", StringComparison.Ordinal))
                return false;

            if (url == "ddx:pull")
            {
                PullEventsFromUi();
            }

            return true;
        }

        /// <summary>
        /// A non-null AbsoluteUrl is loaded directly. Otherwise the provider writes its HTML into a
        /// builder, which is loaded with the screen base URL. Called only from the Screen setter,
        /// after the null check.
        /// </summary>
        protected void LoadScreen()
        {
            OmletStopwatch.DumpTime(2, "LoadScreen begin");
            if (_Screen.AbsoluteUrl != null)
            {
                LoadUrl(_Screen.AbsoluteUrl);
                OmletStopwatch.DumpTime(2, "LoadScreen end 1");
                return;
            }

            var sb = new StringBuilder();
            Screen.CopyBaseHtmlTo(sb);
            OmletStopwatch.DumpTime(2, "LoadScreen 1");
            LoadNetString(sb);
            OmletStopwatch.DumpTime(2, "LoadScreen end 2");
        }
    }
}
