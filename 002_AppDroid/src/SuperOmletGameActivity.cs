/*
 * Runs a game from a bundled HTML page inside a WebView. The launch intent's category picks
 * challenge mode, high-score mode or plain play, along with the matching token and game id. These
 * are handed to a script bridge exposed as AndroidFunction. When the page calls ExitWithScore, the
 * bridge finishes the activity and, in challenge or high-score mode, starts an intent carrying the
 * score. Back or Home set a flag first, so a later score call only finishes.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;

using Android.Content.PM;

using Core;

namespace App.Droid
{
  [Activity(Label = "SuperOmletGameActivity", HardwareAccelerated=true, ScreenOrientation = ScreenOrientation.Portrait)]
  [Android.Runtime.Register("app.droid.SuperOmletGameActivity")]
  public class SuperOmletGameActivity : BaseSherlockActivity
  {
    private WebView _WebView;
		
		private bool _ForChallenge;
		private bool _ForHighScore;
		private string _ChallengeToken;
		private string _HighScoreToken;
		private long _GameId;
		
		private JavascriptInterface _JsInterface;
		
		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			
			RequestedOrientation = ScreenOrientation.Portrait;

			var categories = Intent.Categories;

			_ForChallenge = false;
			_ForHighScore = false;

			if(null != categories) {
				// Only the first category is checked; any other categories are ignored.
				var category = categories.ToList()[0];

				if(category == "zaldaria.intent.category.CHALLENGE") {
					_ForChallenge = true;
					_ChallengeToken = Intent.GetStringExtra("zaldaria.intent.extra.CHALLENGE_TOKEN");
				} else if(category == "zaldaria.intent.category.HIGH_SCORE") {
					_ForHighScore = true;
					_HighScoreToken = Intent.GetStringExtra("zaldaria.intent.extra.HIGH_SCORE_TOKEN");
					// The game id defaults to 0 when the extra is absent.
					_GameId = Intent.GetLongExtra("zaldaria.intent.extra.GAME_ID", 0);
				}
			}

			this._WebView = new WebView(this);

			this._WebView.Settings.LoadWithOverviewMode = true;
			this._WebView.Settings.UseWideViewPort = true;
			this._WebView.Settings.SetSupportZoom(false);
			this._WebView.Settings.BuiltInZoomControls = false;
			this._WebView.Settings.JavaScriptEnabled = true;
			this._WebView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
			// With NoCache the page and its files are loaded fresh, not from the WebView cache.
			this._WebView.Settings.CacheMode = CacheModes.NoCache;
			     
			// The game id comes from the high-score launch, and zero otherwise.
			_JsInterface = new JavascriptInterface(this, _ForChallenge, _ForHighScore, _ChallengeToken, _HighScoreToken, _GameId);
			
			// Page script reaches the bridge as AndroidFunction. Only members marked
			// JavascriptInterface and exported, here ExitWithScore, are callable from it.
			this._WebView.AddJavascriptInterface (_JsInterface, "AndroidFunction");
			
			var webview_lp = new Android.Widget.RelativeLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
			webview_lp.AlignWithParent = true;
			_WebView.LayoutParameters = webview_lp;
			
			this._WebView.SetWebViewClient(new SimpleWebViewClient());
			
			Title = Vernacular.Catalog.GetString("Super Omlet");
      
      // Only on Android 4.4 (KitKat) the WebView is switched to software rendering; other versions
      // keep the hardware acceleration set on the activity.
      if(Android.OS.Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.Kitkat) {
        _WebView.SetLayerType(Android.Views.LayerType.Software, null);
      }
      
      this._WebView.LoadUrl ("file:///android_asset/Shared/SuperOmlet/index.html");
			
			SetContentView(_WebView);
		}

	  /// <summary>
	  /// The flag is set before finishing, so a score the page reports afterwards is not sent
	  /// anywhere.
	  /// </summary>
	  public override void OnBackPressed ()
		{
			_JsInterface.ExitWithoutGameFinished = true;
			
			Finish ();
		}
		
	  public override bool OnOptionsItemSelected (IMenuItem item)
		{
			var id = item.ItemId;
			
			// Home goes through OnBackPressed so it also sets the exit flag; the base handler
			// still runs afterwards.
			if (id == Android.Resource.Id.Home) {
				OnBackPressed ();
			}
			
			return base.OnOptionsItemSelected (item);
		}

		private class SimpleWebViewClient : WebViewClient
	  {
			public override bool ShouldOverrideUrlLoading (WebView view, string url)
			{
				return base.ShouldOverrideUrlLoading (view, url);
			}
		}
		
		public class JavascriptInterface : Java.Lang.Object
		{
			private SuperOmletGameActivity _Context;
			
			private bool _ForChallenge;
			private bool _ForHighScore;
			private string _ChallengeToken;
			private string _HighScoreToken;
			private long _GameId;
			
			public bool ExitWithoutGameFinished;
			
			public JavascriptInterface(Context c, bool forChallenge, bool forHighScore, string challengeToken, string highScoreToken, long gameId)
			{
				// The context must be a SuperOmletGameActivity, otherwise this cast throws.
				_Context = (SuperOmletGameActivity)c;
				
				_ForChallenge = forChallenge;
				_ForHighScore = forHighScore;
				_ChallengeToken = challengeToken;
				_HighScoreToken = highScoreToken;
				_GameId = gameId;
				
				ExitWithoutGameFinished = false;
			}
			
			[Android.Webkit.JavascriptInterface]
			[Java.Interop.Export("ExitWithScore")]
			public void ExitWithScore(long score) 
			{
				// Android calls bridge methods on the WebView's binding thread, not the UI thread.
				// After Back or Home the activity is just finished and the score is dropped.
				if(ExitWithoutGameFinished) {
					_Context.Finish();
					return;
				}
				
				// Challenge mode wins when both flags are set; with neither set, the activity just
				// finishes.
				if(_ForChallenge) {
					var finishChallengeIntent = new Intent("zaldaria.intent.action.FINISH_CHALLENGE");
					finishChallengeIntent.PutExtra("zaldaria.intent.extra.CHALLENGE_TOKEN", _ChallengeToken);
					finishChallengeIntent.PutExtra("zaldaria.intent.extra.GAME_SCORE", score);
					
					_Context.Finish();
					_Context.StartActivity(finishChallengeIntent);
				} else if(_ForHighScore) {
					// The high-score result carries the token and game id received at launch
					// together with the score.
					var highScoreIntent = new Intent("zaldaria.intent.action.HIGH_SCORE");
					highScoreIntent.PutExtra("zaldaria.intent.extra.HIGH_SCORE_TOKEN", _HighScoreToken);
					highScoreIntent.PutExtra("zaldaria.intent.extra.GAME_ID", _GameId);
					highScoreIntent.PutExtra("zaldaria.intent.extra.GAME_SCORE", score);
					
					_Context.Finish();
					_Context.StartActivity(highScoreIntent);
				} else {
					_Context.Finish();
				}
			}
		}
  }
}
