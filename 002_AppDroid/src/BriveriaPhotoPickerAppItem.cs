/*
 * Adds a pinned, bundled drawer entry that, when tapped, closes the drawer and opens one specific
 * gallery activity for picking several local images. The result comes back to the host activity
 * under the feed-upload request code. A static check asks the package manager whether that
 * activity can handle the intent.
 */
using Android.Content;

using Gartevia;

using Core.Model;

using Core;
using Core.Html;


namespace App.Droid
{
	/// <summary>
	/// Drawer item that opens one gallery app's multi-select photo picker. SupportsBriveriaMultiPicker
	/// reports whether that activity is installed.
	/// </summary>
	public class BriveriaPhotoPickerAppItem : OmletDroidAppItem
	{
		/// <summary>
		/// Custom action string that the target gallery activity matches; it is not one of
		/// Android's standard actions.
		/// </summary>
		protected const string ActionPickMultiplePhotos = "BRIVERIA_MULTI_SELECT_PICKER";

		public BriveriaPhotoPickerAppItem(AppItem item) : base (item)
		{
			// Built from a fixed key, so every instance of this item gets the same item id.
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId{ 
				ItemType = LDItemId.ITEM_TYPE_APP,
				Creator = "omlet",
				GivenId = "omlet.photopicker",
			});
			AppItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });
			
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;
			
			Name = Vernacular.Catalog.GetString("Add Picture", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_388.jpg");
			AndroidPackageName = "omlet.photopicker";
			IconBlobLinkString = PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/album.png");
		}

		public override void OnClick(IElvoraAppItemLaunch binding)
		{
			binding.DismissAppDrawer();
			// The request code lets the host activity's result handler treat the picked photos as
			// a feed upload.
			binding.Context.StartActivityForResult(MultiPhotoPickerIntent, (int)PhotoSelectionUtil.PictureSelectionSource.PictureTypeFeedUpload);
		}

		/// <summary>
		/// Builds a new intent on each read, so the launch and the install check never share one
		/// instance.
		/// </summary>
		private static Intent MultiPhotoPickerIntent{
			get {
				Intent intent = new Intent(ActionPickMultiplePhotos); //Original BRIVERIA supported action
				intent.AddCategory (Android.Content.Intent.CategoryDefault);
				intent.SetType ("image/*");
				intent.PutExtra (Android.Content.Intent.ExtraLocalOnly, true);
				
				// The explicit package and class restrict the intent to a single activity. Callers
				// can use SupportsBriveriaMultiPicker to check that it is installed before
				// launching.
				intent.SetClassName(
					"com.briveria.gallery",
					"com.briveria.gallery.app.EPhotoActivity");
				return intent;
			}
		}

		public static bool SupportsBriveriaMultiPicker()
		{
			// MatchDefaultOnly counts only activities that accept CategoryDefault, which the
			// intent adds. A null or empty result gives false.
			var activities = Android.App.Application.Context.PackageManager.QueryIntentActivities(MultiPhotoPickerIntent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
			return activities != null && activities.Count > 0;
		}

		public override bool IsBundled 
		{ 
			get { return true; } 
		}
	}
}
