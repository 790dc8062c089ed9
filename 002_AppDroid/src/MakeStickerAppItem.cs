/*
 * Adds a pinned drawer entry that, when tapped, closes the drawer and opens the shared picture
 * chooser with the custom-sticker request code. The chosen image comes back through the host
 * activity's result handling.
 */
using System.Dynamic;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Geolocation;

using Core;
using Core.Model;
using Core.Html;

using Gartevia;

namespace App.Droid
{
	public class MakeStickerAppItem : OmletDroidAppItem
	{
		public MakeStickerAppItem (AppItem item) 
			: base(item)
		{
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId{ 
					ItemType = LDItemId.ITEM_TYPE_APP,
					Creator = "omlet",
					GivenId = "omlet.makesticker",
			});
			AppItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });

			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;

			Name = Vernacular.Catalog.GetString("Make Sticker");
			AndroidPackageName = "omlet.makesticker";
			IconBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/custom_sticker.png");
		}
			
		override public void OnClick(IElvoraAppItemLaunch binding)
		{
			// The drawer is dismissed before the chooser opens, so it is not left open behind it.
			binding.DismissAppDrawer ();
				
			// The request code marks the result for sticker creation. GetPicture interprets the
			// title key and the two boolean flags.
			PhotoSelectionUtil.GetPicture (binding.Context, (int)PhotoSelectionUtil.PictureSelectionSource.PictureTypeCustomSticker, true, "PhotoPickerTitle", true);
		}

		public override bool IsBundled 
		{ 
			get { return true; } 
		}
	}
}
