/*
 * Builds the photo-picker and "More Apps" entries for the app drawer, and sends the pictures a
 * user picks to a feed. Each entry class fills the same AppItem fields in its constructor (key,
 * JSON, drawer flag, name, package, icon), and OnClick launches an activity for a result. Three
 * picker classes build the same "omlet.photopicker" key but launch different pickers: an explicit
 * gallery activity, a system chooser over GET_CONTENT, or a picture-selection helper. The static
 * send methods upload a picked MediaFile to a feed and catch every exception themselves, showing
 * an alert instead.
 */
using System;
using System.IO;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core;
using Core.Model;
using Core.Html;

using Gartevia;
using Vernacular;

using Xamarin.Media;

namespace App.Droid {
	/// <summary>
	/// Drawer entry that opens the BRIVERIA gallery multi-select picker. It shares the item id, name
	/// and package of the other photo pickers, so only one of them should be offered at a time;
	/// SupportsMultiPicker tells whether this one can run.
	/// </summary>
	public class OldBriveriaPhotoPickerAppItem : OmletDroidAppItem {
        protected const string ActionPickMultiplePhotos = "BRIVERIA_MULTI_SELECT_PICKER";

		public OldBriveriaPhotoPickerAppItem (AppItem item) : base (item) {
			// The key comes from item type, creator and given id, so any item built from the same
			// three values gets the same key.
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId { ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.photopicker" });
			AppItem.Json = JsonUtils.SerializeObject (new LDAppInfo { UserMutableContainer = new LDItemInfoUserMutableContainer { AppInfoUserMutable = new LDAppInfoUserMutable () } });
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;
			// The second argument is only a note for translators; the shown English text is the
			// lookup key.
			Name = Catalog.GetString ("Add Picture", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_388.jpg");
			AndroidPackageName = "omlet.photopicker";
			IconBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/album.png");
		}

		public override void OnClick (IElvoraAppItemLaunch binding){
            // The drawer is dismissed before the activity starts, so the picker opens over the
            // plain screen.
            binding.DismissAppDrawer();
            binding.Context.StartActivityForResult(MultiPhotoPickerIntent, All.PHOTO_MULTIPICKER_REQUEST_CODE);
        }

        /// <summary>
        /// Each access builds a new Intent, so the launch in OnClick and the check in
        /// SupportsMultiPicker never share one instance.
        /// </summary>
        static Intent MultiPhotoPickerIntent {
            get {
                var intent = new Android.Content.Intent(ActionPickMultiplePhotos);
                // CategoryDefault is needed for the MatchDefaultOnly query in SupportsMultiPicker
                // to match this intent.
                intent.AddCategory(Android.Content.Intent.CategoryDefault);
                intent.SetType ("image/*");
                intent.PutExtra(Android.Content.Intent.ExtraLocalOnly, true);
                // Naming the class makes this an explicit intent, so only that one installed
                // activity can handle it, whatever other apps accept the action.
                intent.SetClassName("com.briveria.ephoto", "com.briveria.ephoto.app.EPhotoActivity");
                return intent;
            }
        }

        /// <summary>
        /// Returns true only when the package manager resolves at least one activity for the
        /// explicit intent; a null list or an empty list both give false.
        /// </summary>
        public static bool SupportsMultiPicker() {
            var activities = Android.App.Application.Context.PackageManager.QueryIntentActivities(MultiPhotoPickerIntent, PackageInfoFlags.MatchDefaultOnly);
            return activities != null && activities.Count > 0;
        }

		public override bool IsBundled { get { return true; } }

	}

	public class MultiPickerAppItem : OmletDroidAppItem {
		public MultiPickerAppItem (AppItem item) : base (item) {
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId { ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.photopicker" });
			AppItem.Json = JsonUtils.SerializeObject (new LDAppInfo { UserMutableContainer = new LDItemInfoUserMutableContainer { AppInfoUserMutable = new LDAppInfoUserMutable () } });
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;
			Name = Catalog.GetString ("Add Picture", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_388.jpg");
			AndroidPackageName = "omlet.photopicker";
			IconBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/album.png");
		}

		public override void OnClick (IElvoraAppItemLaunch binding){
            binding.DismissAppDrawer();
            // The picked items come back to the activity's result handler under this request code.
            binding.Context.StartActivityForResult(MultiPhotoPickerIntent, 4);
        }

        static Intent MultiPhotoPickerIntent {
            get {
                // Unlike the explicit gallery intent, GET_CONTENT lets any installed content
                // provider that handles images answer.
                var intent = new Android.Content.Intent (Android.Content.Intent.ActionGetContent);
				intent.AddCategory(Android.Content.Intent.CategoryDefault);
				intent.AddCategory(Android.Content.Intent.CategoryOpenable);
				intent.SetType ("image/*");
				// ExtraAllowMultiple asks the chosen app for several images; an app may ignore it
				// and return one.
				intent.PutExtra (Android.Content.Intent.ExtraAllowMultiple, true);
				// Wrapping in a chooser makes the user pick an app each time instead of going
				// straight to a default handler.
				return Android.Content.Intent.CreateChooser (intent, Vernacular.Catalog.GetString ("Choose App", null));
            }
        }

		public override bool IsBundled { get { return true; } }
	}

	public class PhotoPickerAppItem : OmletDroidAppItem {
		public PhotoPickerAppItem (AppItem item) : base (item) {
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId { ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.photopicker" });
			AppItem.Json = JsonUtils.SerializeObject (new LDAppInfo { UserMutableContainer = new LDItemInfoUserMutableContainer { AppInfoUserMutable = new LDAppInfoUserMutable () } });
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;
			Name = Catalog.GetString ("Add Picture", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_388.jpg");
			AndroidPackageName = "omlet.photopicker";
			IconBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/album.png");
		}

		public override void OnClick (IElvoraAppItemLaunch binding){
            binding.DismissAppDrawer();
            // Selection is handed to the helper, which receives the context and the request code
            // to report the result with.
            PhotoSelectionUtil.ChoosePicture(binding.Context, All.SEND_CAMERA_CAPTURE_REQUEST_CODE);
        }

        public override bool IsBundled { get { return true; } }

        /// <summary>
        /// Because this is async void, callers cannot await it or see its errors; every failure is
        /// handled inside and shown to the user as an alert.
        /// </summary>
        public static async void SendPicture(IContextProvider context, MediaFile file, long feedId)
        {
            try
            {
                // The extension is lowercased, so ".GIF" and ".gif" both take the animated path;
                // any other extension, or none, is sent as a still picture.
                if (System.IO.Path.GetExtension(file.Path).ToLower() == ".gif")
                {
                    var stream = file.GetStream();
                    var picture = Sendable<IAnimatedGifObj>.CreateAnimatedGif(stream, false);
                    await picture.SendToFeedAsync(feedId);
                }
                else
                {
                    var picture = Sendable<IPictureObj>.Create(file);
                    await picture.SendToFeedAsync(feedId);
                }
                GA.TrackEvent(GA.Category.Messaging, GA.Action.ActionPhotoSent);
                // The feed is looked up under the storage lock only after the send, so the
                // playground event is tracked in addition to the photo event.
                var feed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
                if (FeedUtils.IsPlaygroundFeed(feed.Identifier))
                {
                    Core.GA.TrackEvent(GA.Category.PlaygroundAccepted, GA.Action.ButtonPhoto);
                }
            }
            catch (GarteviaBlobProcessor.FileTooLargeException)
            {
                PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh", "friendly way to say 'Error has occurred'"), Catalog.GetString("File too large.  Maximum size is 4MB."))
                    .IgnoreExceptions();
            }
            catch (Exception e)
            {
                Logger.WriteLine("Picture import error: {0}", e);
                PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh"), Catalog.GetString("Picture import error.", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_451.jpg"))
                    .IgnoreExceptions();
            }
        }

        /// <summary>
        /// Unlike SendPicture, this never takes the animated-GIF path and tracks no analytics
        /// events; failures are reported the same way.
        /// </summary>
        public static async void SendWebPicture(IContextProvider context, MediaFile file, long feedId)
        {
            try
            {
                {
                    var picture = Sendable<IPictureObj>.Create(file);
                    await picture.SendToFeedAsync(feedId);
                }
            }
            catch (GarteviaBlobProcessor.FileTooLargeException)
            {
                PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh"), Catalog.GetString("File too large.  Maximum size is 4MB."))
                    .IgnoreExceptions();
            }
            catch (Exception e)
            {
                Logger.WriteLine("Picture import error: {0}", e);
                PlatformTasks.AlertDialog(context, Catalog.GetString("Uh Oh"), Catalog.GetString("Picture import error.", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_451.jpg"))
                    .IgnoreExceptions();
            }
        }
    }

	public class MoreAppsAppItem : OmletDroidAppItem {
		/// <summary>
		/// Unlike the photo pickers, this entry does not set Pinned.
		/// </summary>
		public MoreAppsAppItem (AppItem item) : base (item) {
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId { ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.moreapps" });
			AppItem.Json = JsonUtils.SerializeObject (new LDAppInfo { UserMutableContainer = new LDItemInfoUserMutableContainer { AppInfoUserMutable = new LDAppInfoUserMutable () } });
			AppItem.AndroidDrawer = true;
			Name = Catalog.GetString ("More Apps");
			AndroidPackageName = "omlet.moreapps";
			IconBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/moreapps.png");
		}

		public override void OnClick (IElvoraAppItemLaunch binding){
			// This OnClick does not dismiss the drawer before opening the app explorer.
			var intent = new Intent (binding.Context.GetContext(), typeof(AppExplorerActivity));
            binding.Context.StartActivityForResult(intent, All.OMLET_APP_RESULT_PICK);
        }

		public override bool IsBundled { get { return true; } }
	}
}
