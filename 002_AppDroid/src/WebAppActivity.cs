/*
 * Hosts a web app inside a BenchWebView for one chat feed. OnCreate needs a feed id and either a
 * stored object id, whose Callback becomes the URL, or a URL extra. It sets the title, reports a
 * screen view with the query and fragment stripped, normalises the scheme and attaches a
 * WebAppHtmlProvider. The local HTTP service interest count is raised in OnCreate and lowered in
 * OnDestroy, and the page-error handler is attached only between OnResume and OnPause. Back and
 * the home icon can show an exit confirmation governed by a stored WarnOnExit flag.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.Html;
using Core.Http;
using Core.Screens;
using Core.Model;
using System.Net.Http.Headers;
using ModernHttpClient;
using Android.Graphics.Drawables;
using Android.Animation;
using Android.Content.PM;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Net;

namespace App.Droid
{
    [Android.App.Activity (Label = "@string/App", ConfigurationChanges=ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard | ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class WebAppActivity : BaseSherlockHtmlProviderActivity, WebAppHtmlProvider.INativeBinding, IContextProvider
    {
		/// <summary>
		/// Intent extra keys read in OnCreate: the feed id is required, and either an object id or
		/// an app URL must be present.
		/// </summary>
		public const string PARAMETER_OBJ_ID = "Obj.Id";
		public const string PARAMETER_FEED_ID = "Feed.Id";
		public const string PARAMETER_APP_URL = "App.Url";
		public const string PARAMETER_APP_NAME = "App.Name";

		BenchWebView _WebView;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			LocalHttpService.IncrementInterest();

			_WebView = BenchWebView.Create(this);

			// On Jelly Bean and later, pages loaded from file URLs cannot read other files or
			// other origins.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
			{
				_WebView.View.Settings.AllowFileAccessFromFileURLs = false;
				_WebView.View.Settings.AllowUniversalAccessFromFileURLs = false;
			}

			SetContentView (_WebView.View);

			// -1 marks a missing extra, so a feed id of -1 is treated as absent.
			var FeedId = Intent.GetLongExtra(PARAMETER_FEED_ID, -1);

			if (FeedId == -1)
			{
				throw new ArgumentException("FeedId required to run webapp");
			}

			var objId = Intent.GetLongExtra(PARAMETER_OBJ_ID, -1);
			var appUrlParam = Intent.GetStringExtra(PARAMETER_APP_URL);
			var appNameParam = Intent.GetStringExtra(PARAMETER_APP_NAME);

			if (appNameParam != null)
			{
				ActionBar.Title = appNameParam;
			}

			IAppObj appObj = null;
			string appUrl;

			lock (Core.App.Shared.Storage)
			{
				var chat = Core.App.Shared.Storage.GetObjectById<Feed>(FeedId);
			}
			if (objId != -1)
			{
				appObj = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<DbObj>(objId));
				// An explicit name extra wins; otherwise the title uses AppName, then
				// DisplayTitle, then the localised default.
				if (appNameParam == null)
				{
					if (appObj.DisplayTitle == null)
					{
						appObj.DisplayTitle = Vernacular.Catalog.GetString("Web App");
					}
					ActionBar.Title = appObj.AppName ?? appObj.DisplayTitle;
				}
				appUrl = appObj.Callback;
			}
			else if (appUrlParam != null)
			{
				appUrl = appUrlParam;
			}
			else
			{
				throw new ArgumentException("No web app to load!");
			}

			// don't use the URI as the screen name because it could accidentally reveal secret information
			// in the query part
			string analyticsUri = appUrl;
			try
			{
				UriBuilder builder = new UriBuilder(appUrl);
				builder.Query = string.Empty;
				builder.Fragment = string.Empty;
				analyticsUri = builder.Uri.ToString();
			}
			catch (Exception)
			{
			}
		
			string screenName = string.Format("WebApp:{0}", analyticsUri);
			if (screenName.Length > 256)
			{
				screenName = screenName.Substring(0, 256);
			}

			// Reuses the stored tracker, creating and storing one on first use.
			var t = (Tracker)Core.GA.Tracker;
			if (t == null)
			{					
				t = GoogleAnalytics.GetInstance(this).NewTracker(@"UA-XXXXXXXX-X");
				Core.GA.Tracker = t;
			}
			t.SetScreenName(screenName);
			t.Send(new ScreenViewBuilder().Build());
			var uri = Android.Net.Uri.Parse(appUrl);
			string finalUrl;
			if (uri.Scheme == null)
			{
				finalUrl = "http://" + appUrl;
			}
			else
			{
				var b = uri.BuildUpon();
				b.Scheme(uri.Scheme.ToLower());
				finalUrl = b.Build().ToString();
			}
			Console.WriteLine(finalUrl);

			var h = new WebAppHtmlProvider(this, finalUrl, FeedId, appObj);
			// The cookie and the provider both get the normalised URL, not the raw one.
			BenchWebView.InstallCookie(finalUrl);
			_WebView.Screen = h;
			RegisterWebView(_WebView);
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			this._WebView.PageLoadError += PageLoadError;
		}
		
		protected override void OnPause()
		{
			base.OnPause();
			_WebView.PageLoadError -= PageLoadError;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Balances the IncrementInterest in OnCreate.
			LocalHttpService.DecrementInterest();
			BenchWebView.ForceTrimAllWebViewGl();
		}

		async public override void OnBackPressed()
		{
			try
			{
				var prefs = AppPreferences.Load("WebAppSettings");
				// When WarnOnExit is set, back asks first; once the activity is left, the flag is
				// cleared, so later exits skip the dialog.
				if (prefs.Get("WarnOnExit", false))
				{
					bool res;
					if (this == null)
					{
						throw new Exception("Binding expired");
					}

					res = await PlatformTasks.ConfirmationDialog(this,
						Vernacular.Catalog.GetString("Return to chat?", "Return to the chat"),
						Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Would you like to return to chat?  You might lose any unsaved data.", "Return to the chat")),
						Vernacular.Catalog.GetString("Cancel", "OK/Cancel"),
						Vernacular.Catalog.GetString("OK", "OK/Cancel"));
					// Declining throws, and the catch only logs the message, so the activity stays
					// open and the flag stays set.
					if (!res)
					{
						throw new Exception("Wrecked");
					}
					prefs.Edit().Set("WarnOnExit", false).Save();
					base.OnBackPressed();
				}
				else
				{
					prefs.Edit().Set("WarnOnExit", false).Save();
					base.OnBackPressed();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		void PageLoadError(object o, PageLoadErrorEventArgs e)
		{
			// Blanks the page, then shows an error alert and finishes the activity after the alert
			// task completes.
			_WebView.View.LoadData(string.Empty, "text/html", "UTF-8");
			Core.ExceptionSupport.DieOnException (Core.PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString ("Error"), Vernacular.Catalog.GetString ("Please check your internet connection and try again."), null).ContinueWith(t =>
			{
				Finish();
			}));

		}

		public override bool OnOptionsItemSelected (Android.Views.IMenuItem item)
		{
			var itemId = item.ItemId;
			// The action-bar home icon goes through the same confirmation as back, but ends with
			// Finish instead of the base back handling.
			if (itemId == Android.Resource.Id.Home) // a.k.a the App Icon
			{
				ExitWarning();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}
		async public void ExitWarning()
		{
			try
			{
				var prefs = AppPreferences.Load("WebAppSettings");
				if (prefs.Get("WarnOnExit", false))
				{
					bool res;
					if (this == null)
					{
						throw new Exception("Binding expired");
					}

					res = await PlatformTasks.ConfirmationDialog(this,
						Vernacular.Catalog.GetString("Return to chat?", "Return to the chat"),
						Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Would you like to return to chat?  You might lose any unsaved data.", "Return to the chat")),
						Vernacular.Catalog.GetString("Cancel", "OK/Cancel"),
						Vernacular.Catalog.GetString("OK", "OK/Cancel"));
					if (!res)
					{
						throw new Exception("Wrecked");
					}
					prefs.Edit().Set("WarnOnExit", false).Save();
					Finish();
				}
				else
				{
					prefs.Edit().Set("WarnOnExit", false).Save();
					Finish();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Closes at once, skipping the WarnOnExit check.
		/// </summary>
		public void Exit()
		{
			Finish();
		}
	}
}
