/*
 * Builds the list of drawer apps that a feed offers on Android, and defines what each app does
 * when tapped. ListAllApps combines several parts: a fixed set of built-in apps, the photo picker
 * that GetPhotoPickerApp chooses from what the device has installed, activities that answer the
 * custom LAUNCH intent, and listed web apps with an http or https callback. ListAllPinnableApps
 * takes that list and drops the more-apps entry. Each nested class overrides OnClick, which
 * receives an IPlatformAppBinding carrying the feed, the context and a way to dismiss the drawer.
 * Many of these start an activity for result with a request code, so the hosting activity handles
 * what comes back. The check-in app keeps the hosting activity and its earlier orientation in
 * fields, so CheckIn depends on OnClick having run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;

using Android.Content;
using Com.Amazon.Device.Messaging;
using Core;
using Core.App;
using Core.AppModel;
using Core.Html;
using Vernacular;

namespace App.Droid {
	/// <summary>
	/// Android factory for drawer apps; every nested app class below is declared inside it.
	/// </summary>
	public class DroidAppFactory : BaseAppFactory {
		/// <summary>
		/// Shared across all instances and incremented once per construction, so it equals the
		/// number of factories created so far.
		/// </summary>
		public static int classCount;
		/// <summary>
		/// Set from classCount before the increment: the first factory gets 0, the second 1, and so
		/// on.
		/// </summary>
		public int droidFactoryId;

		public DroidAppFactory() {
			droidFactoryId = classCount;
			classCount++;
		}

		/// <summary>
		/// Returns a new list with fresh app instances on every call, in a fixed order: built-in
		/// apps first, then installed activities, then web apps. The sticker and edit entries are
		/// the Android subclasses, so their OnClick goes through PhotoSelectionUtil rather than the
		/// option dialogs of their base classes.
		/// </summary>
		public override List<BaseAppFactory.DrawerApp> ListAllApps ()
		{
			var apps = new List<BaseAppFactory.DrawerApp> ();
			apps.Add (new DroidCameraDrawerApp ());
			// Chosen at call time, so the picker can change between calls if gallery apps are
			// installed or removed.
			apps.Add (GetPhotoPickerApp());
			apps.Add (new DroidGIFSearchDrawerApp ());
			apps.Add (new DroidCheckInDrawerApp ());
			apps.Add (new AndroidMakeStickerDrawerApp ());
			apps.Add (new AndroidEditPhotoDrawerApp ());
			apps.Add (new DroidImageWebSearchDrawerApp ());
			apps.Add (new DroidMoreAppsDrawerApp ());
			apps.Add (new DroidJiffyGIFDrawerApp ());
			apps.Add (new DroidZXingScannerApp ());

            var installedApps = ListInstalledNativeDrawerApps();
            apps.AddRange(installedApps);

			var listedApps = AppListManager.Instance.GetApps (AppListManager.AppType.Drawer);
			foreach(var entry in listedApps)
			{
				if (entry.Callback != null && (entry.Callback.StartsWith ("http://", StringComparison.Ordinal) || entry.Callback.StartsWith ("https://", StringComparison.Ordinal)))
				{
					apps.Add (new DroidWebAppDrawerApp(entry));
				}
			}
			
			return apps;
		}

		/// <summary>
		/// Builds the full list and then removes every entry whose Key equals the full type name of
		/// DroidMoreAppsDrawerApp. Removal is by Key, not by reference, because ListAllApps creates
		/// new instances on each call.
		/// </summary>
		public override List<BaseAppFactory.DrawerApp> ListAllPinnableApps()
		{
			var apps = ListAllApps();
			apps.RemoveAll(x => x.Key == typeof(DroidMoreAppsDrawerApp).ToString() );
			return apps;
		}

        /// <summary>
        /// Asks the package manager for every activity that handles the custom LAUNCH action, with
        /// no query flags, and wraps each one in an IntentDrawerApp. If nothing matches, the list
        /// is empty and ListAllApps adds nothing.
        /// </summary>
        private List<BaseAppFactory.DrawerApp> ListInstalledNativeDrawerApps()
        {
            var list = new List<BaseAppFactory.DrawerApp>();

            Intent intentToResolve = new Intent("zaldaria.intent.action.LAUNCH");
            var pm = Android.App.Application.Context.PackageManager;
            var infos = pm.QueryIntentActivities(intentToResolve, 0);
            foreach (var info in infos)
            {
                // Each resolved activity gets its own copy of the intent. Setting the component on
                // the shared intentToResolve would leave every app pointing at the last activity
                // found.
                var intent = new Intent(intentToResolve);
                // An explicit component makes a tap launch exactly this activity, even when
                // several apps answer the same action.
                var cName = new ComponentName(info.ActivityInfo.ApplicationInfo.PackageName, info.ActivityInfo.Name);
                intent.SetComponent(cName);

                var app = new IntentDrawerApp(intent, info.ActivityInfo);
                list.Add(app);
            }

            return list;
        }

        public override MoreAppsDrawerApp GetMoreAppsDrawerApp()
        {
            return new DroidMoreAppsDrawerApp();
        }

		public DroidBasicPhotoPickerDrawerApp GetPhotoPickerApp()
		{
			// The picker is chosen in this order: the newer BRIVERIA gallery, the older BRIVERIA gallery,
			// the multi-select GET_CONTENT picker on KitKat and later, and otherwise the
			// single-photo picker.
			if (BriveriaPhotoPickerDrawerApp.SupportsBriveriaMultiPicker ())
			{
				return new BriveriaPhotoPickerDrawerApp();
			}
			else if (OldBriveriaPhotoPickerDrawerApp.SupportsMultiPicker ())
			{
				return new OldBriveriaPhotoPickerDrawerApp ();
			}
			else if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
			{
				return new AndroidMultiPickerDrawerApp ();
			}
			else
			{
				return new AndroidPhotoPickerDrawerApp ();
			}

		}

        #region Drawer Apps

        /// <summary>
        /// Drawer entry for an external activity found by ListInstalledNativeDrawerApps. Its title
        /// and icon come from the package manager, and a tap launches the stored explicit intent.
        /// </summary>
        public class IntentDrawerApp : BaseAppFactory.DrawerApp
        {
            readonly Intent _Intent;
            readonly String _PackageName;
            readonly String _ActivityName;
            /// <summary>
            /// Kept so that the label and icon are loaded from the package manager each time Title
            /// or DrawableIcon is read.
            /// </summary>
            readonly Android.Content.PM.ActivityInfo _Info;

            public IntentDrawerApp(Intent intent, Android.Content.PM.ActivityInfo info)
            {
                var pm = Android.App.Application.Context.PackageManager;

                _Intent = intent;
                _PackageName = info.PackageName;
                _ActivityName = info.Name;
                _Info = info;
            }

            /// <summary>
            /// Puts the current feed's content URI on the stored intent just before launching it.
            /// Each tap overwrites the extra, so a tap from a different feed sends that feed's URI.
            /// The result comes back under All.CONTENT_REQUEST_CODE.
            /// </summary>
            public override void OnClick(BaseAppFactory.IPlatformAppBinding binding) {
                var uri = OSMContentProvider.UriForFeed(binding.Feed.Id);
                _Intent.PutExtra("zaldaria.intent.extra.FEED_URI", uri);
                binding.Context.StartActivityForResult(_Intent, All.CONTENT_REQUEST_CODE);
            }

            public override string Title
            {
                get
                {
                    return _Info.LoadLabel(Android.App.Application.Context.PackageManager);
                }
            }
            public override string Icon
            {
                get
                {
                    // Always empty. This entry's picture comes from DrawableIcon, not from an icon
                    // string.
                    return string.Empty;
                }
            }
            public Android.Graphics.Drawables.Drawable DrawableIcon
            {
                get
                {
                    return _Info.LoadIcon(Android.App.Application.Context.PackageManager);
                }
            }
            public override Boolean ShouldOpenInDrawer
            {
                get
                {
                    return false;
                }
            }
            public override bool PinnedByDefault
            {
                get
                {
                    return true;
                }
            }
            public override string Key
            {
                get
                {
                    // Package and activity name together. For example, package "p" and activity
                    // "p.Main" give "app:p:p.Main", so two activities from one package get
                    // different keys.
                    return string.Format("app:{0}:{1}", _PackageName, _ActivityName);
                }
            }
            public override string AppDescription
            {
                get
                {
                    return String.Empty;
                }
            }
            public override string DeveloperName
            {
                get
                {
                    return String.Empty;
                }
            }
            public override Int32 Likes
            {
                get
                {
                    return 0;
                }
            }
            public override Boolean IsBundled
            {
                get
                {
                    return false;
                }
            }
            public override String BundleID
            {
                get
                {
                    // The package name. Activities from the same package share this value even
                    // though their Keys differ.
                    return _PackageName;
                }
            }
            public override String DeveloperID
            {
                get
                {
                    return AppListManager.INTEGRATED_DEV_ID;
                }
            }
        }
        /// <summary>
        /// Entry that opens AppExplorerActivity for result under All.OMLET_APP_RESULT_PICK;
        /// ListAllPinnableApps leaves it out.
        /// </summary>
        public class DroidMoreAppsDrawerApp : BaseAppFactory.MoreAppsDrawerApp
        {
            public DroidMoreAppsDrawerApp()
            {
            }
            public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
            {
                Intent intent = new Intent(binding.Context.GetContext(), typeof(AppExplorerActivity));
                binding.Context.StartActivityForResult(intent, All.OMLET_APP_RESULT_PICK);
            }

            public override Boolean ShouldOpenInDrawer
            {
                get
                {
                    return false;
                }
            }
            public override Int32 Likes
            {
                get
                {
                    return 0;
                }
            }
            public override String BundleID
            {
                get
                {
                    return "omlet.moreapps";
                }
            }
        }

        /// <summary>
        /// Wraps a listed web app. Both constructors pass the entry to the base class, which
        /// exposes it as _App.
        /// </summary>
        public class DroidWebAppDrawerApp : BaseAppFactory.WebAppDrawerApp
        {
            public DroidWebAppDrawerApp(AppListManager.AppEntry app)
                : base(app)
            {
            }

            public DroidWebAppDrawerApp(AppListManager.AppEntry2 app)
                : base(app)
            {
            }

            public override bool ShouldOpenInDrawer
            {
                get
                {
                    return false;
                }
            }
            /// <summary>
            /// Passes the callback URL, the app name and the feed id as extras. StartActivity is
            /// used, so no result comes back to the hosting activity.
            /// </summary>
            public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
            {
                Intent intent = new Intent(binding.Context.GetContext(), typeof(WebAppActivity));
                intent.PutExtra("App.Url", _App.Callback);
                intent.PutExtra("App.Name", _App.Name);
                intent.PutExtra("Feed.Id", binding.Feed.Id);
                binding.Context.GetContext().StartActivity(intent);
            }
        }
        /// <summary>
        /// Closes the drawer and launches the shared camera intent. The capture result arrives
        /// under All.CAMERA_CAPTURE_REQUEST_CODE.
        /// </summary>
        public class DroidCameraDrawerApp : BaseAppFactory.CameraDrawerApp
        {
            public DroidCameraDrawerApp()
                : base()
            {
            }
            public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
            {
                binding.DismissAppDrawer();
                // Posts a "taking a picture" activity for this feed before the camera opens, keyed
                // by the feed's Identifier rather than its numeric Id.
                AppPipelineProvider.Instance.EventCoordinator.FeedActivity.ShareFeedActivity("taking a picture", binding.Feed.Identifier, 15);
                binding.Context.StartActivityForResult(AppDrawerFragment.CameraIntent, All.CAMERA_CAPTURE_REQUEST_CODE);
            }
            public override Boolean ShouldOpenInDrawer
            {
                get
                {
                    return false;
                }
            }
            public override Int32 Likes
            {
                get
                {
                    return 0;
                }
            }
        }

		/// <summary>
		/// Base for the photo picker variants. Its own OnClick picks one photo through
		/// Xamarin.Media. The four subclasses replace OnClick but inherit ShouldOpenInDrawer, Likes
		/// and BundleID, so every variant reports the same BundleID.
		/// </summary>
		public class DroidBasicPhotoPickerDrawerApp : BasicPhotoPickerDrawerApp
		{
			public DroidBasicPhotoPickerDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding) {
				binding.DismissAppDrawer();
				ChoosePicture (binding);
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return false;
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.photopicker";
				}
			}

			/// <summary>
			/// If no photo source is available, only an alert is shown. Otherwise the pick runs
			/// asynchronously, and its continuation returns without sending anything when the user
			/// cancels.
			/// </summary>
			private void ChoosePicture(BaseAppFactory.IPlatformAppBinding binding) {
				var mediaPicker = new Xamarin.Media.MediaPicker (binding.Context.GetContext());
				if (!mediaPicker.PhotosSupported) {
					PlatformTasks.AlertDialog (
						binding.Context,
						Catalog.GetString ("Photos not available"),
						Catalog.GetString ("Couldn't find a source to pick photos!")
					);
				} else {
					var mediaFileTask = mediaPicker.PickPhotoAsync ();
					ExceptionSupport.IgnoreExceptions (
						mediaFileTask.ContinueWith (async (t) => {
							if (t.IsCanceled) {
								return;
							}
							// Sends to the feed that was bound when the drawer was tapped, even if
							// the user has moved elsewhere by the time the pick finishes.
							SendPicture (binding.Context, t.Result, binding.Feed.Id);
						})
					);
				}
			}
			
			/// <summary>
			/// Declared async void, so callers cannot await it, and every failure is handled inside
			/// it. The extension check lowercases first: "IMG.GIF" gives ".gif" and goes the
			/// animated route, while "a.jpg" is sent as a still picture. GA.TrackEvent runs only
			/// after the send completes.
			/// </summary>
			public static async void SendPicture(Core.Html.IContextProvider context, Xamarin.Media.MediaFile file, long feedId) {
				try {
					if (System.IO.Path.GetExtension(file.Path).ToLower () == ".gif") {
						var stream = file.GetStream();
						var animObj = Sendable<Core.Model.IAnimatedGifObj>.CreateAnimatedGif(stream, false);
						await animObj.SendToFeedAsync(feedId);
					} else {
						var obj = Sendable<Core.Model.IPictureObj>.Create (file);
						await obj.SendToFeedAsync(feedId);
					}
					GA.TrackEvent(GA.Category.OTHER_EVENTS, GA.Action.PHOTO_CHOSEN);
				}
				catch (GarteviaBlobProcessor.FileTooLargeException) {
					ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (context,
						Catalog.GetString("Uh Oh"),
						Catalog.GetString("File too large.  Maximum size is 4MB.")));
				}
				catch(Exception e) {
					Logger.WriteLine("Picture import error: {0}", e);
					ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (context,
						Catalog.GetString("Uh Oh"),
						Catalog.GetString("Picture import error.")));
				}
			}

			/// <summary>
			/// Same error handling as SendPicture, but every file is sent as a still picture with
			/// no GIF check, and no GA event is recorded.
			/// </summary>
			public static async void SendWebPicture(Core.Html.IContextProvider context, Xamarin.Media.MediaFile file, long feedId) {
				try {
					var obj = Sendable<Core.Model.IPictureObj>.Create (file);
					await obj.SendToFeedAsync(feedId);
				}
				catch (GarteviaBlobProcessor.FileTooLargeException) {
					ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (context,
						Catalog.GetString("Uh Oh"),
						Catalog.GetString("File too large.  Maximum size is 4MB.")));
				}
				catch(Exception e) {
					Logger.WriteLine("Picture import error: {0}", e);
					ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (context,
						Catalog.GetString("Uh Oh"),
						Catalog.GetString("Picture import error.")));
				}
			}
		}

		/// <summary>
		/// Picker for devices on KitKat or later without either pinned gallery. A system chooser
		/// titled "Choose App" offers every app that can return openable images, with multiple
		/// selection allowed.
		/// </summary>
		class AndroidMultiPickerDrawerApp : DroidBasicPhotoPickerDrawerApp
		{
			public AndroidMultiPickerDrawerApp()
				: base()
			{
			}

			static Intent MultiPhotoPickerIntent
			{
				get {
					var intent = new Intent("android.intent.action.GET_CONTENT");
					intent.AddCategory(Intent.CategoryDefault);
					intent.AddCategory(Intent.CategoryOpenable);
					intent.SetType("image/*");
					intent.PutExtra(Intent.ExtraAllowMultiple, true);
					return Intent.CreateChooser(intent, Catalog.GetString("Choose App"));
				}
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				// Request code 4 is passed as a literal here, unlike the named All constants used
				// elsewhere.
				binding.Context.StartActivityForResult(MultiPhotoPickerIntent, 4);
			}
		}

        /// <summary>
        /// Fallback picker for devices below KitKat. It hands selection to PhotoSelectionUtil under
        /// All.SEND_CAMERA_CAPTURE_REQUEST_CODE.
        /// </summary>
        class AndroidPhotoPickerDrawerApp : DroidBasicPhotoPickerDrawerApp
        {
            public AndroidPhotoPickerDrawerApp()
                : base()
            {
            }

            public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
            {
                binding.DismissAppDrawer();
                PhotoSelectionUtil.ChoosePicture(binding.Context, All.SEND_CAMERA_CAPTURE_REQUEST_CODE);
            }
        }

		/// <summary>
		/// Multi-select picker bound to one gallery activity. It is chosen first by
		/// GetPhotoPickerApp when that activity resolves.
		/// </summary>
		class BriveriaPhotoPickerDrawerApp : DroidBasicPhotoPickerDrawerApp
		{
			protected const string ActionPickMultiplePhotos = "BRIVERIA_MULTI_SELECT_PICKER";

			public BriveriaPhotoPickerDrawerApp()
				: base()
			{
			}

			/// <summary>
			/// Builds a new intent on every read, so the support check and OnClick resolve equal
			/// but separate intents.
			/// </summary>
			static Intent MultiPhotoPickerIntent
			{
				get {
					var intent = new Intent(ActionPickMultiplePhotos);
					intent.AddCategory(Intent.CategoryDefault);
					intent.SetType("image/*");
					intent.PutExtra(Intent.ExtraLocalOnly, true);
					// Pinned to one gallery component. SupportsBriveriaMultiPicker resolves this same
					// intent, so it is true only when that component is installed.
					intent.SetClassName ("com.briveria.gallery","com.briveria.gallery.app.EPhotoActivity");
					return intent;
				}
			}

			/// <summary>
			/// Resolves the pinned intent with MatchDefaultOnly. A null or empty result counts as
			/// unsupported, so this is true only when at least one activity matches.
			/// </summary>
			public static bool SupportsBriveriaMultiPicker()
			{
				var infos = Android.App.Application.Context.PackageManager.QueryIntentActivities (MultiPhotoPickerIntent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
				return infos != null && infos.Count > 0;
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				// Both BRIVERIA variants use request code 12, so their results are handled by the same
				// code path.
				binding.Context.StartActivityForResult(MultiPhotoPickerIntent, All.PHOTO_MULTIPICKER_REQUEST_CODE);
			}
		}

		/// <summary>
		/// Same action, type and extras as the class above; only the pinned package and activity
		/// differ. GetPhotoPickerApp checks it second.
		/// </summary>
		class OldBriveriaPhotoPickerDrawerApp : DroidBasicPhotoPickerDrawerApp
		{
			protected const string ActionPickMultiplePhotos = "BRIVERIA_MULTI_SELECT_PICKER";

			public OldBriveriaPhotoPickerDrawerApp()
				: base()
			{
			}

			static Intent MultiPhotoPickerIntent
			{
				get {
					var intent = new Intent(ActionPickMultiplePhotos);
					intent.AddCategory(Intent.CategoryDefault);
					intent.SetType("image/*");
					intent.PutExtra(Intent.ExtraLocalOnly, true);
					intent.SetClassName ("com.briveria.ephoto","com.briveria.ephoto.app.EPhotoActivity");
					return intent;
				}
			}

			/// <summary>
			/// Same resolution rule as the other gallery check: true only for a non-null, non-empty
			/// match list.
			/// </summary>
			public static bool SupportsMultiPicker()
			{
				var infos = Android.App.Application.Context.PackageManager.QueryIntentActivities (MultiPhotoPickerIntent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
				return infos != null && infos.Count > 0;
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				binding.Context.StartActivityForResult(MultiPhotoPickerIntent, All.PHOTO_MULTIPICKER_REQUEST_CODE);
			}
		}


		/// <summary>
		/// Opens GifSearchActivity with the feed id. It is started without a request code, so no
		/// result comes back through the hosting activity.
		/// </summary>
		class DroidGIFSearchDrawerApp : GIFSearchDrawerApp
		{
			public DroidGIFSearchDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				Intent intent = new Intent(binding.Context.GetContext(), typeof(GifSearchActivity));
				intent.PutExtra("zaldaria.intent.extra.FEED_ID", binding.Feed.Id);
				binding.Context.GetContext().StartActivity(intent);
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return false;
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.gifsearch";
				}
			}
		}
		/// <summary>
		/// Opens ImageWebSearchActivity for result under All.WEB_CAPTURE_REQUEST_CODE, with
		/// "transparent" set to false.
		/// </summary>
		class DroidImageWebSearchDrawerApp : ImageWebSearchDrawerApp
		{
			public DroidImageWebSearchDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				Intent intent = new Intent(binding.Context.GetContext(), typeof(ImageWebSearchActivity));
				intent.PutExtra("zaldaria.intent.extra.FEED_ID", binding.Feed.Id);
				intent.PutExtra("transparent", false);
				binding.Context.StartActivityForResult(intent, All.WEB_CAPTURE_REQUEST_CODE);
				// Recorded right after the activity is started, whether or not the user goes on to
				// pick an image.
				Core.GA.TrackEvent(GA.Category.OTHER_EVENTS, GA.Action.WEB_IMAGE_SEARCH_CLICKED);
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return false;
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.imagewebsearch";
				}
			}
		}

		/// <summary>
		/// Records a short front-camera video for the JIFFY flow. Unlike most entries, it does not
		/// dismiss the drawer, and ShouldOpenInDrawer is true.
		/// </summary>
		class DroidJiffyGIFDrawerApp : JiffyGIFDrawerApp
		{
			public DroidJiffyGIFDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				var mediaPicker = new Xamarin.Media.MediaPicker (binding.Context.GetContext());
				// Both a camera and video support are required; if either is missing, only an
				// alert is shown.
				if (!mediaPicker.IsCameraAvailable || !mediaPicker.VideosSupported) {
					PlatformTasks.AlertDialog (
						binding.Context,
						Catalog.GetString ("Camera not available"),
						Catalog.GetString ("There's no camera on this device!")
					);
				} else {
					// Options ask for about five seconds at medium quality, stored as "jiffygif"
					// in a "jiffygif" directory. The recording comes back under
					// All.JIFFYGIF_VIDEO_REQUEST_CODE.
					Intent cameraUi = mediaPicker.GetTakeVideoUI (new Xamarin.Media.StoreVideoOptions{ Directory = "jiffygif", Name = "jiffygif", DefaultCamera = Xamarin.Media.CameraDevice.Front, DesiredLength = TimeSpan.FromSeconds (5), Quality = Xamarin.Media.VideoQuality.Medium });
					binding.Context.StartActivityForResult(cameraUi, All.JIFFYGIF_VIDEO_REQUEST_CODE);
				}
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return true;
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.jiffygif";
				}
			}
		}
		/// <summary>
		/// Scans a barcode and posts what it contains to the feed. Declared async void, so it
		/// returns to the caller as soon as the scanner opens.
		/// </summary>
		class DroidZXingScannerApp : ZXingScannerApp
		{
			public DroidZXingScannerApp()
				: base()
			{
			}
			public override async void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();

				var scanner = new ZXing.Mobile.MobileBarcodeScanner(binding.Context.GetContext());
				var options = new ZXing.Mobile.MobileBarcodeScanningOptions();
				try
				{
					var result = await scanner.Scan(options);
					// A null result is turned into OperationCanceledException, so the outer catch
					// ends the click quietly with nothing sent.
					if (result == null)
					{
						throw new OperationCanceledException();
					}

					string vcard = null;
					// Content recognised as a vCard is sent as a file instead of text.
					if (VCardUtils.TryTrimVCardContent(result.Text, out vcard)) {
						try {
							// The file takes the contact's display name, or the localized "unknown
							// contact" when none is found.
							var name = VCardUtils.GetDisplayNameFromContent(vcard, Catalog.GetString("unknown contact"));
							// The trimmed vCard is written to a new temp file and read back as a
							// stream, giving CreateFile a file-backed source with the
							// "text/x-vcard" type.
							var tempPath = System.IO.Path.GetTempFileName();
							System.IO.File.WriteAllText(tempPath, vcard);
							var tempUri = new Uri(string.Format("file://{0}", tempPath));
							var fileStream = PlatformUtils.GetReadableStream(tempUri);
							var file = Sendable<Core.Model.IFileObj>.CreateFile(name, fileStream, "text/x-vcard");
							ExceptionSupport.IgnoreExceptions(
								file.SendToFeedAsync(binding.Feed.Id)
							);
							GA.TrackEvent(GA.Category.OTHER_EVENTS, GA.Action.BARCODE_SCANNED);
							// Returning here stops the same scan from also being sent as plain
							// text below.
							return;
						}
						catch {}
					}

					// The send is not awaited. IgnoreExceptions takes its task, and the GA event
					// is recorded as soon as the send has started.
					ExceptionSupport.IgnoreExceptions(
						Sendable.SendTextToFeed(result.Text, binding.Feed.Id, binding.Context, null)
					);
					GA.TrackEvent(GA.Category.OTHER_EVENTS, GA.Action.BARCODE_SCANNED);
				}
				catch (OperationCanceledException) {}
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return false;
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.zxscanner";
				}
			}
		}

		/// <summary>
		/// Asks the user to pick a source (camera, photo library or web search), then opens the
		/// sticker editor on the chosen picture. ListAllApps uses the AndroidMakeStickerDrawerApp
		/// subclass, which replaces this dialog.
		/// </summary>
		public class DroidMakeStickerDrawerApp : MakeStickerDrawerApp
		{
			public DroidMakeStickerDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				GA.TrackEvent(GA.Category.SNAPSTICKER, GA.Action.PAINTER_LIST_CLICKED);

				var titleText = Catalog.GetString("Select picture you want to make sticker");
				var camera = Catalog.GetString("Camera");
				var photo = Catalog.GetString("Photo Library");
				var imagewebsearch = Catalog.GetString("Search for image");
				var options = new List<String>();
				options.Add(camera);
				options.Add(photo);
				options.Add(imagewebsearch);

				// OnlyOnRanToCompletion means a dismissed or failed dialog runs none of the
				// branches.
				ExceptionSupport.IgnoreExceptions (
					PlatformTasks.OptionsSelection (binding.Context, titleText, options.ToArray(), null, null).ContinueWith (
						t =>
						{
							// t.Result is the selected index, mapped back through the same list:
							// index 1 gives the photo label, which leads to ChoosePicture. Labels
							// are compared by string value, so if two localized labels were equal,
							// the first matching branch would win.
							var opt = options[t.Result];
							if(opt == camera)
							{
								// Each choice is run through DispatchAdapter rather than directly
								// on the dialog's continuation thread.
								new DispatchAdapter().Invoke(() => 
									{
									CapturePicture(binding);
								}
								);
							}
							else if(opt == photo)
							{
								new DispatchAdapter().Invoke(() => 
									{
									ChoosePicture(binding);
								}
								);
							}
							else if(opt == imagewebsearch)
							{
								new DispatchAdapter().Invoke(() =>
								{
									ImageWebSearch(binding);
								}
								);
							}
						},
						TaskContinuationOptions.OnlyOnRanToCompletion
					)
				);
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return false;
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.makesticker";
				}
			}

            /// <summary>
            /// If there is no camera, only an alert is shown. Otherwise the capture is saved as
            /// "capture.jpg" and its path is passed to MakeStickerActivity under
            /// All.STICKER_MAKE_CODE.
            /// </summary>
            private void CapturePicture(BaseAppFactory.IPlatformAppBinding binding) {
				var mediaPicker = new Xamarin.Media.MediaPicker (binding.Context.GetContext());
				if (!mediaPicker.IsCameraAvailable) {
					PlatformTasks.AlertDialog (
						binding.Context,
						Catalog.GetString ("Camera not available"),
						Catalog.GetString ("There's no camera on this device!")
					);
				} else {
					ExceptionSupport.DieOnException(mediaPicker.TakePhotoAsync(new Xamarin.Media.StoreCameraMediaOptions{ Name="capture.jpg"}).ContinueWith(
						(Task<Xamarin.Media.MediaFile> t) => {
							Xamarin.Media.MediaFile file;
							try {
								// t.Result throws if the capture was cancelled or faulted. The
								// catch below swallows that, so nothing opens.
								file = t.Result;
								new DispatchAdapter().Invoke(() => 
									{
									App.Editor.MakeStickerActivity.StartLocalPicEditorActivity(binding.Context, file.Path, All.STICKER_MAKE_CODE);
								}
								);
							} catch(Exception) {
								//some operation was cancelled
							}
						}
					));
				}
			}

			/// <summary>
			/// Same pick flow as the photo picker's ChoosePicture. The chosen file opens in the
			/// sticker editor instead of being sent, and failures show an alert.
			/// </summary>
			private void ChoosePicture(BaseAppFactory.IPlatformAppBinding binding) {
				var mediaPicker = new Xamarin.Media.MediaPicker (binding.Context.GetContext());
				if (!mediaPicker.PhotosSupported) {
					PlatformTasks.AlertDialog (
						binding.Context,
						Catalog.GetString ("Photos not available"),
						Catalog.GetString ("Couldn't find a source to pick photos!")
					);
				} else {
					var mediaFileTask = mediaPicker.PickPhotoAsync ();
					ExceptionSupport.IgnoreExceptions (
						mediaFileTask.ContinueWith (async (t) => {
							if (t.IsCanceled) {
								return;
							}
							try {
								var file = t.Result;
								new DispatchAdapter().Invoke(() => 
									{
									App.Editor.MakeStickerActivity.StartLocalPicEditorActivity(binding.Context, file.Path, All.STICKER_MAKE_CODE);
								}
								);
							}
							catch (GarteviaBlobProcessor.FileTooLargeException) {
								ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (binding.Context,
									Catalog.GetString("Uh Oh"),
									Catalog.GetString("File too large.  Maximum size is 4MB.")));
							}
							catch(Exception e) {
								Logger.WriteLine("Picture import error: {0}", e);
								ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (binding.Context,
									Catalog.GetString("Uh Oh"),
									Catalog.GetString("Picture import error.")));
							}
						})
					);
				}
			}

			/// <summary>
			/// Unlike DroidImageWebSearchDrawerApp, this starts the search without a result code
			/// and without the "transparent" extra.
			/// </summary>
			private void ImageWebSearch(BaseAppFactory.IPlatformAppBinding binding) {
				Intent intent = new Intent(binding.Context.GetContext(), typeof(ImageWebSearchActivity));
				intent.PutExtra("zaldaria.intent.extra.FEED_ID", binding.Feed.Id);
				binding.Context.GetContext().StartActivity(intent);
				Core.GA.TrackEvent(GA.Category.OTHER_EVENTS, GA.Action.WEB_IMAGE_SEARCH_CLICKED);
			}
		}

		/// <summary>
		/// Replaces the option dialog with PhotoSelectionUtil.GetPicture under request code 17; the
		/// returned picture is handled by the hosting activity.
		/// </summary>
		public class AndroidMakeStickerDrawerApp : DroidMakeStickerDrawerApp
		{
			public AndroidMakeStickerDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				PhotoSelectionUtil.GetPicture(binding.Context, 17, true, "PhotoPickerTitle", true);
			}
		}
		
		/// <summary>
		/// Lets the user choose a picture source, resizes the picture, and opens the editor hub on
		/// it. ListAllApps uses the AndroidEditPhotoDrawerApp subclass instead.
		/// </summary>
		public class DroidEditPhotoDrawerApp : EditPhotoDrawerApp
		{
			public DroidEditPhotoDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();

				var titleText = Catalog.GetString("Select picture you want to edit");
				var camera = Catalog.GetString("Camera");
				var photo = Catalog.GetString("Photo Library");
				var imagewebsearch = Catalog.GetString("Search for image");
				var options = new List<String>();
				options.Add(camera);
				options.Add(photo);
				options.Add(imagewebsearch);

				ExceptionSupport.IgnoreExceptions (
					PlatformTasks.OptionsSelection (binding.Context, titleText, options.ToArray(), null, null).ContinueWith (
						t =>
						{
							// Recorded for every completed selection, before the branch is chosen.
							GA.TrackEvent(GA.Category.PAINTER_EVENTS, GA.Action.STICK_URL);
							var opt = options[t.Result];
							if(opt == camera)
							{
                                // Camera and library run directly on the continuation; only the
                                // web search goes through DispatchAdapter.
                                CapturePicture(binding);
							}
							else if(opt == photo)
							{
                                ChoosePicture(binding);
							}
							else if(opt == imagewebsearch)
							{
								new DispatchAdapter().Invoke(() =>
								{
									ImageWebSearch(binding);
								}
								);
							}
						},
						TaskContinuationOptions.OnlyOnRanToCompletion
					)
				);
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return false;
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.editphoto";
				}
			}

			private void ImageWebSearch(BaseAppFactory.IPlatformAppBinding binding) {
				Intent intent = new Intent(binding.Context.GetContext(), typeof(ImageWebSearchActivity));
				intent.PutExtra("zaldaria.intent.extra.FEED_ID", binding.Feed.Id);
				binding.Context.GetContext().StartActivity(intent);
				Core.GA.TrackEvent(GA.Category.OTHER_EVENTS, GA.Action.WEB_IMAGE_SEARCH_CLICKED);
			}

			/// <summary>
			/// A cancelled capture returns before any progress dialog appears. Otherwise a progress
			/// dialog covers the resize, and then EditorHubActivity opens under request code 9.
			/// </summary>
			private void CapturePicture(BaseAppFactory.IPlatformAppBinding binding) {
				var mediaPicker = new Xamarin.Media.MediaPicker (binding.Context.GetContext());
				if (!mediaPicker.IsCameraAvailable) {
					PlatformTasks.AlertDialog (
						binding.Context,
						Catalog.GetString ("Camera not available"),
						Catalog.GetString ("There's no camera on this device!")
					);
				} else {
					ExceptionSupport.DieOnException(mediaPicker.TakePhotoAsync(new Xamarin.Media.StoreCameraMediaOptions{ Name="capture.jpg"}).ContinueWith(
						(Task<Xamarin.Media.MediaFile> t) => {

							if (t.IsCanceled) {
								return;
							}

							var progressTask = PlatformTasks.ProgressDialog(binding.Context
								, String.Empty
								, Catalog.GetString("Just a moment..."));

							try {
								var file = t.Result;
								// GetTempFileName has already created an empty file, so the
								// FileMode.Open below succeeds and the resized image is written
								// into that file.
								var copyPath = System.IO.Path.GetTempFileName();
								// Resized with 1920 as the size argument, and the resized stream
								// is copied out before Cleanup releases it.
								var image = PlatformUtils.ResizeImage(new Uri(string.Format("file://{0}", file.Path)), 1920, false, false);
								using (var f = new System.IO.FileStream(copyPath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read)) {
									image.Image.CopyTo(f);
								}
								image.Cleanup ();
								// Closes the progress dialog before the editor starts. The finally
								// block repeats this, and a second TrySetCanceled has no further
								// effect.
								progressTask.TrySetCanceled();
								// Any exception in the resize or copy is swallowed, so the editor
								// simply does not open.
								App.Editor.EditorHubActivity.StartLocalPicEditorActivity(binding.Context, copyPath, binding.Feed.Id, 9);
							} catch(Exception) {
								//some operation was cancelled
							}
							finally {
								progressTask.TrySetCanceled();
							}
						}
					));
				}
			}

			/// <summary>
			/// Same as CapturePicture, except SaveAsFile writes the resized image. A too-large file
			/// and other errors each show an alert, and the finally block always closes the
			/// progress dialog.
			/// </summary>
			private void ChoosePicture(BaseAppFactory.IPlatformAppBinding binding) {
				var mediaPicker = new Xamarin.Media.MediaPicker (binding.Context.GetContext());
				if (!mediaPicker.PhotosSupported) {
					PlatformTasks.AlertDialog (
						binding.Context,
						Catalog.GetString ("Photos not available"),
						Catalog.GetString ("Couldn't find a source to pick photos!")
					);
				} else {
					var mediaFileTask = mediaPicker.PickPhotoAsync ();
					ExceptionSupport.IgnoreExceptions (
						mediaFileTask.ContinueWith (async (t) => {
							if (t.IsCanceled) {
								return;
							}

							var progressTask = PlatformTasks.ProgressDialog(binding.Context
								, string.Empty
								, Catalog.GetString("Just a moment..."));
							try {
								var file = t.Result;
								var path = PlatformUtils.ResizeImage(new Uri(string.Format("file://{0}", file.Path)), 1920, false, false).SaveAsFile();
								progressTask.TrySetCanceled();
								App.Editor.EditorHubActivity.StartLocalPicEditorActivity(binding.Context, path, binding.Feed.Id, 9);
							}
							catch (GarteviaBlobProcessor.FileTooLargeException) {
								ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (binding.Context,
									Catalog.GetString("Uh Oh"),
									Catalog.GetString("File too large.  Maximum size is 4MB.")));
							}
							catch(Exception e) {
								Logger.WriteLine("Picture import error: {0}", e);
								ExceptionSupport.IgnoreExceptions (PlatformTasks.AlertDialog (binding.Context,
									Catalog.GetString("Uh Oh"),
									Catalog.GetString("Picture import error.")));
							}
							finally {
								progressTask.TrySetCanceled();
							}
						})
					);
				}
			}
		}

		/// <summary>
		/// Replaces the option dialog with PhotoSelectionUtil.GetPicture under request code 18; the
		/// hosting activity handles the result.
		/// </summary>
		public class AndroidEditPhotoDrawerApp : DroidEditPhotoDrawerApp
		{
			public AndroidEditPhotoDrawerApp()
				: base()
			{
			}

			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				binding.DismissAppDrawer();
				PhotoSelectionUtil.GetPicture(binding.Context, 18, false, "PhotoPickerTitle", true);
			}
		}

		/// <summary>
		/// Sends the user's position with a map thumbnail and an editable place name. _Activity and
		/// _PreviousOrientation carry state from OnClick into CheckIn, and the orientation is
		/// restored on every path that ends the check-in.
		/// </summary>
		class DroidCheckInDrawerApp : CheckInDrawerApp
		{
            private const String GOOGLE_MAP_API_KEY = "YOUR_GOOGLE_MAPS_API_KEY";
			private BaseSherlockActivity _Activity;
			private Android.Content.PM.ScreenOrientation _PreviousOrientation;

			public DroidCheckInDrawerApp()
				: base()
			{
			}
			public override String AppDescription
			{
				get
				{
					return "Send your location to a feed.";
				}
			}
			public override Int32 Likes
			{
				get
				{
					return 0;
				}
			}
			public override String BundleID
			{
				get
				{
					return "omlet.checkin";
				}
			}
			public override void OnClick(BaseAppFactory.IPlatformAppBinding binding)
			{
				// The binding must be an AppDrawerFragment; any other binding makes this cast
				// throw.
				AppDrawerFragment appDrawerFragment = (AppDrawerFragment) binding;
				_Activity = (BaseSherlockActivity)appDrawerFragment.Activity;
				// The current requested orientation is saved before it is locked, so CheckIn can
				// put it back afterwards.
				_PreviousOrientation = _Activity.RequestedOrientation;
				_Activity.RequestedOrientation = PlatformUtils.GetScreenOrientation(_Activity);

				System.Threading.Tasks.TaskCompletionSource<bool> spinner;
				Xamarin.Geolocation.Position pos = null;
				byte[] hash = null;

				// With location services off, the orientation is restored right away and a prompt
				// is shown; no spinner or lookup starts.
				if (!PlatformUtils.LocationAvailable(_Activity))
				{
					_Activity.RequestedOrientation = _PreviousOrientation;
					PlatformTasks.PromptNoLocation(_Activity);
					return;
				}

				PrepareCheckIn ();

				var locator = binding.Context.GetGeolocator();
				locator.DesiredAccuracy = 10;

				// The final true makes the spinner cancellable. Cancelling it runs CheckIn(false),
				// which closes the drawer and restores the orientation.
				spinner = PlatformTasks.ProgressDialog(binding.Context, Catalog.GetString("Please wait"), Catalog.GetString("Fetching location..."), true);
				spinner.Task.ContinueWith(task =>
				{
					if(task.IsCanceled)
					{
						new DispatchAdapter().Invoke(() => CheckIn(false, null, null, binding));
						return;
					}
				});

				//gets the last best position, with a timeout
				Task<Xamarin.Geolocation.Position> locationTask = locator.GetPositionAsync(6000);
				// This runs only when the lookup faults, is cancelled or times out. If the user
				// already cancelled the spinner, the spinner's own continuation has already called
				// CheckIn(false). Returning here keeps the drawer from being closed twice and
				// stops the alert from appearing. A failed map fetch ends the check-in the same way.
				Action<Task> failed = t =>
					{
						ExceptionSupport.LogAndIgnore(t);
						if(spinner.Task.IsCanceled) {
							return;
						}
						spinner.TrySetResult(true);

						new DispatchAdapter().Invoke(() =>
						{
							CheckIn(false, null, null, binding);
							PlatformTasks.AlertDialog(binding.Context, Catalog.GetString("Uh oh!"), Catalog.GetString("Your location couldn't be identified"));
						});
					};
				// Attached only for outcomes other than success, so a normal position never
				// reaches the failure path.
				locationTask.ContinueWith(failed, TaskContinuationOptions.NotOnRanToCompletion);

				ExceptionSupport.DieOnException(locationTask.ContinueWith(t =>
					{
						// If the user cancelled while the lookup ran, the result is dropped, since
						// the spinner continuation has already ended the check-in.
						if(spinner.Task.IsCanceled) {
							return;
						}
						pos = t.Result;
						// Completing the spinner with a result leaves its task not cancelled, so
						// the cancel continuation does nothing.
						spinner.TrySetResult(true);
						// The map is fetched off the continuation thread. GetPath supplies both
						// the cache file to write and, through out, the hash that CheckIn later
						// uses to load it.
						Task.Run(async () => {
							try {
								var mapStream = await MapService.GetDefaultMapImage(pos.Latitude, pos.Longitude);

								using(var fileStream = System.IO.File.OpenWrite(ImageCache.Instance.DefaultStore.GetPath(out hash))) {
									mapStream.CopyTo(fileStream);
								}

								new DispatchAdapter().Invoke(() => CheckIn(true, hash, pos, binding));
							}
							catch(OperationCanceledException)
							{
								// A cancelled map fetch still shows the check-in, with the
								// position but without a map hash.
								new DispatchAdapter().Invoke(() => CheckIn(true, null, pos, binding));
							}
						}).ContinueWith(failed, TaskContinuationOptions.OnlyOnFaulted);
					},
					TaskContinuationOptions.OnlyOnRanToCompletion));
			}
			public override Boolean ShouldOpenInDrawer
			{
				get
				{
					return true;
				}
			}
			public void PrepareCheckIn ()
			{
				Core.MapService.MapServiceProvider currentMapService;
				var loaded = Core.MapService.MapServiceUtils.TryLoadFromPref (out currentMapService);
				if (loaded) {
					if (currentMapService == Core.MapService.MapServiceProvider.Google) {
					}
				}
			}
			/// <summary>
			/// Requires _Activity to implement IFeedFragmentOwner; otherwise it throws. On success
			/// it shows the check-in view in the drawer and fills it in asynchronously. On failure
			/// it closes the drawer and restores the orientation.
			/// </summary>
			public async void CheckIn (bool success, byte[] mapBlobHash, Xamarin.Geolocation.Position pos, BaseAppFactory.IPlatformAppBinding binding)
			{
				FeedFragment feedFragment;

				if(!(_Activity is IFeedFragmentOwner))
				{
					throw new ArgumentException("DroidAppFactory::DroidCheckInDrawerApp::CheckIn:: _Activity doesn't implement IFeedFragmentOwner, checkin will crash and fail.  Pass in an binding with an activity that implements it");
				}
				else
				{
					feedFragment = ((IFeedFragmentOwner)_Activity).FeedFragment;
				}

				feedFragment.SetDrawerState(FeedFragment.DrawerState.App, Catalog.GetString("Check-In", "Check-In is a feature in our app to send your location to your friends."), true);
				if (success) {
					var view = _Activity.LayoutInflater.Inflate (Resource.Layout.app_checkin, null);
					var image = view.FindViewById<Android.Widget.ImageView>(Resource.Id.checkin_teaser_image);
					var addressText = view.FindViewById<Android.Widget.TextView> (Resource.Id.checkin_address_text);
					var addressName = view.FindViewById<Android.Widget.EditText> (Resource.Id.checkin_address_name);
					var sendButton = view.FindViewById<Android.Widget.Button> (Resource.Id.checkin_send);

					// Stays false until the address line is set, so taps on Send before loading
					// finishes are ignored.
					bool finishedLoading = false;
					sendButton.Click += (s, e) => {
						if(finishedLoading) {
							Core.Sendable<Core.Model.ILocationObj> obj = Core.Sendable<Core.Model.ILocationObj>.Create ();
							obj.Obj.CustomName = addressName.Text;
							obj.Obj.PlaceName = addressText.Text;
							obj.Obj.Latitude = pos.Latitude;
							obj.Obj.Longitude = pos.Longitude;

							// Sending ends the check-in: the drawer closes, the orientation saved
							// in OnClick is restored, and the saved value is reset to 0.
							feedFragment.DismissAppDrawer();
							_Activity.RequestedOrientation = _PreviousOrientation;
							_PreviousOrientation = 0;

							PlatformUtils.HideKeyboard(binding.Context);
							ExceptionSupport.DieOnException(
								AppSupport.Shared.GetBlob(binding.Feed.Identifier, mapBlobHash, true).ContinueWith (loadTask => {
									obj.AttachBlob(loadTask.Result, t => t.ThumbnailHash,
										"image/png", "location", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);

									try {
										obj.SendToFeedAsync (binding.Feed.Id).Wait ();
									}
									catch (Exception e) {
										Logger.WriteLine("Checkin failed to send: {0}", e);
									}
								},
								TaskContinuationOptions.OnlyOnRanToCompletion
							));

						}
					};
					// The view is presented before the map and address load, so the user sees it
					// at once and the fields fill in as results arrive.
					feedFragment.PresentViewInDrawer (view, 1);

					var stream = await AppSupport.Shared.GetBlob(binding.Feed.Identifier, mapBlobHash, true);
					var staticMapImage = Android.Graphics.BitmapFactory.DecodeStream (stream);

                    new DispatchAdapter().Invoke(() => image.SetImageBitmap(staticMapImage));

					var address_line = await GeocodingUtils.GetAddress (_Activity, pos.Latitude, pos.Longitude);
					new DispatchAdapter().Invoke(() => {
						// A null address leaves the field empty. Either way, loading is marked
						// finished, which enables Send.
						addressText.Text = address_line ?? String.Empty;
						finishedLoading = true;
					});

				} else {
					feedFragment.DismissAppDrawer ();
					_Activity.RequestedOrientation = _PreviousOrientation;
					_PreviousOrientation = 0;
				}
			}
			public override string Key
			{
				get
				{
					// The runtime type's full name, for example
					// "App.Droid.DroidAppFactory+DroidCheckInDrawerApp".
					return (this.GetType()).ToString();
				}
			}
			public override bool PinnedByDefault {
				get {
					return true;
				}
			}
		}

        #endregion
	}
}
