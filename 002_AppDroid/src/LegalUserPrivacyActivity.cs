/*
 * Translucent activity that shows the bundled user privacy page in a WebView and closes when the
 * blank area is tapped. The Chinese page is chosen when the UI locale's language translates to
 * simplified or traditional Chinese, and the English page otherwise.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Webkit;

namespace App.Droid
{
	[Activity(Label = "LegalUserPrivacyActivity", Theme = "@android:style/Theme.Translucent.NoTitleBar")]
	public class LegalUserPrivacyActivity : Activity
	{
		public LegalUserPrivacyActivity ()
		{
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.legal_user_policy_activity);

			var titleScreen = FindViewById<View> (Resource.Id.legal_blank_box);
			// Tapping the blank box finishes the activity through DispatchAdapter.Invoke.
			titleScreen.Click += (object sender, EventArgs e) => 
			{
				var applicator = new Core.DispatchAdapter();
				applicator.Invoke(() =>
				{
					Finish ();
				});
			};

			String language;
			// Both Chinese locales select zh-CN.html, and every other language falls back to
			// en.html.
			if (Java.Util.Locale.SimplifiedChinese.Equals(Core.PlatformUtils.TranslateLocale(Core.PlatformUtils.OmletUILocale.Language)) ||
				Java.Util.Locale.TraditionalChinese.Equals(Core.PlatformUtils.TranslateLocale(Core.PlatformUtils.OmletUILocale.Language)))
			{
				language = "zh-CN.html";
			} else {
				language = "en.html";
			}

			// The file name is appended to a fixed asset folder, and GetAssetUrl turns the path
			// into a URL for the WebView.
			string fileLocation = Core.PlatformUtils.GetAssetUrl ("Shared/Legal/UserPrivacy/"+language);
			var webview = FindViewById<WebView> (Resource.Id.legal_user_policy_webview);
			webview.LoadUrl (fileLocation);
		}
	}
}
