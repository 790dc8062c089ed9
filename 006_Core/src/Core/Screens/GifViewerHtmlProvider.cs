/*
 * Shows one animated image object, loaded by id from storage, and starts or stops its animation on
 * the page as the screen appears or hides. The constructor reads the object under the storage
 * lock. The size and URL properties are derived from that object and from the screen width.
 * StartGif is deferred until LayoutTask completes.
 */
namespace Core.Screens {
    using System.Net.Http.Headers;
    using System;
    using System.Net.Http;
    using System.Web;
    using System.Xml.Serialization;
    using C5;
    using Core.AppModel;
    using Core.Html;
    using Core.Messaging;
    using Newtonsoft.Json;

    using Core.Messaging;

    public class GifViewerHtmlProvider : SimpleHtmlProvider<GifViewerHtmlProvider.INativeBinding> {

        public override PlatformBinding<INativeBinding> Binding { get; set; }

        private readonly IAnimatedGifObj _Gif;

        public GifViewerHtmlProvider(INativeBinding binding, long gifObjId) : base("GifViewer", Core.Html._SimpleHtmlProvider.FeedKeyForObjId(gifObjId)) {
            Binding = new PlatformBinding<INativeBinding>(binding);
            _Gif = App.Shared.Storage.Locked<DbObj, AppStorageContext>((sc) => sc.GetObjectById<DbObj>(gifObjId));

        }
        

        public string GifDisplayWidth {
            get {
                return String.Format(AppSupport.EnglishCulture, "{0}", PlatformUtils.ScreenRect.Width * 0.7); 
            }
        }

        public string GifDisplayHeight {
            get {
                // Keeps the image's aspect ratio at 70% of screen width, e.g. a width of 320 and a
                // 200x100 image give 224 by 112.
                return String.Format(AppSupport.EnglishCulture, "{0}", PlatformUtils.ScreenRect.Width * 0.7 * _Gif.Height / _Gif.Width); 
            }
        }

        public string GifUrl {
            get {
                return PlatformUtils.UrlForBlob(_Gif.GifHash).AbsoluteUri;
            }
        }

        public string StaticGifUrl {
            get {
                // The width in pixels is truncated to an int before the blob URL is built, e.g.
                // 320 gives 256.
                float width = PlatformUtils.ScreenRect.Width * 80 / 100F;
                return PlatformUtils.UrlForBlob(_Gif.GifHash, (int) width).AbsoluteUri;
            }
        }


        public override void WillShow() {
            // The continuation waits for LayoutTask, and DieOnException wraps the resulting task.
            ExceptionSupport.DieOnException(
                LayoutTask.ContinueWith(t => StartGif()));
        }

		private void StartGif() {
			ToUi.Invoke(this, "StartGif");
		}
		
		public override void WillHide() {
			ToUi.Invoke(this, "StopGif");
		}

        [DdxBridged]
        protected void Cancel() {
            Binding.Dispatch(b => b.Cancel());
        }

        public interface INativeBinding : IContextProvider {
            void Cancel();
        }
    }
}
