using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Views;
using Java.Interop;
using System.Linq;

namespace App.Droid
{
    // It was decided that we want a full screen WebView for this game.
    // This Activity is brought up and given a WebView which is immediately
    // placed as the main content of this activity.

    // This class contains a protected inner class SimpleWebViewClient which
    // allows for the web page to be loaded instead of using the default
    // android browser.
    [Activity(Label = "FlyTrapGameActivity", HardwareAccelerated = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FlyTrapGameActivity : BaseSherlockActivity
    {
        // Activity Variables
        private WebView         _WebView;
        /// <summary>
        /// Both flags start false each create; at most one is set, chosen by the first intent
        /// category only.
        /// </summary>
        private bool            _ForChallenge;
        private bool            _ForHighScore;
        private string          _ChallengeToken;
        private string          _HighScoreToken;
        private long            _GameId;
        private JavascriptInterface _JsInterface;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestedOrientation = ScreenOrientation.Portrait;

            // Categories is null when the launching intent carried none; the game then runs with
            // no score reporting.
            var i = Intent.Categories;
            _ForChallenge = false;
            _ForHighScore = false;

            if (i != null)
            {
                // Only the first category is read, so an intent carrying both categories acts on
                // whichever one it lists first.
                string s = i.ToList<string>()[0];
                if (s == "zaldaria.intent.category.CHALLENGE")
                {
                    _ForChallenge = true;
                    _ChallengeToken = Intent.GetStringExtra("zaldaria.intent.extra.CHALLENGE_TOKEN");
                }
                else if (s == "zaldaria.intent.category.HIGH_SCORE")
                {
                    _ForHighScore = true;
                    _HighScoreToken = Intent.GetStringExtra("zaldaria.intent.extra.HIGH_SCORE_TOKEN");
                    _GameId = Intent.GetLongExtra("zaldaria.intent.extra.GAME_ID", 0);
                }
            }

            _WebView = new WebView(this);
            _WebView.Settings.LoadWithOverviewMode = true;
            _WebView.Settings.UseWideViewPort = true;
            _WebView.Settings.SetSupportZoom(false);
            _WebView.Settings.BuiltInZoomControls = false;
            _WebView.Settings.JavaScriptEnabled = true;
            _WebView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            _WebView.Settings.CacheMode = CacheModes.NoCache;
            // The interface copies the flags, tokens and game id at creation, so they must be set
            // before this line.
            _JsInterface = new JavascriptInterface(this, _ForChallenge, _ForHighScore, _ChallengeToken, _HighScoreToken, _GameId);
            // The page reaches ExitWithScore through the name "AndroidFunction"; renaming it
            // breaks the game's script.
            _WebView.AddJavascriptInterface(_JsInterface, "AndroidFunction");

            // Align center of the Web Page with the center of the screen.
            var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            layoutParams.AlignWithParent = true;
            _WebView.LayoutParameters = layoutParams;
            _WebView.SetWebViewClient(new SimpleWebViewClient());
            Title = "Fly Trap";
            _WebView.LoadUrl("file:///android_asset/Shared/FlyTrapGame/index.html");

            // Using the setContentView method, we use our webView as the main content
            // for this activity which takes up the full screen and allows for
            // complete customization of the user interface.
            SetContentView(_WebView);
        }

        public override void OnBackPressed()
        {
            // Marks the exit so a later score callback from the page only closes the activity
            // instead of sending a result.
            _JsInterface.ExitWithoutGameFinished = true;
            Finish();
        }

        // Used for back button
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                case (Android.Resource.Id.Home):
                    OnBackPressed();
                    break;
                default:
                    break;
            }

            // Home is still passed to the base after OnBackPressed so the base class can run its
            // own handling.
            return base.OnOptionsItemSelected(item);
        }

        // This class allows for the WebPage to open up in our own App we built.
        private class SimpleWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                return base.ShouldOverrideUrlLoading(view, url);
            }
        }

        /// <summary>
        /// Bridge object the page's JavaScript calls; it holds a copy of the activity's challenge
        /// and high-score state.
        /// </summary>
        public class JavascriptInterface : Java.Lang.Object
        {
            private FlyTrapGameActivity _Context;
            private bool _ForChallenge;
            private bool _ForHighScore;
            private string _ChallengeToken;
            private string _HighScoreToken;
            private long _GameId;

            public bool ExitWithoutGameFinished;

            public JavascriptInterface(Context c, bool forChallenge, bool forHighScore, string challengeToken, string highScoreToken, long gameId)
            {
                // The cast requires the context passed in to be a FlyTrapGameActivity.
                _Context = (FlyTrapGameActivity)c;
                _ForChallenge = forChallenge;
                _ForHighScore = forHighScore;
                _ChallengeToken = challengeToken;
                _HighScoreToken = highScoreToken;
                _GameId = gameId;
                ExitWithoutGameFinished = false;
            }

            // Export exposes the method to the page's JavaScript through the Java bridge.
            [JavascriptInterface]
            [Export("ExitWithScore")]
            public void ExitWithScore(long score)
            {
                // After the user has backed out, any score the page still reports is dropped.
                if (ExitWithoutGameFinished)
                {
                    _Context.Finish();
                    return;
                }

                // Challenge and high-score paths are independent ifs, but OnCreate sets at most
                // one flag, so at most one intent is started.
                if (_ForChallenge)
                {
                    var intent = new Intent("zaldaria.intent.action.FINISH_CHALLENGE");
                    intent.PutExtra("zaldaria.intent.extra.CHALLENGE_TOKEN", _ChallengeToken);
                    intent.PutExtra("zaldaria.intent.extra.GAME_SCORE", score);

                    // Finish before starting activity since challenge results mark as done 
                    // when receiving a new intent with their respective tokens.
                    _Context.Finish();
                    _Context.StartActivity(intent);
                }

                // The high-score intent also carries the game id and its own token so the receiver
                // can match the score.
                if (_ForHighScore)
                {
                    var intent = new Intent("zaldaria.intent.action.HIGH_SCORE");
                    intent.PutExtra("zaldaria.intent.extra.HIGH_SCORE_TOKEN", _HighScoreToken);
                    intent.PutExtra("zaldaria.intent.extra.GAME_ID", _GameId);
                    intent.PutExtra("zaldaria.intent.extra.GAME_SCORE", score);

                    // Finish before starting activity since challenge results mark as done 
                    // when receiving a new intent with their respective tokens.
                    _Context.Finish();
                    _Context.StartActivity(intent);
                }
                // Exit game.
                _Context.Finish();
            }
        }

    }
}
