/*
 * Adds a drawer entry that records a short front-camera video. A tap checks camera permission and
 * hardware, then starts the media picker's video capture screen. The host activity's result
 * handler receives the recorded clip.
 */
using System;
using System.IO;


using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core;
using Core.Model;
using Core.Html;
using Android.Media;
using Xamarin.Media;

using Gartevia;

namespace App.Droid
{
	public class JiffyGIFAppItem : OmletDroidAppItem
	{
		public JiffyGIFAppItem (AppItem item) 
			: base(item)
		{
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId{ 
					ItemType = LDItemId.ITEM_TYPE_APP,
					Creator = "omlet",
					GivenId = "omlet.jiffygif",
			});
			AppItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });
			
			// Pinned is not set here, unlike the check-in and sticker items.
			AppItem.AndroidDrawer = true;

			Name = Vernacular.Catalog.GetString("JiffyGIF", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1024.jpg");
			AndroidPackageName = "omlet.jiffygif";
			IconBlobLinkString = PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/jiffygif.png");
		}
			
		override public void OnClick(IElvoraAppItemLaunch binding)
		{
			// Returns silently when camera access is not granted.
			if(!PlatformUtils.HasCameraAccess (binding.Context))
				return;

			var camera = new MediaPicker(binding.Context.GetContext());
			// A camera and video support are both required. Without either, an alert is shown
			// instead of the capture screen.
			if(!camera.IsCameraAvailable || !camera.VideosSupported)
			{
				PlatformTasks.AlertDialog(
					binding.Context, 
					Vernacular.Catalog.GetString("Camera not available"), 
					Vernacular.Catalog.GetString("There's no camera on this device!"));
				return;
			}
			
			// Capture uses the front camera and asks for about five seconds at medium quality. The
			// file is stored under the jiffygif directory and name.
			var jiffyIntent = camera.GetTakeVideoUI(new StoreVideoOptions{
				Directory = "jiffygif",
				Name = "jiffygif",
				DefaultCamera = CameraDevice.Front,
				DesiredLength = TimeSpan.FromSeconds(5),
				Quality = VideoQuality.Medium
			});

			// The RequestJiffyGIF code tells the result handler that the returned video comes from
			// this item.
			binding.Context.StartActivityForResult(jiffyIntent, (int)PhotoSelectionUtil.PictureSelectionSource.RequestJiffyGIF);
		}

		public override bool IsBundled { get { return true; } }
	}
}
