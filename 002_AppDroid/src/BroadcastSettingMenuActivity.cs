/*
 * Hosts an HTML-rendered broadcast settings menu for one feed, chosen by the FEED_ID extra. The
 * menu is shown in a transparent web view. The provider calls back through INativeBinding to end
 * the activity with Ok, Canceled, or Ok carrying the feed's content URI. Its public and private
 * lock flags are copied into the instance-state bundle and applied again on restore.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using Android.Webkit;
using Android.Content;
using Android.Provider;
using Android.Database;
using Core;
using Core.Model;
using Core.Screens;
using Core.Html;
using System.Security.Cryptography;
using Xamarin.Media;
using Android.Content.Res;
using Android.Graphics.Drawables;
using System.IO;
using Intents = Android.Content.Intent;


namespace App.Droid
{
    /// <summary>
    /// Because ScreenSize and Orientation are declared as handled, rotating the device calls
    /// OnConfigurationChanged instead of recreating the activity and provider.
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light.Translucent.NoTitleBar", Label="@string/Dialog", ConfigurationChanges=ConfigChanges.ScreenSize|ConfigChanges.Orientation), 
    IntentFilter(new []{"zaldaria.intent.action.BROADCAST_SETTING_MENU"}, Categories=new []{
		"android.intent.category.DEFAULT",
	})]
    public class BroadcastSettingMenuActivity : BaseHtmlProviderActivity, BroadcastSettingMenuHtmlProvider.INativeBinding, IContextProvider
    {
	    // Holds this instance's provider. The save and restore
	    // methods read it.
	    private BroadcastSettingMenuHtmlProvider _Provider;

	    private const string ExtraProtectionPublic = "protected_public";
	    private const string ExtraProtectionPrivate = "protected_private";

        protected override void OnCreate(Bundle bundle)
        {
	        base.OnCreate(bundle);

            Title = Vernacular.Catalog.GetString("Dialog");

            // With no identified user, the signup launch activity is started and this one finishes
            // before _Provider is ever set.
            if (!AppSupport.Shared.HasIdentifiedUser)
            {
                Logger.WriteLine("-- No account registered, launching signup flow");
                StartActivity(typeof(OmletLaunchActivity));
                Finish();
                return;
            }

            // -1 is the sentinel returned when the extra is absent.
            long feedId = Intent.GetLongExtra("zaldaria.intent.extra.FEED_ID", -1);
	        if (feedId == -1)
	        {
		        Toast.MakeText(this, "No feed found to broadcast!", ToastLength.Short).Show();
		        Finish();
		        return;
	        }
	        // The lookup runs under the storage lock and returns null for an id with no stored
	        // feed.
	        Feed feed = Core.App.Shared.Storage.Locked(sc=>sc.GetObjectById<Feed>(feedId));
	        if (feed == null)
	        {
		        Toast.MakeText(this, "Feed to broadcast does not exist!", ToastLength.Short).Show();
		        Finish();
		        return;
	        }
	        // _Provider must be set here, because OnSaveInstanceState and OnRestoreInstanceState
	        // read it.
	        _Provider = new BroadcastSettingMenuHtmlProvider(this, feed);
			var webView = BenchWebView.Create(this);
	        webView.Screen = _Provider;
	        RegisterWebView(webView);
            SetContentView(webView.View);
            // Together with the translucent theme, the transparent background leaves the calling
            // screen visible behind the menu.
            webView.View.SetBackgroundColor(Color.Transparent);
        }

	    protected override void OnSaveInstanceState(Bundle bundle)
	    {
			base.OnSaveInstanceState(bundle);
		    bundle.PutBoolean(ExtraProtectionPublic, _Provider._PublicLocked);
		    bundle.PutBoolean(ExtraProtectionPrivate, _Provider._PrivateLocked);
	    }

	    // Reapplies the saved flags to the provider built anew in OnCreate. GetBoolean returns
	    // false for a missing key.
	    protected override void OnRestoreInstanceState(Bundle bundle)
	    {
		    base.OnRestoreInstanceState(bundle);
		    _Provider.SetFeedPublicLock(bundle.GetBoolean(ExtraProtectionPublic));
		    _Provider.SetFeedPrivateLock(bundle.GetBoolean(ExtraProtectionPrivate));
	    }
	    
		public void FinishActivity()
		{
			SetResult(Result.Ok);
			Finish();
		}

		public void DismissActivity()
		{
			SetResult(Result.Canceled);
			Finish();
		}

		// Hands the feed's content URI back to the caller as the result data.
		public void ShareNearbySuccess(Feed feed)
		{
			var intent = new Intent();
			intent.SetData(OSMContentProvider.UriForFeed(feed));
			SetResult(Result.Ok, intent);
			Finish();
		}


		// Only calls the base. Because of the declared config changes, the existing web view and
		// provider stay in place.
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
		}
	}
	
}
