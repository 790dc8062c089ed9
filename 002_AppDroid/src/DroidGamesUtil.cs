/*
 * Launches games for challenge or high-score sessions, and helps the user get a game that isn't
 * installed. StartChallenge and StartHighscore first check opt-in or network state, then hand off
 * to LaunchGame. LaunchGame picks one of three routes: an explicit component inside this app for
 * bundled games, a dedicated action intent that exactly one installed activity answers, or the
 * package's default launch intent, with the in-app download screen as the last resort.
 * DownloadPrompt finds a store URL from the item's store list or its own store URL, then shows a
 * download confirmation, or a no-store alert when neither gives a URL. OmletIntentDrawerAppItem
 * wraps a resolved activity as a pinned, bundled drawer entry that starts its intent with the
 * current feed attached.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.Telephony;
using Core;
using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Nearby;
using Core.Html;


namespace App.Droid
{
	/// <summary>
	/// Droid games util.  Has all the platform specific stuff for launching / downloading games.
	/// </summary>
	public class DroidGamesUtil
	{
		public DroidGamesUtil ()
		{
		}

		/// <summary>
		/// Returns true only when the game was launched right away. When the user hasn't opted in,
		/// it shows a confirmation dialog and returns false at once. The continuation runs on the
		/// caller's synchronization context and, if the user confirms, opts in and launches. The
		/// opt-in call's result is handed to ExceptionSupport.IgnoreExceptions, and the launch
		/// doesn't wait on it here.
		/// </summary>
		public static bool StartChallenge(ViewModelFragment context, ElvoraAppItem app, string challengeToken)
		{
			if (GamesUtil.IsOptedIn) {
				return LaunchGame (context, app, challengeToken, null, -1);
			} else {
				PlatformTasks.ConfirmationDialog (context, GamesListViewModel.LocalizedOptInTitle, GamesListViewModel.LocalizedOptInDescription, "Cancel", "OK").ContinueWith (t =>
				{
					if (t.Result) {
						GA.TrackEvent(GA.Category.Gaming, GA.Action.FromChallengeInProgress);
						ExceptionSupport.IgnoreExceptions(GamesUtil.OptInToGaming(true, true), true);	
						LaunchGame(context, app, challengeToken, null, -1);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
				return false;
			}
		}

		/// <summary>
		/// Returns false without launching when the activity reports no network. The challenge
		/// token is passed as null, so LaunchGame takes its high-score branches.
		/// </summary>
		public static bool StartHighscore(ViewModelFragment context, ElvoraAppItem app, long gameId, string highscoreToken)
		{
			if (!DroidUtil.CheckIfNetworkAvailable(context.Activity)) {
				return false;
			}

			return LaunchGame (context, app, null, highscoreToken, gameId);
		}

		/// <summary>
		/// A challenge token takes precedence over a high-score token when both are given. Returns
		/// true when an activity was started for the game itself. Returns false when a pending
		/// challenge blocks the launch or when the download screen is opened instead.
		/// </summary>
		static bool LaunchGame(ViewModelFragment context, ElvoraAppItem app, string challengeToken, string highscoreToken, long gameId)
		{
			if (context == null) {
				throw new ArgumentNullException ("DroidGamesUtil::LaunchGame:: A null context is passed in!  Don't do that!");
			}
				
			// If there are pending challenges, don't try using more than one at the same time.
			if (challengeToken != null && GamesUtil.GetChallengeId() == null && GamesUtil.CheckIfPendingChallenges(context))
			{
				// The pending-challenge check runs only when GetChallengeId returns null; a
				// non-null id skips it.
				return false;
			}

			GamesUtil.CacheLocationIfNeeded (context);

			var packageName = app.AndroidPackageName;
			// Challenge data is read on every launch, but it is attached only on the challenge
			// branches.
			var challengeData = GamesUtil.GetChallengeData();

			// Bundled games are activities inside this app's own package. The component is
			// therefore built from this application's package name, with the item's
			// AndroidPackageName used as the class name.
			if (app.IsBundled) {
				var action = "zaldaria.intent.action.LAUNCH";
				var intent = new Intent (action);
				// The action intent is copied and then made explicit with SetComponent; the copy
				// is the one that gets started.
				var directIntent = new Intent (intent);
				var directIntentAction = new ComponentName (Android.App.Application.Context.PackageName, packageName);
				directIntent.SetComponent (directIntentAction);
				if (challengeToken != null) {
					directIntent.AddCategory ("zaldaria.intent.category.CHALLENGE");
					directIntent.PutExtra ("zaldaria.intent.extra.CHALLENGE_TOKEN", challengeToken);
					directIntent.PutExtra ("zaldaria.intent.extra.CHALLENGE_DATA", challengeData);
				} else if (highscoreToken != null) {
					directIntent.AddCategory ("zaldaria.intent.category.HIGH_SCORE");
					directIntent.PutExtra ("zaldaria.intent.extra.HIGH_SCORE_TOKEN", highscoreToken);
					directIntent.PutExtra ("zaldaria.intent.extra.GAME_ID", gameId);
				}

				context.StartActivity (directIntent);
				return true;
			} else {
				Intent launchIntent = null;
				// Non-bundled games first get an implicit intent with a dedicated start action,
				// limited to the game's package by SetPackage.
				if (challengeToken != null) {
					launchIntent = new Intent ("zaldaria.intent.action.START_CHALLENGE");
					launchIntent.SetPackage (packageName);
					launchIntent.PutExtra ("zaldaria.intent.extra.CHALLENGE_TOKEN", challengeToken);
					launchIntent.PutExtra ("zaldaria.intent.extra.CHALLENGE_DATA", challengeData);
				} else if (highscoreToken != null) {
					launchIntent = new Intent ("zaldaria.intent.action.START_HIGH_SCORE");
					launchIntent.SetPackage (packageName);
					launchIntent.PutExtra ("zaldaria.intent.extra.HIGH_SCORE_TOKEN", highscoreToken);
					launchIntent.PutExtra ("zaldaria.intent.extra.GAME_ID", gameId);
				}

				try {
					IList<ResolveInfo> activities = Android.App.Application.Context.PackageManager.
						QueryIntentActivities (launchIntent, 0);
					// The dedicated intent is used only when exactly one activity resolves it.
					// Zero or several matches fall through to the default launch intent.
					if (activities.Count == 1) {
						context.StartActivity (launchIntent);
						return true;
					} 
				} catch(Exception e) {
					Logger.WriteLine("Failed to lookup intent handler for games {0}", e);
				}

				// If the game does not explicitly support the intent, we fall back to the default
				// launch activity.
				launchIntent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage (packageName);
				// GetLaunchIntentForPackage gives null when the package has no launcher activity
				// or isn't installed, so null leads to the download screen.
				if (launchIntent != null) {
					if (challengeToken != null) {
						launchIntent.AddCategory ("zaldaria.intent.category.CHALLENGE");
						launchIntent.PutExtra ("zaldaria.intent.extra.CHALLENGE_TOKEN", challengeToken);
						launchIntent.PutExtra ("zaldaria.intent.extra.CHALLENGE_DATA", challengeData);
					} else if (highscoreToken != null) {
						launchIntent.AddCategory ("zaldaria.intent.category.HIGH_SCORE");
						launchIntent.PutExtra ("zaldaria.intent.extra.HIGH_SCORE_TOKEN", highscoreToken);
						launchIntent.PutExtra ("zaldaria.intent.extra.GAME_ID", gameId);
					}

					context.StartActivity (launchIntent);
					return true;
				} else {
					// Opens the in-app download screen keyed by the item's ItemId. The method then
					// reports false because the game itself wasn't started.
					var dlIntent = new Intent (context.Activity, typeof (GameDownloadActivity));
					dlIntent.PutExtra ("ItemId", app.AppItem.ItemId);
					context.StartActivity (dlIntent);
				}

				return false;
			}
		}
			
		/// <summary>
		/// Asks the user to confirm, then opens storeUrl with a VIEW intent on the caller's
		/// synchronization context. The dialog text depends only on the region flag.
		/// </summary>
		public static void DownloadPrompt(ViewModelFragment context, string storeUrl)
		{
			PlatformTasks.ConfirmationDialog (context,
				Vernacular.Catalog.GetString ("Download free game!", "Prompt user to download a free game app"),
				SuggestDownloadPromptString (storeUrl),
				Vernacular.Catalog.GetString ("Cancel"),
				Vernacular.Catalog.GetString ("Download", "Confirmation to take the user to this game's app on the play store")).ContinueWith (t =>
			{
				if (t.Result)
				{
					var intent = new Intent ("android.intent.action.VIEW");
					intent.SetData (Android.Net.Uri.Parse(storeUrl));
					context.StartActivity (intent);	
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		/// <summary>
		/// Resolves a store URL inside a DispatchAdapter invocation, in two tiers: first
		/// SuggestStoreUrl over the item's store list, then the item's own AndroidStoreUrl. Null
		/// and empty are treated alike, and an exception from either tier is logged and counts as
		/// no URL. With no URL the user gets the no-store alert; otherwise the user gets the
		/// download confirmation.
		/// </summary>
		public static void DownloadPrompt(ViewModelFragment context, ElvoraAppItem app)
		{
			new DispatchAdapter().Invoke (() => {
				var url = string.Empty;
				try {
					url = SuggestStoreUrl(app);
					if (url == null)
					{
						url = string.Empty;
					}
				} catch(Exception e) {
					Logger.WriteLine("Fix the AndroidStoreUrl call in OmletAppItem for the case where this information doesn't exist: " + e);
				}
				if (url == null || url == string.Empty) {
					try {
						url = app.AndroidStoreUrl;
					} catch(Exception e) {
						Logger.WriteLine("Fix the AndroidStoreUrl call in OmletAppItem for the case where this information doesn't exist: " + e);
					}
				}

				if (url == null || url == string.Empty) {
					NoAppStorePrompt(context, app);
				} else {
					DownloadPrompt(context, url);
				}
			});
		}

		/// <summary>
		/// Returns null on any failure, including a package that isn't installed, so callers can
		/// read null as not installed.
		/// </summary>
		public static PackageInfo GetPackageInfoFromPackageName(string packageName)
		{
			PackageManager pm = Android.App.Application.Context.PackageManager;
			try
			{
				return pm.GetPackageInfo(packageName, PackageInfoFlags.Activities);
			}
			catch
			{
				return null;
			}
		}
			
		/// <summary>
		/// Supporting method for DownloadPrompt, gives the user a warning that we couldn't find any stores for this game
		/// </summary>
		public static void NoAppStorePrompt(ViewModelFragment context, ElvoraAppItem app){
			PlatformTasks.AlertDialog (context,
				"No available app store!",
				SuggestStorePromptString (app),
				null);
		}
			
		/// <summary>
		/// The argument isn't read; only PlatformUtils.IsChina picks the text.
		/// </summary>
		static string SuggestDownloadPromptString(string packageName){
			if (PlatformUtils.IsChina) {
				return Vernacular.Catalog.GetString ("Would you like to download this game from a Chinese app store?", "Description for the dialog to send the user to the game's play store page");
			}
			return Vernacular.Catalog.GetString ("Would you like to download this game from the Play Store?", "Description for the dialog to send the user to the game's play store page");
		}

		static string SuggestStorePromptString(ElvoraAppItem app){
			if (PlatformUtils.IsChina) {
				return Vernacular.Catalog.GetString ("Try downloading some China App Store!");
			}
			return Vernacular.Catalog.GetString("Try downloading the Google Play Store!");
		}

		//Suggest a store url for download links to download app, using the appstorelist defined in the OmletAppItem.
		static string SuggestStoreUrl(ElvoraAppItem app){
			// Walks the store list in order and returns the Url of the first entry that matches. A
			// match is either the fixed package name for the current region, which wins at once,
			// or an entry whose package is installed. Names are trimmed before both checks.
			// Example outside China: for entries [A not installed, B installed], A fails both
			// checks and B's Url is returned. An empty list or no match returns null.
			PackageManager pm = Android.App.Application.Context.PackageManager;
			for (int i = 0; i < app.AppStoreList.Count; i++) {
				string pkg = app.AppStoreList[i].PackageName.Trim();

				if (PlatformUtils.IsChina) {
					if (pkg == "china.test") {
						return app.AppStoreList [i].Url;
					}
				} else if (pkg == "us.test") {
					return app.AppStoreList [i].Url;
				}

				PackageInfo appStorePackageInfo = GetPackageInfoFromPackageName(pkg);
				if (appStorePackageInfo != null) {
					return app.AppStoreList [i].Url;
				}
			}
			return null;
		}
			

		/// <summary>
		/// Throws when the item or its AndroidPackageName is null. Bundled games count as installed
		/// without a lookup. Other games count as installed when GetPackageInfo succeeds.
		/// </summary>
		public static bool CheckIfGameIsInstalled(ElvoraAppItem app)
		{
			if (app == null) {
				throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument: OmletAppItem app was passed in as null, do not do that.");
			}
			if (app.AndroidPackageName == null) {
				if (app.Name == null) {
					throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument:  Name for the app we are trying to launch is null.  This is going to suck when trying to figure out which game is causing the error.");
				} else {
					throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument: AndroidPackageName for the app {0} is missing.", app.Name);
				}	
			}

			if (app.IsBundled) {
				return true;
			}

			try {
				PackageManager pm = Android.App.Application.Context.PackageManager;
				pm.GetPackageInfo (app.AndroidPackageName, PackageInfoFlags.Activities);
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Validates the item and context, and returns quietly for bundled games. It requires
		/// AndroidStoreUrl before showing a download confirmation that opens that URL on confirm.
		/// Unlike DownloadPrompt, it doesn't look at the store list or the region.
		/// </summary>
		public static void PromptGameInstall(ViewModelFragment context, ElvoraAppItem app)
		{
			if (app == null) {
				throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument: OmletAppItem app was passed in as null, do not do that.");
			}
			if (context == null) {
				throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument: ViewModelFragment context was passed in as null, do not do that.");
			}
			if (app.AndroidPackageName == null) {
				if (app.Name == null) {
					throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument:  Name for the app we are trying to launch is null.  This is going to suck when trying to figure out which game is causing the error.");
				} else {
					throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument: AndroidPackageName for the app {0} is missing.", app.Name);
				}	
			}

			if (app.IsBundled) {
				return;
			}

			if (app.AndroidStoreUrl == null) {
				if (app.Name == null) {
					throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument:  Name for the app we are trying to launch is null.  This is going to suck when trying to figure out which game is causing the error.");
				} else {
					throw new ArgumentNullException ("DroidGameUtil::CheckIfGameIsInstalled::Argument: AndroidStoreUrl for the app {0} is missing.", app.Name);
				}	
			}

			new DispatchAdapter().Invoke (() => {
				PlatformTasks.ConfirmationDialog (context,
					Vernacular.Catalog.GetString ("Download free game!", "Prompt user to download a free game app"),
					Vernacular.Catalog.GetString ("Would you like to download this game from the Play Store?", "Description for the dialog to send the user to the game's play store page"),
					Vernacular.Catalog.GetString ("Cancel"),
					Vernacular.Catalog.GetString ("Download", "Confirmation to take the user to this game's app on the play store")).ContinueWith (t =>
					{
						if (t.Result)
						{
							var intent = new Intent ("android.intent.action.VIEW");
							intent.SetData (Android.Net.Uri.Parse(app.AndroidStoreUrl));
							context.StartActivity (intent);	
						}
					}, TaskScheduler.FromCurrentSynchronizationContext ());
			});
		}

		public static string LocalizedChooseStoreTitle {
			get {
				return Vernacular.Catalog.GetString("Choose Store", "This is the title of the prompt window that pops up, allowing you to select which store you want to use to download the game.");
			}
		}
			
		/// <summary>
		/// A faulted or cancelled dialog task returns early, because reading Result on such a task
		/// would throw. On confirm, it opens the home activity with the ShowGames extra and plays a
		/// slide transition.
		/// </summary>
		public static void AskUserJoinArcade(ViewModelFragment context)
		{
			PlatformTasks.ConfirmationDialog (context,
				Vernacular.Catalog.GetString ("Join Omlet Arcade!", "Prompt user to join omlet arcade"),
				Vernacular.Catalog.GetString ("Join Omlet Arcade to play against other Omlet gamers!"),
				Vernacular.Catalog.GetString ("Not now"),
				Vernacular.Catalog.GetString ("OK", "Confirmation to take the user to game intro")).ContinueWith (task =>
			{
				if (task.IsFaulted || task.IsCanceled)
				{
					return;
				}
					
				if (task.Result)
				{
					var intent = new Intent (context.Activity, OmletApp.GetHomeActivityType(context.Activity));
					intent.PutExtra ("ShowGames", true);
					intent.SetAction (Intent.ActionMain);
					// ClearTop together with NewTask removes any activities above an existing home
					// activity in its task, instead of stacking another one on top.
					intent.AddFlags (ActivityFlags.ClearTop);
					intent.AddFlags (ActivityFlags.NewTask);
					context.StartActivity (intent);

					context.Activity.OverridePendingTransition (Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
				}	
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}
			
		/// <summary>
		/// Starts the prompt activity for a result; the caller's request code comes back with that
		/// result.
		/// </summary>
		public static void NoProfileThumbnailPrompt(ViewModelFragment context, int request){
			Console.WriteLine("NoProfileThumbnailPrompt");
			Intent intent = new Intent(context.Activity, typeof(NoProfileThumbnailPromptActivity));
			context.StartActivityForResult(intent, request);
		}
	}

	/// <summary>
	/// A drawer entry built from an activity resolved on the device. Its ItemId comes from the
	/// activity's class name and package, and its Json is an app info with empty user-mutable
	/// fields. It is marked as a pinned drawer item, reports itself as bundled, and loads its icon
	/// from the activity rather than from a blob link.
	/// </summary>
	public class OmletIntentDrawerAppItem : OmletDroidAppItem
	{
		readonly Intent _Intent;
		readonly ActivityInfo _Info;

		private OmletIntentDrawerAppItem (Intent intent, ActivityInfo info, AppItem item)
			: base (item)
		{
			// Creator is the activity class name and GivenId the package, so two activities in one
			// package get distinct ids.
			AppItem.ItemId = Core.LDUtils.CreateKey (new Gartevia.LDItemId () { ItemType = Gartevia.LDItemId.ITEM_TYPE_APP,
																			   Creator = info.Name, 
																			   GivenId = info.PackageName });
			AppItem.Json = Core.JsonUtils.SerializeObject (new Gartevia.LDAppInfo () { UserMutableContainer = 
				new Gartevia.LDItemInfoUserMutableContainer () { AppInfoUserMutable = new Gartevia.LDAppInfoUserMutable () } });

			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;
			var pm = Android.App.Application.Context.PackageManager;
			_Intent = intent;
			_Info = info;
			Name = _Info.LoadLabel (Android.App.Application.Context.PackageManager);
			AndroidPackageName = info.PackageName;
		}

		public static OmletIntentDrawerAppItem Builder (Intent intent, ActivityInfo info)
		{
			var item = new AppItem ();

			return new OmletIntentDrawerAppItem (intent, info, item);
		}

		/// <summary>
		/// Attaches the current feed's URI, plus the first owned identity's value when the user has
		/// at least one identity of that type. It then starts the stored intent for a result with
		/// All.CONTENT_REQUEST_CODE. The extras go onto the same stored Intent each time, so a
		/// later click overwrites keys set by an earlier one.
		/// </summary>
		public override void OnClick (IElvoraAppItemLaunch binding)
		{
			var uri = OSMContentProvider.UriForFeed (binding.Feed);
			_Intent.PutExtra ("zaldaria.intent.extra.FEED_URI", uri);

			var ophidIdents = Core.IdentityUtils.OwnedIdentitiesOfType (RawIdentity.IdentityType.OmletId);
			if (ophidIdents.Count > 0)
			{
				_Intent.PutExtra ("zaldaria.intent.extra.OMLET_ID", ophidIdents [0].Value);
			}

			binding.Context.StartActivityForResult (_Intent, All.CONTENT_REQUEST_CODE);
		}

		public Android.Graphics.Drawables.Drawable DrawableIcon
		{
			get{
				return _Info.LoadIcon (Android.App.Application.Context.PackageManager);
			}
		}

		public override string IconBlobLinkString
		{
			get{
				return string.Empty;
			}
		}

		public override bool IsBundled
		{
			get
			{
				return true;
			}
		}
	}
}
