/*
 * Defines four built-in app-drawer entries. Each one stamps a fixed item key, empty app-info JSON,
 * drawer and pinned flags, a localized name, a package name and a bundled icon onto the wrapped
 * AppItem, and reports IsBundled as true. Clicking an entry first dismisses the drawer and then
 * acts through the binding's context. The camera entry starts a capture intent for a result, and
 * the photo-edit entry asks for a source and hands a resized local copy to the editor. The GIF and
 * image search entries start their search activities with the feed id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Core;
using Core.App;
using Core.Html;
using Core.Model;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Java.IO;


using Object = System.Object;
using AndroResource = global::Android.Resource;

using String = System.String;

namespace App.Droid
{
        public class CameraAppItem : OmletDroidAppItem
	{
		/// <summary>
		/// The key is built from the item type, the creator and the given id, so every instance of
		/// this entry gets the same ItemId. The JSON holds only an empty user-mutable container.
		/// </summary>
		public CameraAppItem(AppItem item) : base(item)
		{
			AppItem.ItemId = Core.LDUtils.CreateKey (new Gartevia.LDItemId { ItemType = Gartevia.LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.camera" });
			AppItem.Json = Core.JsonUtils.SerializeObject (new Gartevia.LDAppInfo {
				UserMutableContainer = new Gartevia.LDItemInfoUserMutableContainer {
					AppInfoUserMutable = new Gartevia.LDAppInfoUserMutable ()
				}
			}) ;
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;

			Name = Vernacular.Catalog.GetString("Camera", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_310.jpg");
			AndroidPackageName = "omlet.camera";

			IconBlobLinkString = Core.PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/camera.png");
		}
		public override void OnClick (Core.IElvoraAppItemLaunch binding)
		{
			binding.DismissAppDrawer ();
			// The feed activity is shared before the camera-access check, so it is reported even
			// when access is missing and nothing is launched.
			AppPipelineProvider.Instance.EventCoordinator.FeedActivity.ShareFeedActivity ("taking a picture", binding.Feed.Identifier);
			if (!PlatformUtils.HasCameraAccess (binding.Context)) {
				return;
			}
			// Started for a result with CAMERA_CAPTURE_REQUEST_CODE, so the capture returns to
			// binding.Context's result handler under that code.
			binding.Context.StartActivityForResult(AppDrawerFragment.CameraIntent, All.CAMERA_CAPTURE_REQUEST_CODE);
		}
		public override bool IsBundled {
			get { 
				return true;
			}
		}
	}

	public class EditPhotoAppItem : OmletDroidAppItem
	{
		public EditPhotoAppItem(AppItem item) : base(item)
		{
			AppItem.ItemId = Core.LDUtils.CreateKey (new Gartevia.LDItemId { ItemType = Gartevia.LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.editphoto" });
			AppItem.Json = Core.JsonUtils.SerializeObject (new Gartevia.LDAppInfo {
				UserMutableContainer = new Gartevia.LDItemInfoUserMutableContainer {
					AppInfoUserMutable = new Gartevia.LDAppInfoUserMutable ()
				}
			}) ;
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;

			Name = Vernacular.Catalog.GetString("Edit Photo", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_825.jpg");
			AndroidPackageName = "omlet.editphoto";
			IconBlobLinkString = Core.PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/editphoto.png");
		}
			
		public override void OnClick (Core.IElvoraAppItemLaunch binding)
		{
			binding.DismissAppDrawer();
			var prompt = Vernacular.Catalog.GetString ("Select the picture you want to edit", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_841.jpg");
			var camera = Vernacular.Catalog.GetString ("Camera");
			var photo = Vernacular.Catalog.GetString ("Photo Library", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_727.jpg");
			var imagewebsearch = Vernacular.Catalog.GetString ("Search for image");
			var options = new List<string>();
			options.Add (camera);
			options.Add (photo);
			options.Add (imagewebsearch);
			// The continuation runs only when the choice dialog completes normally. t.Result is an
			// index into options; for example, 1 picks the photo-library label. Choices are
			// matched by comparing the localized strings in the order camera, library, search.
			PlatformTasks.OptionsSelection(binding.Context, prompt, options.ToArray()).ContinueWith(t=>{
				GA.TrackEvent(GA.Category.ACTIVATION, GA.Action.LAUNCHED_APP, null, null);
				string selection=options[t.Result];
				if (selection==camera) {
					CapturePicture(binding);
				}
				else if (selection==photo) {
					ChoosePicture(binding);
				}
				else if (selection==imagewebsearch) {
					// ContinueWith continuations run on a pool thread by default, so starting the
					// search activity is sent to the dispatcher. The other two branches are called
					// as they are.
					new DispatchAdapter().Invoke(() => ImageWebSearch(binding));
				}
			}, TaskContinuationOptions.OnlyOnRanToCompletion).IgnoreExceptions();
		}
		
		private void ImageWebSearch(IElvoraAppItemLaunch binding) {
			Intent intent = new Intent(binding.Context.GetContext(), typeof(ImageSearchActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", binding.Feed.Id);
			binding.Context.StartActivityForResult(intent, 18);
			GA.TrackEvent(GA.Category.APP_INTERACTION, GA.Action.INIT, null, null);
		}
		

		private void CapturePicture (IElvoraAppItemLaunch binding)
		{
			var picker = new Xamarin.Media.MediaPicker (binding.Context.GetContext ());
			// Two guards come first: a missing camera shows an alert, and missing access returns
			// with nothing shown here.
			if (!picker.IsCameraAvailable) {
				PlatformTasks.AlertDialog (binding.Context, Vernacular.Catalog.GetString ("Camera not available"), Vernacular.Catalog.GetString ("There's no camera on this device!"));
				return;
			}
			if (!PlatformUtils.HasCameraAccess (binding.Context)) {
				return;
			}

			// A cancelled capture ends quietly. Otherwise the taken file is resized, copied into a
			// temporary file and opened in the local picture editor for the same feed.
			ExceptionSupport.DieOnException (picker.TakePhotoAsync(
				new Xamarin.Media.StoreCameraMediaOptions {Name = "capture.jpg"}).ContinueWith (t => {
				if (t.IsCanceled)
					return;
				var progress = PlatformTasks.ProgressDialog(binding.Context, String.Empty, Vernacular.Catalog.GetString("Just a moment..."));
				try {
					var mediaFile = t.Result;
					// GetTempFileName creates an empty file, which is why the stream below can
					// open it with FileMode.Open instead of creating it.
					string picturePath = System.IO.Path.GetTempFileName();
					var ir = PlatformUtils.ResizeImage (new Uri (string.Format ("file://{0}", mediaFile.Path)), 1920, false, false);
					using (var fs = new FileStream (picturePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read)) {
						ir.Image.CopyTo(fs);
					}
					// Cleanup is called only after the image stream has been copied into the file.
					ir.Cleanup();
					// The dialog is closed before the editor opens. The finally block closes it
					// again on every path, including a failed resize.
					progress.TrySetCanceled();
					global::App.Editor.EditorHubActivity.StartLocalPicEditorActivity (binding.Context, picturePath, binding.Feed.Id, 9);
				} catch (Exception) {}
				finally {
					progress.TrySetCanceled();
				}
			}));
		}
		
		private void ChoosePicture (IElvoraAppItemLaunch binding)
		{
			var picker = new Xamarin.Media.MediaPicker (binding.Context.GetContext ());
			if (!picker.PhotosSupported) {
				PlatformTasks.AlertDialog (binding.Context, Vernacular.Catalog.GetString ("Photos not available"), Vernacular.Catalog.GetString ("Couldn't find a source to pick photos!"));
				return;
			}
			var t = picker.PickPhotoAsync ();
			t.ContinueWith(async _ => {
				if (_.IsCanceled)
					return;

				var progress = Core.PlatformTasks.ProgressDialog (binding.Context, String.Empty, Vernacular.Catalog.GetString("Just a moment..."));
				try {
					var mediaFile = _.Result;
					// SaveAsFile writes the resized image and returns the path handed to the
					// editor, with the same feed id and request code 9 as the capture path.
					var picturePath = PlatformUtils.ResizeImage (new Uri (string.Format ("file://{0}", mediaFile.Path)), 1920, false, false).SaveAsFile ();
					progress.TrySetCanceled ();
					global::App.Editor.EditorHubActivity.StartLocalPicEditorActivity (binding.Context, picturePath, binding.Feed.Id, 9);
				} catch (GarteviaBlobProcessor.FileTooLargeException) {
					PlatformTasks.AlertDialog (binding.Context, Vernacular.Catalog.GetString ("Uh Oh"), Vernacular.Catalog.GetString ("File too large.  Maximum size is 4MB.")).IgnoreExceptions ();
				} catch (Exception e) {
					Logger.WriteLine("Picture import error: {0}", e);
					PlatformTasks.AlertDialog (binding.Context, Vernacular.Catalog.GetString ("Uh Oh"), Vernacular.Catalog.GetString ("Picture import error.")).IgnoreExceptions ();
				} finally {
					progress.TrySetCanceled ();
				}
			}).IgnoreExceptions ();
		}
		public override bool IsBundled {
			get { 
				return true;
			}
		}		
	}

	public class GifSearchAppItem : OmletDroidAppItem
	{
		public GifSearchAppItem(AppItem item) : base(item)
		{
			AppItem.ItemId = Core.LDUtils.CreateKey (new Gartevia.LDItemId { ItemType = Gartevia.LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.gifsearch" });
			AppItem.Json = Core.JsonUtils.SerializeObject (new Gartevia.LDAppInfo {
				UserMutableContainer = new Gartevia.LDItemInfoUserMutableContainer {
					AppInfoUserMutable = new Gartevia.LDAppInfoUserMutable ()
				}
			}) ;
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;

			Name = Vernacular.Catalog.GetString("GIF Search", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1064.jpg");
			AndroidPackageName = "omlet.gifsearch";

			IconBlobLinkString = Core.PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/gifsearch.png");
		}
			
		public override void OnClick (Core.IElvoraAppItemLaunch binding)
		{
			binding.DismissAppDrawer();
			Intent intent = new Intent (binding.Context.GetContext (), typeof(GifSearchActivity));
			intent.PutExtra ("zaldaria.intent.extra.FEED_ID", binding.Feed.Id);
			// Started with StartActivity rather than for a result, so nothing comes back to
			// binding.Context from the GIF search.
			binding.Context.GetContext ().StartActivity (intent);
		}
		public override bool IsBundled {
			get { 
				return true;
			}
		}
	}

	public class ImageWebSearchAppItem : OmletDroidAppItem
	{
		public ImageWebSearchAppItem(AppItem item) : base(item)
		{
			AppItem.ItemId = Core.LDUtils.CreateKey (new Gartevia.LDItemId { ItemType = Gartevia.LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.imagewebsearch" });
			AppItem.Json = Core.JsonUtils.SerializeObject (new Gartevia.LDAppInfo {
				UserMutableContainer = new Gartevia.LDItemInfoUserMutableContainer {
					AppInfoUserMutable = new Gartevia.LDAppInfoUserMutable ()
				}
			}) ;
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;

			Name = Vernacular.Catalog.GetString("Image Search");
			AndroidPackageName = "omlet.imagewebsearch";

			IconBlobLinkString = Core.PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/imagewebsearch.png");
		}
			
		public override void OnClick (Core.IElvoraAppItemLaunch binding)
		{
			binding.DismissAppDrawer ();
			var activity = binding.Context;

			// Through extras, the search activity gets the feed id, transparent set to false, and
			// the localized title, prompt and button text for confirming the image. Its result
			// returns with WEB_CAPTURE_REQUEST_CODE.
			Intent i = new Intent(binding.Context.GetContext(), typeof(ComboMediaSearchActivity));
			i.PutExtra("zaldaria.intent.extra.FEED_ID", binding.Feed.Id);
			i.PutExtra("transparent", false);
			i.PutExtra("title", Vernacular.Catalog.GetString ("Send Image"));
			i.PutExtra("text", Vernacular.Catalog.GetString ("Send this image to chat?"));
			i.PutExtra("button", Vernacular.Catalog.GetString ("Send"));
			activity.StartActivityForResult (i, All.WEB_CAPTURE_REQUEST_CODE);
			GA.TrackEvent (GA.Category.APP_INTERACTION, GA.Action.INIT, null, null);
		}
		public override bool IsBundled {
			get { 
				return true;
			}
		}	
	}
}
