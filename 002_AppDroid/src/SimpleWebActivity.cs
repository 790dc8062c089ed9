/*
 * Full-screen web page viewer opened with a URL and a title passed as intent extras. OnCreate
 * configures a WebView and loads the URL. The options menu offers going back, opening the current
 * page in an external browser, and copying its URL to the clipboard. Back finishes the activity
 * with a slide-out animation.
 */
using System;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Webkit;

using Vernacular;

namespace App.Droid
{
    [Activity(Label = "SimpleWebActivity", HardwareAccelerated = true)]
    public class SimpleWebActivity : BaseSherlockActivity
    {
        /// <summary>
        /// Extra keys the launching intent uses to pass the URL and the title; a missing value
        /// falls back to an empty string.
        /// </summary>
        public const string SIMPLE_WEB_ACTIVITY_URL = "simple_web_activity_url_id";
        public const string SIMPLE_WEB_ACTIVITY_TITLE = "simple_web_activity_title_id";

        private WebView _WebView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _WebView = new WebView(this);
            // Overview mode with a wide viewport zooms out to fit the whole page width, and zoom
            // controls let the user enlarge it.
            _WebView.Settings.LoadWithOverviewMode = true;
            _WebView.Settings.UseWideViewPort = true;
            _WebView.Settings.SetSupportZoom(true);
            _WebView.Settings.BuiltInZoomControls = true;
            _WebView.Settings.JavaScriptEnabled = true;
            _WebView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            // Caching is turned off, so each load fetches the page fresh.
            _WebView.Settings.CacheMode = CacheModes.NoCache;
            RelativeLayout.LayoutParams p = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
            p.AlignWithParent = true;
            _WebView.LayoutParameters = p;
            // Installing a WebViewClient keeps link navigation inside this WebView instead of
            // handing it to another app.
            _WebView.SetWebViewClient(new SimpleWebViewClient());

            Title = Intent.Extras.GetString(SIMPLE_WEB_ACTIVITY_TITLE) ?? string.Empty;

            _WebView.LoadUrl(Intent.Extras.GetString(SIMPLE_WEB_ACTIVITY_URL) ?? string.Empty);
            SetContentView(_WebView);
        }

        public override void OnBackPressed()
        {
            Finish();
            // The holdfast and SlideRightOut animations replace the default finish transition.
            OverridePendingTransition(Resource.Animation.holdfast, Resource.Animation.SlideRightOut);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.only_back_standard, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                case Resource.Id.simple_web_menu_opener:
                    LaunchBrowser(_WebView.Url);
                    break;
                case Resource.Id.simple_web_menu_copier:
                    CopyTextToClipboard(_WebView.Url);
                    break;
            }
            // Handled items still fall through to the base handler, whose result is returned.
            return base.OnOptionsItemSelected(item);
        }

        private void LaunchBrowser(string urlString)
        {
            if (!urlString.Contains(":"))
            {
                urlString = "http://" + urlString;
            }
            Android.Net.Uri uri = Android.Net.Uri.Parse(urlString);
            Android.Net.Uri.Builder builder = uri.BuildUpon();
            builder.Scheme(uri.Scheme.ToLower());
            var intent = new Intent(Intent.ActionView, builder.Build());
            StartActivity(intent);
        }

        private void CopyTextToClipboard(string copyText)
        {
            // Before Honeycomb only the text-based clipboard service exists. Later versions take a
            // plain-text ClipData, here with an empty label.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
            {
                var clipboardManager = (Android.Text.ClipboardManager)GetSystemService(ClipboardService);
                clipboardManager.Text = copyText;
            }
            else
            {
                var clipboardManager = (Android.Content.ClipboardManager)GetSystemService(ClipboardService);
                Android.Content.ClipData clipData = Android.Content.ClipData.NewPlainText(string.Empty, copyText);
                clipboardManager.PrimaryClip = clipData;
            }

            Toast.MakeText(this, Catalog.GetString("Link copied to clipboard"), ToastLength.Short).Show();
        }

        private class SimpleWebViewClient : WebViewClient
        {
            public SimpleWebViewClient()
            {
            }

            /// <summary>
            /// Defers to the base class. Because a client is set, links open inside this WebView.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                return base.ShouldOverrideUrlLoading(view, url);
            }
        }
    }
}
