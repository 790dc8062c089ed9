using System;

#if __ANDROID__
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Content.Res;
using Core.AppModel;
using Core.Html;
using System.Diagnostics;
using System.Dynamic;
using Core.Screens;
using Core;

namespace App.Droid
{
	[Activity(Icon = "@drawable/ab_up_icon", WindowSoftInputMode = Android.Views.SoftInput.AdjustPan,
		ConfigurationChanges=global::Android.Content.PM.ConfigChanges.Orientation|
		global::Android.Content.PM.ConfigChanges.KeyboardHidden|
		global::Android.Content.PM.ConfigChanges.ScreenSize
	)]
	public class ImageWebSearchActivity : BaseSherlockHtmlProviderActivity, Core.Screens.ImageWebSearchHtmlProvider.INativeBinding, Core.Html.IContextProvider
	{
		private ImageWebSearchHtmlProvider _Provider;
		public bool _Transparent;

		public ImageWebSearchActivity()
		{
		}


		#region Activity

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			_Transparent = this.Intent.GetBooleanExtra("transparent", false);
			ActionBar.Title = Vernacular.Catalog.GetString("Image Search");
		
			_Provider = new ImageWebSearchHtmlProvider(this, _Transparent);
			var webview = new BenchWebView(this) { Screen = _Provider };
			RegisterWebView(webview);
			SetContentView(webview);
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
		}

		public void Dismiss() {
			SetResult(Result.Canceled);
			Finish();
		}

		public override bool OnOptionsItemSelected(IMenuItem item) {
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					Finish();
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		#endregion

		public void ChooseImage(Uri uri)
		{
			var intent = new Intent();
			intent.PutExtra("MediaFile", Android.Net.Uri.Parse(uri.AbsoluteUri));
			intent.PutExtra("isPhoto", true);
			intent.PutExtra("action", Intent.ActionGetContent);
			intent.PutExtra("path", Android.Net.Uri.Parse(uri.AbsoluteUri));
			SetResult(Result.Ok, intent);
			Finish();
		}
	}
}
#endif
