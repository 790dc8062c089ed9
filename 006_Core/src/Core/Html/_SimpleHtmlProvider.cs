/*
 * Base for screens drawn as HTML. Each provider builds its page from text templates whose
 * placeholders call back into its own methods, such as the font properties and the platform flags.
 * Its own Name/Name.js, .css and .html resources are loaded once and cached per name for all
 * instances. Calls from the page arrive through FromUi and are routed by reflection to DdxBridged
 * methods; calls to the page go out through the ToUi delegate. LayoutTask, reset by PreLoad and
 * completed by PostLayout, lets callers wait until the page has been laid out. The generic
 * subclass adds dialogs, loaders and blob fetching through a platform binding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Html {
    public abstract class _SimpleHtmlProvider : IHtmlGenerator, ILayoutProvider, IHtmlProvider, IDisposable {
        [DataContract]
        public class ModalAlertParameters {
            [DataMember]
            public string Title { get; set; }
            [DataMember]
            public string Message { get; set; }
        }
        public abstract void WillShow();
        public abstract void WillHide();

        /// <summary>
        /// Marked DdxBridged so the page can call it by name through FromUi's reflective routing.
        /// </summary>
        [DdxBridged]
        public abstract void ModalAlert(ModalAlertParameters modal);
        public abstract void ShowSpecificLoader(string message);

        [DdxBridged]
        protected abstract void FetchBlob(FetchBlobArgs args);

        /// <summary>
        /// Payload for a blob request from the page. In the generic subclass a null FeedKey falls
        /// back to the provider's BlobFeedKey, and BlobUrl is rewritten to the local file URL
        /// before being sent back.
        /// </summary>
        [DataContract]
        public class FetchBlobArgs {
            [DataMember]
            public string DivId;
            [DataMember]
            public string BlobUrl;
            [DataMember]
            public string PlaceholderId;
            [DataMember]
            public string FeedKey = null;
            [DataMember]
            public string PlayId;
        }


        [DdxBridged]
        protected abstract void LoadFullsize(FetchGifBlobArgs args);

        /// <summary>
        /// Adds ids for a GIF's thumbnail and main elements. NO_AUTO_LOAD is compared with the
        /// literal "NO_AUTO_LOAD" to stop the full-size download when nothing is cached yet.
        /// </summary>
        [DataContract]
        public class FetchGifBlobArgs : FetchBlobArgs {
            [DataMember]
            public String ThumbnailId;
            [DataMember]
            public String MainId;
            [DataMember]
            public String NO_AUTO_LOAD;
        }

        readonly string _Name;
        /// <summary>
        /// A random hex token made once per instance and exposed as InstanceToken.
        /// </summary>
        private readonly string _Instance = CommonUtils.RandomHexString(8);

        [DataContract]
        private class Parts {
            [DataMember]
            public TextTemplate Content;
            [DataMember]
            public TextTemplate Css;
            [DataMember]
            public TextTemplate Js;
        }

        /// <summary>
        /// Set from the shared cache or loaded on first use by the _Parts getter. It is null until
        /// then.
        /// </summary>
        Parts _PrivateParts;

        /// <summary>
        /// Completed by DismissLoader. It holds whatever ShowSpecificLoader last stored.
        /// </summary>
        protected TaskCompletionSource<bool> _TcsDialog;
        /// <summary>
        /// Completed only by a PostLayout that arrives before the first PreLoad. PreLoad compares
        /// it with the current source to tell whether that happened.
        /// </summary>
        TaskCompletionSource<object> _InitialTaskCompletion = new TaskCompletionSource<object>();
        TaskCompletionSource<object> _LayoutTaskCompletion;

        /// <summary>
        /// Until ToUi is replaced, every outbound message throws, so sending to the page before it
        /// is attached fails at once.
        /// </summary>
        protected _SimpleHtmlProvider(string name, string feedKey) {
            _LayoutTaskCompletion = _InitialTaskCompletion;
            LayoutTask = _LayoutTaskCompletion.Task;

            ToUi = ThrowConcurrencyError;

            _Name = name;
            BlobFeedKey = feedKey;
        }

        public string AbsoluteUrl { get; protected set; }

        public Task LayoutTask { get; protected set; }

        public string BlobFeedKey {
            get; private set;
        }

        /// <summary>
        /// Returns the feed's Identifier under the storage lock, or null when no Feed has that id.
        /// </summary>
        public static string FeedKeyForId(long id)
        {
            var feed = App.Shared.Storage.Locked(sc=>sc.GetObjectById<Feed>(id));

            if ( feed == null )
                return null;

            return feed.Identifier;
        }

        /// <summary>
        /// Resolves an object id to its feed's key in two steps. It gives null if either the object
        /// or its feed is missing.
        /// </summary>
        public static string FeedKeyForObjId(long id)
        {
            var obj = App.Shared.Storage.Locked(sc=>sc.GetObjectById<DbObj>(id));

            if ( obj == null )
                return null;

            // Each lookup takes the storage lock separately.
            var feed = App.Shared.Storage.Locked(sc=>sc.GetObjectById<Feed>(obj.FeedId));

            if ( feed == null )
                return null;

            return feed.Identifier;
        }

        /// <summary>
        /// These font properties pass PlatformUtils values through so templates can insert them.
        /// </summary>
        public string FontFamily {
            get { return PlatformUtils.FontFamily; }
        }

        public string FontFamilyLight {
            get { return PlatformUtils.FontFamilyLight; }
        }

        public string FontFamilyMedium {
            get { return PlatformUtils.FontFamilyMedium; }
        }

        public string FontSize10px {
            get { return PlatformUtils.FontSize10px; }
        }

        public string FontSize11px {
            get { return PlatformUtils.FontSize11px; }
        }

        public string FontSize12px {
            get { return PlatformUtils.FontSize12px; }
        }

        public string FontSize13px {
            get { return PlatformUtils.FontSize13px; }
        }

        public string FontSize14px {
            get { return PlatformUtils.FontSize14px; }
        }

        public string FontSize15px {
            get { return PlatformUtils.FontSize15px; }
        }

        public string FontSize16px {
            get { return PlatformUtils.FontSize16px; }
        }

        public string FontSize17px {
            get { return PlatformUtils.FontSize17px; }
        }

        public string FontSize18px {
            get { return PlatformUtils.FontSize18px; }
        }

        public string FontSize19px {
            get { return PlatformUtils.FontSize19px; }
        }

        public string FontSize20px {
            get { return PlatformUtils.FontSize20px; }
        }

        public string FontSize21px {
            get { return PlatformUtils.FontSize21px; }
        }

        public string FontSize22px {
            get { return PlatformUtils.FontSize22px; }
        }

        public string FontSize23px {
            get { return PlatformUtils.FontSize23px; }
        }

        public string FontSize24px {
            get { return PlatformUtils.FontSize24px; }
        }

        public string FontSize25px {
            get { return PlatformUtils.FontSize25px; }
        }

        public string FontSize26px {
            get { return PlatformUtils.FontSize26px; }
        }

        public string FontSize27px {
            get { return PlatformUtils.FontSize27px; }
        }

        public string FontSize28px {
            get { return PlatformUtils.FontSize28px; }
        }

        /// <summary>
        /// Starts a new layout cycle. LayoutTask is swapped for a fresh uncompleted task, so
        /// callers must read it after PreLoad to wait for the coming layout.
        /// </summary>
        public virtual void PreLoad() {
            bool was_initial = _LayoutTaskCompletion == _InitialTaskCompletion;

            _LayoutTaskCompletion = new TaskCompletionSource<object>();
            LayoutTask = _LayoutTaskCompletion.Task;

            // Covers a PostLayout that came before the first PreLoad. Without this, the new task
            // would never complete because that layout signal is already spent.
            if(was_initial && _InitialTaskCompletion.Task.IsCompleted) {
                _LayoutTaskCompletion.TrySetResult(null);
            }
        }

        /// <summary>
        /// Default ToUi handler, installed by the constructor. It throws
        /// ToUIBeforeAvailableException naming the command.
        /// </summary>
        public static void ThrowConcurrencyError(IHtmlProvider provider, string command, object args) {
            throw new ToUIBeforeAvailableException(command);
        }

        public virtual void Dispose() {
        }

        public void IScrollJs(StringBuilder sb) {
            _IScrollJs.Value.ApplyAndWriteTo(sb, this);
        }

        public void NumericJs(StringBuilder sb) {
            _NumericJs.Value.ApplyAndWriteTo(sb, this);
        }

        /// <summary>
        /// Called from the page once layout is done. TrySetResult makes repeat calls harmless.
        /// </summary>
        [DdxBridged]
        public void PostLayout() {
            if(_LayoutTaskCompletion == _InitialTaskCompletion) {
                Logger.WriteLine("Initial layout completed before preload");
            }

            _LayoutTaskCompletion.TrySetResult(null);
        }

        [DdxBridged]
        public void Log(string arg) {
            Logger.WriteLine("DDX-{1}: {0}", arg, this.GetType().Name);
        }

        public static TextTemplate Structure {
            get { return _Structure.Value; }
        }

        /// <summary>
        /// Loaded once on first use and shared by every provider.
        /// </summary>
        static readonly Lazy<TextTemplate> _Structure = new Lazy<TextTemplate>(
                () => TextTemplate.FromResource("Scaffolding/Structure.html"));

        // To optimize template lookup speed
        static readonly Dictionary<string, Parts> _Cache = new Dictionary<string, Parts>();

        public void IsAndroid(StringBuilder sb) {
            sb.Append(PlatformUtils.Platform == PlatformUtils.PlatformType.Android ? "true" : "false");
        }

        public void IsIOS(StringBuilder sb) {
            sb.Append(PlatformUtils.Platform == PlatformUtils.PlatformType.IOS ? "true" : "false");
        }

        /// <summary>
        /// The version check runs only on iOS. Other platforms write "false" without it.
        /// </summary>
        public void IsAtleastIOS7(StringBuilder sb) {
            bool result = PlatformUtils.Platform == PlatformUtils.PlatformType.IOS;
            if(result) result = PlatformUtils.VersionGreaterOrEqual(7, 0);
            sb.Append(result ? "true" : "false");
        }

        public void Js(StringBuilder sb) {
            _Parts.Js.ApplyAndWriteTo(sb, this);
        }

        public void Css(StringBuilder sb) {
            _Parts.Css.ApplyAndWriteTo(sb, this);
        }

        public virtual void Content(StringBuilder sb) {
            _Parts.Content.ApplyAndWriteTo(sb, this);
        }

        /// <summary>
        /// The first access for a name loads three resources under the cache lock; later instances
        /// with the same name reuse the cached Parts. For example, the name "Chat" loads
        /// "Chat/Chat.js", "Chat/Chat.css" and "Chat/Chat.html". A failure in any of the three
        /// leaves nothing cached and throws an ArgumentException naming the provider.
        /// </summary>
        private Parts _Parts {
            get {
                if(_PrivateParts == null) {
                    lock(_Cache) {
                        // TryGetValue writes straight into the field, leaving it null when the
                        // name is not cached yet.
                        _Cache.TryGetValue(_Name, out _PrivateParts);
                        if(_PrivateParts == null) {
                            try {
                                _PrivateParts = new Parts {
                                    Js = TextTemplate.FromResource(String.Format("{0}/{0}.js", _Name)),
                                    Css = TextTemplate.FromResource(String.Format("{0}/{0}.css", _Name)),
                                    Content = TextTemplate.FromResource(String.Format("{0}/{0}.html", _Name)),
                                };
                            }
                            catch(Exception ex) {
                                throw new ArgumentException("Missing canvas file for " + _Name, ex);
                            }

                            // Add cannot hit a duplicate key, since lookup and insert happen under
                            // the same lock.
                            _Cache.Add(_Name, _PrivateParts);
                        }
                    }
                }

                return _PrivateParts;
            }
        }

        /// <summary>
        /// Fixes the scale at 1.0 and turns off user zoom.
        /// </summary>
        public virtual void MetaViewport(StringBuilder sb) {
            sb.Append("<meta name=\"viewport\" content=\"initial-scale=1.0, maximum-scale=1.0, user-scalable=no\" />\n");
        }

        /// <summary>
        /// Library scripts are loaded lazily once and shared, like the structure template.
        /// </summary>
        static readonly Lazy<TextTemplate> _IScrollJs = new Lazy<TextTemplate>(()=>TextTemplate.FromResource("Library/iscroll.js"));

        static readonly Lazy<TextTemplate> _NumericJs = new Lazy<TextTemplate>(()=>TextTemplate.FromResource("Library/numeric.js"));
        static readonly Lazy<TextTemplate> _HammerJs = new Lazy<TextTemplate>(()=>TextTemplate.FromResource("Library/hammer.min.js"));

        public virtual void HammerJs(StringBuilder sb) {
            _HammerJs.Value.ApplyAndWriteTo(sb, this);
        }

        public void CopyBaseHtmlTo(StringBuilder sb) {
            _Structure.Value.ApplyAndWriteTo(sb, this);
        }

        public string InstanceToken { get { return _Instance; } }

        /// <summary>
        /// An exception from the routed handler is printed and passed to
        /// UncaughtTaskExceptionHandler rather than thrown back to the caller.
        /// </summary>
        public virtual void FromUi(DdxMessage message) {
            try {
                this.ReflectiveRoute(message);
            }
            catch(Exception ex) {
                Console.WriteLine(ex);
                ExceptionSupport.UncaughtTaskExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Outbound channel to the page. It starts as ThrowConcurrencyError and must be set before
        /// anything is sent.
        /// </summary>
        public DdxMessage.Delegate ToUi { get; set; }

        /// <summary>
        /// Wraps the caller's token, success flag and argument and sends them as
        /// "Ddx_CompleteRequest" so the page can match the reply to its request.
        /// </summary>
        public void SendDdxResponse(string token, bool success, object arg) {
            var response = new DdxCallbackResponse {
                Token = token,
                Success = success,
                Arg = arg
            };

            ToUi(this, "Ddx_CompleteRequest", response);
        }

        static readonly Lazy<TextTemplate> _DdxJs = new Lazy<TextTemplate>(() => TextTemplate.FromResource(PlatformUtils.PLATFORM_DDX_RESOURCE));
        static readonly Lazy<TextTemplate> _GlobalCss = new Lazy<TextTemplate>(() => TextTemplate.FromResource("Scaffolding/Global.css"));
        static readonly Lazy<TextTemplate> _PlatformCss = new Lazy<TextTemplate>(() => TextTemplate.FromResource("Scaffolding/Droid_Platform.css"));

        /// <summary>
        /// Shows the localized "Just a moment..." text through the subclass's ShowSpecificLoader.
        /// </summary>
        [DdxBridged]
        public virtual void ShowLoader() {
            ShowSpecificLoader(Vernacular.Catalog.GetString("Just a moment...", null));
        }

        /// <summary>
        /// Does nothing if no loader was ever shown. TrySetResult makes repeat dismissals harmless.
        /// </summary>
        [DdxBridged]
        public void DismissLoader() {
            if(_TcsDialog != null) {
                _TcsDialog.TrySetResult(true);
            }
        }

        public void GlobalCss(StringBuilder sb) {
            _GlobalCss.Value.ApplyAndWriteTo(sb, this);
        }

        public void PlatformCss(StringBuilder sb) {
            _PlatformCss.Value.ApplyAndWriteTo(sb, this);
        }

        public void PlatformDdx(StringBuilder sb) {
            _DdxJs.Value.ApplyAndWriteTo(sb, this);
        }
    }

    /// <summary>
    /// Ties the HTML provider to a platform binding. The binding supplies alert and progress
    /// dialogs and is released on Dispose.
    /// </summary>
    public abstract class SimpleHtmlProvider<TNativeBinding> : _SimpleHtmlProvider
            where TNativeBinding : IContextProvider {
        protected SimpleHtmlProvider(string name, string feedKey = null) : base(name, feedKey) { }

        public abstract PlatformBinding<TNativeBinding> Binding { get; set; }

        public override void Dispose() {
            Binding.Unbind();
        }

        [DdxBridged]
        public override void ModalAlert(ModalAlertParameters modal) {
            // IgnoreExceptions(true) keeps failures in showing the alert from surfacing.
            Binding.AlertDialog(modal.Title, modal.Message).IgnoreExceptions(true);
        }

        /// <summary>
        /// Stores the dialog's completion source so that DismissLoader can close it later.
        /// </summary>
        public sealed override void ShowSpecificLoader(string message) {
            _TcsDialog = Binding.ProgressDialog(String.Empty, message, false);
        }

        /// <summary>
        /// Downloads or finds a blob locally and tells the page to reload it. Because the method is
        /// async void, all errors are caught and logged here.
        /// </summary>
        [DdxBridged]
        protected override async void FetchBlob(FetchBlobArgs args) {
            if(String.IsNullOrEmpty(args.BlobUrl)) {
                Console.WriteLine("Why do you want an empty blob, " + args.DivId + "???");
                return;
            }

            // Held weakly so the download does not keep the provider alive. If it has been
            // collected by the time the blob is ready, the result is dropped.
            var weak_provider = new SafeWeakReference(this);

            try {
                byte[] contentHash;
                // A feed key given in args wins over the provider's own BlobFeedKey.
                string path = await AppSupport.Shared.GetBlobPath(args.FeedKey ?? this.BlobFeedKey, args.BlobUrl, true, out contentHash);

                args.BlobUrl = String.Format("file://{0}?{1}", path, ++AppSupport.FetchBlobCount);
                AppSupport.Shared.MarkBlobLoaded(contentHash);

                var provider = weak_provider.Target as SimpleHtmlProvider<TNativeBinding>;

                if (provider == null) return;

                provider.ToUi(provider, "ReloadBlob", args);
            }
            catch(Exception err) {
                Logger.WriteLine("Blob load failed: {0}", err.Message);
            }
        }

        /// <summary>
        /// Shows a GIF's full-size form. If the file is already cached it is shown at once. If not,
        /// it is downloaded first, unless the page set NO_AUTO_LOAD.
        /// </summary>
        [DdxBridged]
        protected override void LoadFullsize(FetchGifBlobArgs args) {
            if ( args.BlobUrl == null || args.BlobUrl.Length == 0 )
                return;

            var weak_provider = new SafeWeakReference(this);
            // BlobUrl must be an absolute URI, or the Uri constructor throws. Its path part is
            // checked as a local file.
            string fullsizeCacheFile = new Uri(args.BlobUrl).AbsolutePath;
            if ( File.Exists(fullsizeCacheFile) ) {           
                var provider = weak_provider.Target as SimpleHtmlProvider<TNativeBinding>;
                if ( provider == null ) return;
                // The element named by PlayId is hidden before the full-size image is shown.
                provider.ToUi(provider, "HideDiv", args.PlayId);
                provider.ToUi(provider, "ShowFullsize", args);
            }
            else {    
                // only the uncached ones should auto-load, don't want a bunch streaming behind the scrolls
                if ( args.NO_AUTO_LOAD == "NO_AUTO_LOAD" )
                    return;

                byte[] contentHash;
                // Not awaited, so the method returns before the download ends. A null feed key is
                // passed. The continuation runs only on success and sends args with BlobUrl
                // unchanged, and IgnoreExceptions(true) keeps failures from surfacing.
                AppSupport.Shared.GetBlobPath( null, args.BlobUrl, true, out contentHash)
                    .ContinueWith( (path) => {
                        var provider = weak_provider.Target as SimpleHtmlProvider<TNativeBinding>;
                        if ( provider == null ) return;
                        provider.ToUi(provider, "ShowFullsize", args);
                    }, TaskContinuationOptions.OnlyOnRanToCompletion).IgnoreExceptions(true);
            }
        }
    }
}
