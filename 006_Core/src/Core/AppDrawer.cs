/*
 * Builds the in-chat app drawer as an HTML page and defines the entries that can appear in it. The
 * provider takes the pinned apps from the factory and moves a "more apps" entry to the end of that
 * list. On load it writes each app through a shared HTML template, giving it an index and a top
 * margin, then sends the page count and markup to the UI. Clicks and long presses come back from
 * the page as indexes into that same list, so the order set at construction must match the
 * rendered indexes. The DrawerApp subclasses below each supply a title, icon, key and click
 * action, and run native work through their platform binding.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Drawing;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using Xamarin.Geolocation;
using Core.Html;
using Vernacular;

namespace Core
{
	public class DialogResult
	{
		public bool IsConfirmed { get; set; }
		public bool OptionSelected { get; set; }
	}

    /// <summary>
    /// Layout values are produced as strings with the English culture, so fractional numbers keep a
    /// dot as the decimal separator whatever the device locale.
    /// </summary>
    public class AppDrawerHtmlProvider : Core.Html.SimpleHtmlProvider<AppDrawerHtmlProvider.INativeBinding>
    {
        #region INativeBinding

        /// <summary>
        /// Native side of the drawer, reached through a PlatformBinding. Because it extends
        /// IContextProvider, it also serves as the context for dialogs and alerts.
        /// </summary>
        public interface INativeBinding : Core.Html.IContextProvider
        {
			void ReloadAppDrawer();
			void DismissAppDrawer();

			void PrepareCheckIn();
			void CheckIn(bool success, byte[] mapBlobHash, Xamarin.Geolocation.Position pos);
			void RecordJiffyGIF();
            void LaunchGifSearch();
            void LaunchImageWebSearchDrawerApp();

            void PresentMoreApps();

            void OpenWebApp(AppListManager.AppEntry app);

	        AppModel.Feed Feed { get; }

            IEnumerable<DrawerApp> GetPlatformApps();
            DrawerApp DrawerAppInstallerFromBundle(AppListManager.AppEntry entry);
            DrawerApp GetPhotoPickerApp();
            DrawerApp GetPhotoCameraApp();
            void ClickedApp(string appKey);
            void LongPressedApp(string appKey);
            void ScanBarcode();
            DrawerApp GetMakeStickerApp();
            DrawerApp GetEditPhotoApp();
        }

        #endregion

		readonly BaseAppFactory _Factory;
        readonly BaseAppFactory.IPlatformAppBinding _AppBinding;
		/// <summary>
		/// Icon height in the same units as the drawer height, so the margin formula can subtract
		/// two icon rows from it.
		/// </summary>
		readonly float _AppIconHeight;
		readonly float _RowsPerPage;

        public AppDrawerHtmlProvider(INativeBinding binding, float drawerHeight, BaseAppFactory factory, BaseAppFactory.IPlatformAppBinding appBinding, BaseAppFactory.MoreAppsDrawerApp extraMoreApps) : base("AppDrawer", null)
		{
			// Fixed layout of 68-high icons and two rows per page. For example, a drawer height of
			// 200 gives a row margin of (200 - 136) / 3, about 21.33.
			_AppIconHeight = 68;
			_RowsPerPage = 2;
            Binding = new PlatformBinding<INativeBinding>(binding);
			_AppBinding = appBinding;
			_DrawerHeight = drawerHeight;
			_Factory = factory;

			// The list returned by the factory is reordered in place; if it is null,
			// SortPinnedApps leaves it untouched.
			_Apps = Factory.ListPinnedApps();

			SortPinnedApps(extraMoreApps);
		}

		float _DrawerHeight;

        public override PlatformBinding<INativeBinding> Binding { get; set; }

        /// <summary>
        /// Pinned apps in drawer order. The indexes sent back from the page refer to positions in
        /// this list.
        /// </summary>
        List<BaseAppFactory.DrawerApp> _Apps;

		BaseAppFactory Factory { get { return _Factory; } }

        /// <summary>
        /// Finds the first more-apps entry and appends extraMoreApps only if there is none, then
        /// swaps that entry into the last slot. Because it swaps rather than removes, the former
        /// last app takes the old slot: [A, More, B, C] becomes [A, C, B, More]. Only the first
        /// more-apps entry found is moved.
        /// </summary>
        void SortPinnedApps(BaseAppFactory.MoreAppsDrawerApp extraMoreApps)
        {
            var moreAppsPosition = -1;

            if (_Apps != null)
            {
                for (var i = 0; i < _Apps.Count; ++i)
                {
                    if (_Apps[i] is BaseAppFactory.MoreAppsDrawerApp)
                    {
                        moreAppsPosition = i;
                        break;
                    }
                }

                if (moreAppsPosition == -1)
                {
                    _Apps.Add(extraMoreApps);
                    moreAppsPosition = _Apps.Count - 1;
                    // The type test fails for a null argument, so the message is written only when
                    // a real more-apps entry was appended.
                    if (_Apps[moreAppsPosition] is BaseAppFactory.MoreAppsDrawerApp)
                        Console.WriteLine("AppDrawerHTMLProvider::AppAdapter::SortPinnedApps:: Adding a more apps location");
                }

                //We make sure the moreApps App are the last on the list
                if (moreAppsPosition != _Apps.Count - 1)
                {
                    SwapAppsInList(moreAppsPosition, (_Apps.Count - 1));
                }
            }
        }

        void SwapAppsInList(int indexA, int indexB){
            var a = _Apps[indexA];
            _Apps[indexA] = _Apps[indexB];
            _Apps[indexB] = a;
        }

        /// <summary>
        /// The index comes from the page and is used directly on _Apps, so the list must not change
        /// between Load and a click. The launch is tracked under the app's runtime type name.
        /// </summary>
        [Core.Html.DdxBridged]
        public void ClickedApp(int index)
        {
            var app = _Apps[index];

            var d = new DispatchAdapter();
            d.Invoke(() => app.OnClick (_AppBinding));

            GA.TrackEvent(GA.Category.App, GA.Action.DrawerAppLaunched, app.GetType().Name);
        }

        [Core.Html.DdxBridged]
        public void LongPressedApp(int index)
        {
            var app = _Apps[index];
            // The more-apps entry is recognised by comparing against the localized "More Apps"
            // title, so both strings must localize the same way for it to be excluded from
            // unpinning.
            if (app.Title != Catalog.GetString("More Apps", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_102.jpg")) {
                Binding.Dispatch(binding => {
                    var pt = PlatformTasks.ConfirmationDialog (binding, Catalog.GetString("Remove from app drawer?", "Remove this app from the main app page and back into the More App page ; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_104.jpg"), 
                                                         Catalog.GetString("Are you sure you want to unpin this app?", "Remove this app from the main app page and back into the More App page. ; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_105.jpg"), 
                                                         Catalog.GetString("Cancel"), 
                                                         Catalog.GetString("Unpin", "Remove this app from the main app page and back into the More App page ; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_107.jpg"));

				    // The continuation uses the synchronization context that is current inside the
				    // dispatched callback, so the unpin and the reload run there rather than on a
				    // pool thread.
				    pt.ContinueWith(t => {
                        if (t.Result) {
                            // The app is unpinned by its Key, and the drawer is then reloaded to
                            // rebuild the list and its indexes.
                            AppListManager.Instance.UnpinApp(app.Key);
                            binding.ReloadAppDrawer();
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                });
            }
        }

        /// <summary>
        /// Eight apps per page, rounded up: 9 apps give 2 pages and 0 apps give 0.
        /// </summary>
        public int NumberOfPages { get { return (int)Math.Ceiling(_Apps.Count / (float)8); } } // 4 apps per row, 2 rows per page
        public string DrawerHeight { get { return String.Format(AppSupport.EnglishCulture, "{0}", _DrawerHeight); } }
        /// <summary>
        /// Screen width truncated to a whole number.
        /// </summary>
        public string ScrollerWidth { get { var rect = PlatformUtils.ScreenRect; return ((int)rect.Size.Width).ToString(); } }
        public string ScrollerHeight { get { return DrawerHeight; } }
        /// <summary>
        /// Uses the same formula as Load, so the leftover height is split evenly above, between and
        /// below the two rows.
        /// </summary>
        public string AppTopMarginString { get { var margin = (_DrawerHeight - 2*_AppIconHeight)/(_RowsPerPage+1); return String.Format(AppSupport.EnglishCulture, "{0}px", margin); } }
        /// <summary>
        /// The extra 20px is added only when the apps spill onto a second page.
        /// </summary>
        public string MultiplePages { get { return _Apps.Count <= 8 ? "0" : "20px"; } }

        /// <summary>
        /// Each dot takes 8 plus one margin of 7, and one more margin closes the column: 3 pages
        /// give 3*15 + 7 = 52.
        /// </summary>
        public int DotsHeight { get { return NumberOfPages*(8 + DotMargin) + DotMargin; } }
        /// <summary>
        /// Integer division happens before the value becomes a float, so 2 pages give 37 / 2 = 18,
        /// not 18.5.
        /// </summary>
        public float DotsOffset { get { return DotsHeight / 2; } }
        public int DotMargin { get { return 7; } }

        /// <summary>
        /// One div per page with ids dot0, dot1 and so on; only the first is marked active.
        /// </summary>
        public string Dots
        {
            get
            {
                var sb = new StringBuilder();

                string first = "active";
                for (int i = 0; i < NumberOfPages; ++i)
                {
                    sb.Append("<div class=\"dot " + first + "\" id=\"dot" + i + "\"></div>");
                    first = "inactive";
                }


                return sb.ToString();
            }
        }

        public string ShowDots
        {
            get
            {
                // Dots are hidden when there is one page or none.
                return NumberOfPages <= 1 ? "none" : "block";
            }
        }
		/// <summary>
		/// Load waits for the layout task to finish. Exceptions from the continuation are passed to
		/// IgnoreExceptions with a warning rather than thrown to the caller.
		/// </summary>
		public override void PreLoad()
		{
			base.PreLoad ();

			//Just wait for layout before loading
			ExceptionSupport.IgnoreExceptions(LayoutTask.ContinueWith(t => Load()), warnEx: true);
		}

        public override void WillShow()
		{
		}

		public override void WillHide()
		{}

		/// <summary>
		/// Renders every app into one string and replaces the page content with it, so a reload
		/// rebuilds the whole list.
		/// </summary>
		public void Load()
		{
			var margin = (_DrawerHeight - 2*_AppIconHeight)/(_RowsPerPage+1);

			// 2 rows times 4 columns = 8.
			var appsPerPage = (int) _RowsPerPage * 4;

			var sb = new StringBuilder ();

			var i = 0;
			foreach (var app in _Apps) {
				//First row of every page after the first
				if (i >= appsPerPage && i % appsPerPage < 4)
					app.TopMargin = String.Format (AppSupport.EnglishCulture, "{0}", (2 * margin));
				else
					app.TopMargin = String.Format (AppSupport.EnglishCulture, "{0}", margin);

				// Indexes follow list order, which is what ClickedApp and LongPressedApp use to
				// look apps up.
				app.Index = i++;

				_AppTemplate.Value.ApplyAndWriteTo (sb, app);
			}

			// The page count is sent before the markup replaces the content.
			ToUi.Invoke (this, "SetNumberOfPages", NumberOfPages);
			ToUi.Invoke (this, "Replace", sb.ToString ());

		}

		/// <summary>
		/// The template is read from resources once, on first use, and shared by all providers.
		/// </summary>
		static readonly Lazy<Core.Html.TextTemplate> _AppTemplate = new Lazy<Core.Html.TextTemplate>(() => Core.Html.TextTemplate.FromResource("AppDrawer/App.html", false));
    }

	/// <summary>
	/// Base for drawer entries. Binding, Index and TopMargin are set from outside; OnClick in the
	/// subclasses uses Binding, so it must be assigned before a click.
	/// </summary>
	public abstract class DrawerApp
	{
		public abstract string Title { get; }
		public abstract string Icon { get; }
		public abstract void OnClick();
		public abstract bool PinnedByDefault { get; }

		public string Opacity { get { return "1"; } }

		/* AppDrawer Only */
		public int Index { get; set; }
		public string TopMargin { get; set; }
		public PlatformBinding<AppDrawerHtmlProvider.INativeBinding> Binding { get; set; }

		public abstract string Key { get; }
	}

	class MoreAppsDrawerApp : DrawerApp
	{
		public MoreAppsDrawerApp(AppDrawerHtmlProvider.INativeBinding binding)
		{
          Binding = new PlatformBinding<AppDrawerHtmlProvider.INativeBinding> (binding);
		}

		public override string Title
		{
			get { return Catalog.GetString("More Apps"); }
		}

		public override string Icon
		{
			get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/moreapps.png"); }
		}

		public override void OnClick()
		{
			Binding.Dispatch(binding => binding.PresentMoreApps());
		}

		public override bool PinnedByDefault { get { return true; } }

		/// <summary>
		/// The full type name serves as the key, so every instance shares the same key.
		/// </summary>
		public override string Key { get { return this.GetType().ToString(); } }
	}

    /// <summary>
    /// No constructor sets Binding here, so the creator must assign it before OnClick runs.
    /// </summary>
    public class BasicPhotoPickerDrawerApp : DrawerApp
    {
        public override string Title
        {
            get
            {
                return Catalog.GetString("Add Picture", "\"Add Picture\" is one of the options from our app drawer which is found inside of a chat. You select this option to add a picture that is already saved to your phone's Camera Roll/Gallery; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_388.jpg");
            }
        }

        public override string Icon
        {
            get
            {
                return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/album.png");
            }
        }

        public override void OnClick()
        {
            // The drawer is dismissed before the picker opens.
            Binding.Dispatch(binding => {
                binding.DismissAppDrawer();
                ChoosePicture(binding);
            });
        }

        public override string Key { get { return "Core.PhotoPickerDrawerApp"; } }
        public override bool PinnedByDefault { get { return true; } }

		/// <summary>
		/// If the platform reports no photo source, it shows an alert and stops. A cancelled pick
		/// returns silently. A failed pick throws at t2.Result inside the continuation, where the
		/// IgnoreExceptions wrapper catches it.
		/// </summary>
		void ChoosePicture(AppDrawerHtmlProvider.INativeBinding binding)
		{
            var mp = binding.GetMediaPicker ();

            if (!mp.PhotosSupported) {
                this.Binding.AlertDialog (Catalog.GetString ("Photos not available"), Catalog.GetString ("Couldn't find a source to pick photos!"), null);
                return;
            }

            var t = mp.PickPhotoAsync();
            ExceptionSupport.IgnoreExceptions(t.ContinueWith(t2 => {
                if(t2.IsCanceled)
                    return;
                SendPicture(binding, t2.Result, binding.Feed.Id);
            }), warnEx: true);
        }

        /// <summary>
        /// Declared async void, so callers can't await it or observe its errors; every failure is
        /// handled here by showing an alert. Files whose extension is .gif in any letter case are
        /// sent as animated GIFs built from the file's stream, with owned: false. All other files
        /// are sent as pictures. The send is tracked only after it completes.
        /// </summary>
        public static async void SendPicture(Core.Html.IContextProvider context, Xamarin.Media.MediaFile file, long feedId)
        {
            try
            {
                if (Path.GetExtension(file.Path).ToLower() == ".gif")
                {
                    var cg = file.GetStream();
                    var gifObj = Sendable<Core.Model.IAnimatedGifObj>.CreateAnimatedGif(cg, owned: false);
                    await gifObj.SendToFeedAsync(feedId);
                } else {
                    var pic = Sendable<Core.Model.IPictureObj>.Create(file);
                    await pic.SendToFeedAsync(feedId);
                }
                GA.TrackEvent(GA.Category.Send, GA.Action.PictureFromAlbum);
            }
			catch (GarteviaBlobProcessor.FileTooLargeException)
			{
				ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh", "friendly way to say 'Error has occurred'"), Catalog.GetString("File too large.  Maximum size is 4MB.")), warnEx: true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Picture import error: {0}", ex);
				ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh"), Catalog.GetString("Picture import error.", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_451.jpg")), warnEx: true);
            }
        }

        /// <summary>
        /// Same flow as SendPicture, but with no GIF branch and no tracking event.
        /// </summary>
        public static async void SendWebPicture(Core.Html.IContextProvider context, Xamarin.Media.MediaFile file, long feedId)
        {
            try
            {
                var pic = Sendable<Core.Model.IPictureObj>.Create(file);
                await pic.SendToFeedAsync(feedId);
            }
            catch (GarteviaBlobProcessor.FileTooLargeException)
            {
                ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh"), Catalog.GetString("File too large.  Maximum size is 4MB.")), warnEx: true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Picture import error: {0}", ex);
                ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh"), Catalog.GetString("Picture import error.", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_451.jpg")), warnEx: true);
            }
        }
    }

    class CheckInDrawerApp : DrawerApp
    {
        public CheckInDrawerApp(AppDrawerHtmlProvider.INativeBinding binding)
        {
          Binding = new PlatformBinding<AppDrawerHtmlProvider.INativeBinding> (binding);
        }

        public override string Title
        {
            get
            {
                return Catalog.GetString("Check-In", "Check-In is a feature in our app to send your location to your friends.; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_511.jpg");
            }
        }

        public override string Icon
        {
            get
            {
                return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/checkin.png");
            }
        }

        /// <summary>
        /// Returns quietly if the native binding is gone, and prompts if location is unavailable. A
        /// cancelled spinner means the user gave up, and the check-in is reported as failed. The
        /// 6-second position request then either fails, which closes the spinner, reports a failed
        /// check-in and shows an alert, or succeeds, which renders a map, stores its hash and
        /// reports success. Each path checks for cancellation first, so a check-in reported by the
        /// cancel handler is not reported a second time.
        /// </summary>
        public override void OnClick()
        {
            var binding = this.Binding.NativeBinding;
            if(binding == null)
                return;
            Position pos = null;
            byte[] hash = null;

            if (!PlatformUtils.LocationAvailable(binding))
            {
                PlatformTasks.PromptNoLocation(binding);
                return;
            }

            binding.PrepareCheckIn();

            var gpsSource = binding.GetGeolocator();
            gpsSource.DesiredAccuracy = 10;

            var spinner = Binding.ProgressDialog (Catalog.GetString ("Please wait"), Catalog.GetString("Fetching location...", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_540.jpg"));
            spinner.Task.ContinueWith(task => {
                if(task.IsCanceled){
                    new DispatchAdapter().Invoke(() => {
                        binding.CheckIn(false, null, null);
                    });
                }
            });

            // The timeout is 6000 milliseconds.
            var t = gpsSource.GetPositionAsync(6000);

            // NotOnRanToCompletion covers both a faulted and a cancelled position request;
            // LogAndIgnore observes the exception so it is not left unhandled.
            t.ContinueWith(t2 => {
                ExceptionSupport.LogAndIgnore(t2);
                if(spinner.Task.IsCanceled)
                    return;
                
                spinner.TrySetResult(true);
				Binding.Dispatch(b => {
					b.CheckIn(false, null, null);
					Binding.AlertDialog(Catalog.GetString("Uh Oh"), Catalog.GetString("Your location couldn't be identified"));
				});
            }, TaskContinuationOptions.NotOnRanToCompletion);

            // Runs only when a position was obtained, and is wrapped by DieOnException.
            ExceptionSupport.DieOnException(t.ContinueWith(t2 => {
                if(spinner.Task.IsCanceled)
                    return;
                
                pos = t2.Result;

                // Map rendering and hashing run on the thread pool. If they fail, hash stays null
                // and the check-in is still reported as a success with the position.
                Task.Run (async () => {
                    try {
                        var mapBitmap = await BitmapSupport.MapFromLocation(new GeoLoc(pos.Latitude, pos.Longitude));
                        using (var mapBitmapStream = mapBitmap.AsPngStream) {
                            hash = binding.ByteBlobFromStream(mapBitmapStream).Hash;
                        }

                    } catch (Exception ex)
                    {
                        Logger.WriteLine("AppDrawerHtmlProvider::CheckInDrawerApp::Error getting map {0}.", ex);
                    }

					// A cancel while the map was made has already reported the failure; otherwise
					// the spinner is closed before CheckIn whether or not the map worked.
					if(spinner.Task.IsCanceled)
						return;
					spinner.TrySetResult(true);

                    Binding.Dispatch(b => {
                        b.CheckIn(true, hash, pos);
                    });
                });
            }, TaskContinuationOptions.OnlyOnRanToCompletion));
        }

        public override string Key { get { return this.GetType().ToString(); } }
        public override bool PinnedByDefault { get { return true; } }
    }

    class WebAppDrawerApp : DrawerApp
    {
		/// <summary>
		/// The app list entry this drawer item opens; its name, icon, bundle id and callback drive
		/// every override below.
		/// </summary>
		readonly AppListManager.AppEntry _App;
		string _Icon;

		public WebAppDrawerApp(AppDrawerHtmlProvider.INativeBinding binding, AppListManager.AppEntry app)
        {
          Binding = new PlatformBinding<AppDrawerHtmlProvider.INativeBinding> (binding);
			_App = app;
		}
        /// <summary>
        /// Known app names map to localized titles; any other name is shown as it stands.
        /// </summary>
        public override string Title
        {
            get
            {
				if(_App.Name == "QuickPoll"){
					return Catalog.GetString("QuickPoll", "QuickPoll is a feature in our app that allows you to share a poll in a chat.; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_631.jpg");
				}

				if(_App.Name == "Snap"){
					return Catalog.GetString("Snap", "Name of a feature in Omlet where you can send a picture into a chat, that once tapped on, can only be viewed for a maximum of 10 seconds; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_633.jpg");
				}

				if(_App.Name == "Tudou Search"){
					return Catalog.GetString("Tudou Search", "tudou is a chinese video site; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_635.jpg");
				}

				if(_App.Name == "Video Search"){
					return Catalog.GetString("Video Search", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_637.jpg");
				}

				if(_App.Name == "YouTube Search"){
					return Catalog.GetString("YouTube Search");
				}

				if(this._App.Name == "Git Chat"){
					return Catalog.GetString("Git Chat", "A feature in omlet to set up on RSS feed for your Github or Bitbucket repositories (which are sites where you can store you're code if you're a software engineer); https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_641.jpg");
				}
				return _App.Name;
            }
        }

		public override string Icon
        {
            get
            {
				// The icon path is resolved once and cached. A null result is resolved again on
				// the next read.
				if (_Icon == null) {
					_Icon = ElvoraBlobLoader.GetBlobPathForExternalUrl(_App.Icon);
				}
				return _Icon;
            }
        }

        public override void OnClick()
        {
            Binding.Dispatch(binding => {
                binding.DismissAppDrawer();
                binding.OpenWebApp(_App);
            });
        }

        /// <summary>
        /// Only the listed bundle ids are pinned by default. The two video search entries depend on
        /// PlatformUtils.IsChina, so exactly one of them is pinned on a given device.
        /// </summary>
        public override bool PinnedByDefault
        {
			get {
				if(_App.BundleId == "omlet.quickpoll")
					return true;

                if(_App.BundleId == "us.zaldaria.snap")
                    return true;

				if(_App.BundleId == "omlet.videosearch.tudou" && PlatformUtils.IsChina)
					return true;

				if(_App.BundleId == "omlet.videosearch" && !PlatformUtils.IsChina)
					return true;
				return false;
            }
        }

		/// <summary>
		/// The app's callback is used as the key, and this key is what unpinning passes to
		/// AppListManager.
		/// </summary>
		public override string Key { get { return _App.Callback; } }
    }
}
