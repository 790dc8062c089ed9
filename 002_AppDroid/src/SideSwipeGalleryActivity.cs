/*
 * Hosts a gallery fragment for picture view intents and offers static picture helpers. One copies
 * a picture into the device's pictures folder and asks the media scanner to index it. Another
 * shares a picture through a two-choice dialog, and a third picks a file extension from stored
 * blob MIME types. OnCreate passes the intent extras to the fragment as its arguments, and
 * SharePicture calls ExtensionForPictureObj to name the temporary copy it shares.
 */
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Graphics;
using Android.Net;
using System;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Core.Html;
using Core.Model;
using Java.IO;
using Exception = System.Exception;

namespace App.Droid
{
	/// <summary>
	/// we use a fragment to place us into the back stack so we can toggle back and 
	/// forth without creating unlimited activities
	/// </summary>
	[Activity(Label = "@string/Gallery", Theme = "@style/Theme.AppCompat.Light.Translucent.NoTitleBar")]
	[IntentFilter(new [] {"android.intent.action.VIEW"}, Categories = new [] { "android.intent.category.DEFAULT" }, DataScheme = "content", DataMimeType = "vnd.zaldaria/picture")]
	public class SideSwipeGalleryActivity : BaseActivity {

		// Fragment tags used to find a fragment that is already attached instead of adding
		// another.
		public const String FragmentTagGallery = "gallery";
		public const String FragmentTagComments = "comments";

		public const String ExtraComments = "zaldaria.intent.extra.COMMENTS";

		public SideSwipeGalleryActivity() : base()
		{
		}

		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			// A view intent with no extras names no chat or picture to show.
			if (Intent.Extras == null) {
				Finish();
				return;
			}
			
			Title = Vernacular.Catalog.GetString("Gallery");
			SetContentView(Resource.Layout.side_swipe_gallery_activity);
								
			// Looks up the tag first, so a recreated activity whose fragment state was restored
			// reuses that gallery rather than stacking a second one. The transaction is committed
			// even when nothing was added.
			var transaction = FragmentManager.BeginTransaction();			
			var gallery = FragmentManager.FindFragmentByTag(FragmentTagGallery) as SideSwipeGalleryFragment;
			if(gallery == null) {
				gallery = new SideSwipeGalleryFragment();
				// A copy of the intent extras becomes the fragment's arguments.
				Bundle arguments = new Bundle (Intent.Extras);
				gallery.Arguments = arguments;
				transaction.Add(Resource.Id.gallery_pager, gallery, FragmentTagGallery);					
			}
			transaction.Commit(); 
		}

		// Writes to external storage under Pictures/<gallery_name>, creating the folder if needed,
		// in a file named from the current milliseconds. For example, 12345 with the default
		// extension gives img_12345.jpg. Errors from opening or copying the streams reach the
		// caller.
		public static void SavePictureToDevice(IContextProvider context, Android.Net.Uri imageUri, string extension = "jpg")
		{
			string galleryName = context.GetContext().GetString(Resource.String.gallery_name);
			string storageDirectory = System.IO.Path.Combine(global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, global::Android.OS.Environment.DirectoryPictures, galleryName);

			// ah the vagaries of .NET file APIs
			var dirInfo = new DirectoryInfo(storageDirectory);
			var absDirPath = dirInfo.FullName;
			if (!Directory.Exists(absDirPath))
			{
				Directory.CreateDirectory(absDirPath);
			}

			string name = string.Format("img_{0}.{1}", CommonUtils.CurrentTimeMillis(), extension);
			string destPath = System.IO.Path.Combine(storageDirectory, name);

			using (Stream fromStream = context.GetContext().ContentResolver.OpenInputStream(imageUri))
			using (FileStream toStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
			{
				fromStream.CopyTo(toStream);
			}

			// Tell the media scanner about the new file so that it is
			// immediately available to the user.
			Intent scannerIntent = new Intent(Intent.ActionMediaScannerScanFile);
			// The broadcast carries a file URI for the path just written, and the media scanner
			// uses it to index that file.
			Android.Net.Uri destUri = Android.Net.Uri.FromFile(new Java.IO.File(destPath));
			scannerIntent.SetData(destUri);
			context.GetContext().SendBroadcast(scannerIntent);
		}

		// Shares the full-size file if it exists locally, and otherwise the thumbnail. The picture
		// is first copied into the external temp directory, overwriting any earlier copy; for
		// example, id 42 with a PNG source becomes share-42.png. If the copy fails, an alert asks
		// the user to wait for the download, and the method returns.
		public static async void SharePicture(IContextProvider context, long id, System.Uri fullsizeUrl, System.Uri thumbnailUrl) {
			var shareUrl = thumbnailUrl;

			if(fullsizeUrl != null && System.IO.File.Exists(fullsizeUrl.AbsolutePath))
				shareUrl = fullsizeUrl;

			var extension = ExtensionForPictureObj(id);
			string sharePath = string.Format("{0}/share-{1}.{2}", PlatformUtils.AppDataDirectoryExternalTmp, id, extension);

			try
			{
				System.IO.File.Copy(shareUrl.AbsolutePath, sharePath, overwrite: true);
			}
			catch(Exception e) {
				Logger.WriteLine("Couldn't copy picture for sharing: {0}", e);
				ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(context,
					Vernacular.Catalog.GetString("Uh Oh"),
					Vernacular.Catalog.GetString("Please wait until the picture has downloaded")));
				return;
			}
			
			Android.Net.Uri pictureUri = Android.Net.Uri.Parse(string.Format("file://{0}", sharePath));


			var choices = new [] {
				Vernacular.Catalog.GetString("Share to chat", "https://translations.example/translation/2014_June_V1/SideSwipeGalleryActivity_182.jpg"),
				Vernacular.Catalog.GetString("Open with...")
			};
			var icons =  new [] {
				"Shared/Dialog/share.png",
				"Shared/Dialog/openwith.png"
			};

			string title = Vernacular.Catalog.GetString("Available Photo Actions");
			try
			{
				int pickIndex = await PlatformTasks.OptionsSelection(context, title, choices, "Shared/Dialog/question.png", icons);
				// Index 0 sends to this app's own package with the object id, and index 1 opens
				// the system chooser. Any other index does nothing, a cancelled selection is
				// ignored, and other errors are only logged.
				if (pickIndex == 0)
				{
					var shareRightHere = new Intent(Intent.ActionSend);
					shareRightHere.SetType("image/jpeg");
					shareRightHere.PutExtra(Intent.ExtraStream, pictureUri);
					shareRightHere.PutExtra("zaldaria.intent.extra.OBJECT_ID", id);

					shareRightHere.SetPackage(context.GetContext().PackageName);
					context.GetContext().StartActivity(shareRightHere);
				}
				if (pickIndex == 1) {
					var share = new Intent(Intent.ActionSend);
					share.SetType("image/jpeg");
					share.PutExtra(Intent.ExtraStream, pictureUri);
					share.PutExtra(Intent.ExtraSubject, Vernacular.Catalog.GetString("Picture from Omlet"));
					share.PutExtra(Intent.ExtraText, Vernacular.Catalog.GetString("Picture sent from Omlet chat."));
					share.PutExtra("zaldaria.intent.extra.OBJECT_ID", id);
					var choose = Intent.CreateChooser(share, Vernacular.Catalog.GetString("Share Picture"));
					context.GetContext().StartActivity(choose);
				}
			}
			catch (TaskCanceledException) {}
			catch(Exception e)
			{
				Logger.WriteLine("Failed to act on photo {0}", e);
			}
		}

		// Reads the full-size blob's sources first and the thumbnail's only when no full-size
		// source has a MIME type. The type then maps to an extension: "image/png" gives png,
		// "image/webp" gives jpg, and a missing object or type gives jpg.
		public static string ExtensionForPictureObj(long id) {
			var pictureObj = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<DbObj>(id));

			string contentType = null;
			if(pictureObj != null) {
				var source = Core.App.Shared.Storage.Locked(sc => sc.Blob.GetBlobSources(pictureObj.FullSizeHash).FirstOrDefault(x => x.MimeType != null));
				if(source != null) {
					if(source.MimeType != null)
						contentType = source.MimeType;
				} else {
					source = Core.App.Shared.Storage.Locked(sc => sc.Blob.GetBlobSources(pictureObj.ThumbnailHash).FirstOrDefault(x => x.MimeType != null));
					if(source != null && source.MimeType != null)
						contentType = source.MimeType;					
				}
			}

			if(contentType == null)
				contentType = "jpg";
			else if(contentType.Contains("png"))
				contentType = "png";
			else if(contentType.Contains("gif"))
				contentType = "gif";
			else
				contentType = "jpg";

			return contentType;
		}

	}
}
