using System;

#if __ANDROID__
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using System.Collections.Generic;
using Core.AppModel;
using Core.Html;
using System.Diagnostics;
using System.Dynamic;
using Android.OS;
using Core.Screens;
using Core;
using Xamarin.Geolocation;

namespace App.Droid
{
	[Activity(Label = "@string/MoreApps", Icon = "@drawable/ic_launcher")]
	public class MoreAppsActivity : BaseSherlockHtmlProviderActivity, Core.AppDrawerHtmlProvider.INativeBinding, Core.Html.IContextProvider
	{
		private MoreAppsHtmlProvider _Provider;
		private BenchWebView _MainView;
		private string _FeedIdentifier;

		public MoreAppsActivity()
		{

		}

		#region Activity

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			_Provider = new MoreAppsHtmlProvider(this);
			_MainView = new BenchWebView(this) { Screen = _Provider };
			RegisterWebView(_MainView);
			SetContentView(_MainView);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
			case Android.Resource.Id.Home:
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		public override void OnBackPressed()
		{
			Finish();
		}

		void StopThisMadness() {
			throw new Exception("Stop this madness! You can't invoke this INativeBinding call on this context.");
		}

		public void ReloadAppDrawer()
		{
			StopThisMadness();
		}

		public void DismissAppDrawer()
		{
			StopThisMadness();
		}

		public void PrepareCheckIn()
		{
			StopThisMadness();
		}
	
		public void CheckIn(bool success, byte[] mapBlobHash, Position pos)
		{
			StopThisMadness();
		}
	
		public void RecordAudio()
		{
			StopThisMadness();
		}
	
		public void RecordJiffyGIF()
		{
			StopThisMadness();
		}
	
		public void LaunchGifSearch()
		{
			StopThisMadness();
		}

		public void LaunchImageWebSearch(DrawerAppEnum e)
		{
			StopThisMadness();
		}

		public void LaunchImageWebSearchDrawerApp()
		{
			StopThisMadness();
		}

		public void PresentMoreApps()
		{
			StopThisMadness();
		}

		public void ScanBarcode()
		{
			StopThisMadness();
		}

		public void OpenWebApp(AppListManager.AppEntry app)
		{
			StopThisMadness();
		}

		public void MakeLocalPicSticker(string filepath)
		{
			StopThisMadness();
		}

		public void EditLocalPic(string filepath)
		{
			StopThisMadness();
		}

		public void SavePictureToDevice(string filepath)
		{
			StopThisMadness();
		}

		public DrawerApp GetPhotoPickerApp()
		{
			throw new NotImplementedException(" no ");
		}
		
		public DrawerApp GetPhotoCameraApp()
		{
			throw new NotImplementedException(" no ");
		}
		
		public DrawerApp GetMakeStickerApp()
		{
			throw new NotImplementedException(" no ");
		}
		
		public DrawerApp GetEditPhotoApp()
		{
			throw new NotImplementedException(" no ");
		}
		
		public DrawerApp DrawerAppInstallerFromBundle(AppListManager.AppEntry entry)
		{
			throw new NotImplementedException(" no ");
		}

		public void PromptAppInstall(AppListManager.AppEntry entry)
		{
			StopThisMadness();
		}

		public Feed Feed
		{
			get
			{
				StopThisMadness();
				return null;
			}
		}

		public string FeedIdentity
		{
			get
			{
				StopThisMadness();
				return null;
			}
		}

		public void ClickedApp(string appKey)
		{
			var intent = Intent;
			intent.PutExtra("AppKeyForClick", appKey);
			SetResult(Result.Ok, intent);
			Finish();
		}

		public void LongPressedApp(string appKey)
		{
			PlatformTasks.ConfirmationDialog(
				this,
				Vernacular.Catalog.GetString("Pin to app drawer?", "Add this app to the main app page alongside the Camera, Add Picture, Check-in apps ; https://screenshots.example/translation/2014_June_V1/MoreAppsActivity_156.jpg"),
				Vernacular.Catalog.GetString("Are you sure you want to pin this app?", "Add this app to the main app page alongside the Camera, Add Picture, Check-in apps ; https://screenshots.example/translation/2014_June_V1/MoreAppsActivity_157.jpg"),
				Vernacular.Catalog.GetString("Cancel", "https://screenshots.example/translation/2014_June_V1/MoreAppsActivity_158.jpg"),
				Vernacular.Catalog.GetString("Pin it!", "Add this app to the main app page alongside the Camera, Add Picture, Check-in apps ; https://screenshots.example/translation/2014_June_V1/MoreAppsActivity_159.jpg")
			).ContinueWith( t => {
				if (t.Result) { // pin
					AppFactory.SharedInstance.PinApp(this, appKey);
					var intent = Intent;
					intent.PutExtra("AppKeyForLongPress", appKey);
					SetResult(Result.Ok, intent);
					Finish();
				}
			});
		}
		#endregion

		#region HTML interactions

		public IEnumerable<DrawerApp> GetPlatformApps()
		{
			throw new InvalidProgramException("[  :(  ]");
		}

		#endregion
	}
}
#endif
