/*
 * Shows the result screen that ends a game challenge, reading score, token, data, opponent and
 * flags from the launching intent into fields. When the match token verifies, it sends the high
 * score and updates the challenge on the server with a location, either the cached one or a fresh
 * fix. It then picks which fragment to show from the server's answer; otherwise it shows the sent
 * or completed fragment directly. OnCreate and OnNewIntent run the same steps, because single-task
 * launch reuses one instance. ShowFragment copies the current field values into the fragment's
 * arguments each time it shows one.
 */
#region uses
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App;
using Core;
using Core.Nearby;
using Gartevia;
using Xamarin.Geolocation;
#endregion

namespace App.Droid
{
    /// <summary>
    /// With SingleTask, a later FINISH_CHALLENGE intent reaches OnNewIntent on the running instance
    /// instead of creating a second activity.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTask, Label = "@string/loading_please_wait", Theme = "@style/Theme.AppCompat.Light.Translucent.NoTitleBar", ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter (new string []{"zaldaria.intent.action.FINISH_CHALLENGE"}, Categories=new []{"android.intent.category.DEFAULT"})]
    public class ChallengeCompletedActivity : BaseSherlockActivity
    {
        const string TagChallengeCompleted = "challengecompleted";
        const string TagChallengeSent = "challengesent";

        //the match token
        string _ChallengeToken = null;

        string _EncodedChallengeId = null;

        //The offered data
        string _ChallengeData = null;

        // Passed unchanged to the server update in UpdateChallenge.
        bool _Rejected = false;
        string _OpponentId;
        // Defaults to 0 when the intent has no score; it is sent as the high score and in the
        // challenge update, and is handed to both fragments.
        long _GameScore = 0;
        bool _IsNewChallenge;
        bool _ShouldShowChallengeSent = false;
        // True only when both the score and token extras are present, and recomputed for every
        // intent.
        bool _ExitToGameDetails;


        // Used as the timeout of the position request in SetupScreens, next to the desired
        // accuracy below.
        public const int DEFAULT_TIMEOUT = 6000;
        public const int DEFAULT_ACCURACY = 10;
        bool IsTutorialMode;
        // Tied to the progress dialog opened in SetupScreens. UpdateChallenge completes it with
        // false on every error result and with true otherwise; TrySetResult keeps a second
        // completion from throwing.
        TaskCompletionSource<bool> _UpdatingChallengeProgress;

        protected override void OnCreate (Android.OS.Bundle bundle)
        {

            base.OnCreate (bundle);

            _ExitToGameDetails = Intent.HasExtra("zaldaria.intent.extra.GAME_SCORE") && Intent.HasExtra("zaldaria.intent.extra.CHALLENGE_TOKEN");
            _GameScore = Intent.GetLongExtra("zaldaria.intent.extra.GAME_SCORE", 0);
            _ChallengeToken = Intent.GetStringExtra("zaldaria.intent.extra.CHALLENGE_TOKEN");
            _ChallengeData = Intent.GetStringExtra("zaldaria.intent.extra.CHALLENGE_DATA");
            // May be replaced below by the id GamesUtil holds when the token verifies.
            _EncodedChallengeId = Intent.GetStringExtra("encodedchallengeid");
            _Rejected = Intent.GetBooleanExtra("rejected", false);


            // Portrait is requested on tablets and phones alike, matching the orientation in the
            // attribute.
            if (OmletApp.IsTablet)
                RequestedOrientation = (Android.Content.PM.ScreenOrientation)(ActivityInfo.ScreenOrientationPortrait);
            else
                RequestedOrientation = (Android.Content.PM.ScreenOrientation)(ActivityInfo.ScreenOrientationPortrait);
            SetContentView (Resource.Layout.challengecompleted);
            // Gives the translucent theme a partly transparent dark backdrop behind the fragments.
            Window.DecorView.SetBackgroundColor (Color.ParseColor ("#cc000000"));

            _ShouldShowChallengeSent = Intent.GetBooleanExtra("KEY_SHOULD_SHOW_CHALLENGE_SENT", false);
       
            _OpponentId = Intent.GetStringExtra ("opponentId");
            // Falls back to the opponent stored in GamesUtil when the intent carries none.
            if (_OpponentId == null)
                _OpponentId = GamesUtil.GetOpponentId ();
            
            // Equals is called on the robot account, so a null _OpponentId yields false here
            // instead of throwing.
            if (GamesUtil.TutorialRobotAccount.Equals (_OpponentId))
                IsTutorialMode = true;

            // The sent flag wins over the token. A valid token starts the server update, and
            // anything else shows the completed screen with no server call.
            if (_ShouldShowChallengeSent)
            {
                ShowFragment (TagChallengeSent);
            }
            else if (GamesUtil.VerifyMatchToken(_ChallengeToken)) {
                _EncodedChallengeId = GamesUtil.GetChallengeId ();
                SetupScreens();
            } else {
                ShowFragment (TagChallengeCompleted);
            }
        }

        // Resets every field from the new intent, so nothing carries over from the previous one;
        // missing extras become null, 0 or false.
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            _ExitToGameDetails = intent.HasExtra("zaldaria.intent.extra.GAME_SCORE") && intent.HasExtra("zaldaria.intent.extra.CHALLENGE_TOKEN");
            _GameScore = intent.GetLongExtra("zaldaria.intent.extra.GAME_SCORE", 0);
            _ChallengeToken = intent.GetStringExtra("zaldaria.intent.extra.CHALLENGE_TOKEN");
            _ChallengeData = intent.GetStringExtra("zaldaria.intent.extra.CHALLENGE_DATA");
            _EncodedChallengeId = intent.GetStringExtra("encodedchallengeid");
            _Rejected = intent.GetBooleanExtra("rejected", false);
            _ShouldShowChallengeSent = intent.GetBooleanExtra("KEY_SHOULD_SHOW_CHALLENGE_SENT", false);
            _OpponentId = intent.GetStringExtra("opponentId");
            if (_OpponentId == null)
                _OpponentId = GamesUtil.GetOpponentId();
            IsTutorialMode = _OpponentId.Equals(GamesUtil.TutorialRobotAccount);

            // Hides both fragments first so that only the one chosen below ends up visible.
            HideAllFragments();

            if (_ShouldShowChallengeSent)
            {
                ShowFragment (TagChallengeSent);
            }
            else if (GamesUtil.VerifyMatchToken(_ChallengeToken)) {
                _EncodedChallengeId = GamesUtil.GetChallengeId ();
                SetupScreens();
            } else {
                ShowFragment (TagChallengeCompleted);
            }

        }

        // Hides rather than removes, so the fragments stay registered under their tags and
        // ShowFragment can find and show them again.
        void HideAllFragments()
        {
            var fragment = FragmentManager.FindFragmentByTag (TagChallengeCompleted);
            if (fragment != null)
                FragmentManager.BeginTransaction ().SetTransition (FragmentTransit.None).Hide (fragment).Commit ();

            fragment = FragmentManager.FindFragmentByTag (TagChallengeSent);
            if (fragment != null)
                FragmentManager.BeginTransaction ().SetTransition (FragmentTransit.None).Hide (fragment).Commit ();

        }

        // Tutorial matches skip the server entirely and go straight to the sent screen.
        public async void SetupScreens()
        {
            if (IsTutorialMode) {
                ShowFragment (TagChallengeSent);
                return;
            }
            _UpdatingChallengeProgress = PlatformTasks.ProgressDialog (this, Vernacular.Catalog.GetString ("Please wait", null), 
                Vernacular.Catalog.GetString ("Sending challenge...", null));
            
            // A cached location avoids a new position request. Only when it is null is a fix
            // requested.
            var location = GamesUtil.CurrentLocation; 

            var gameId = GamesUtil.GetGameId ();

            if (location == null) 
            {
                Geolocator geolocator = new Geolocator (this){ DesiredAccuracy = DEFAULT_ACCURACY };

                var locTask = geolocator.GetPositionAsync(timeout: DEFAULT_TIMEOUT);

                // Runs only on success. It caches the fix in GamesUtil.CurrentLocation so later
                // rounds skip the request, sends the score, then returns to the UI thread because
                // UpdateChallenge shows dialogs and fragments.
                locTask.ContinueWith(t =>
                {
                    double Lat = t.Result.Latitude;
                    double Lng = t.Result.Longitude;
                    location = new Core.Nearby.Location(){ Time = DateTime.Now, Lat = Lat, Lng = Lng };
                    GamesUtil.CurrentLocation = location;
                    GamesUtil.SendHighScore (gameId, _GameScore, location.Lat, location.Lng);
                    RunOnUiThread(() => UpdateChallenge(Lat, Lng));
                }, TaskContinuationOptions.OnlyOnRanToCompletion);

                // Runs when the request faults or is cancelled, such as on timeout, and uses a
                // previous location from GamesUtil instead. Exactly one of the two continuations
                // runs.
                locTask.ContinueWith(t =>
                {
                    var loc = GamesUtil.ReusePreviousLocation();
                    GamesUtil.SendHighScore (gameId, _GameScore, loc.Lat, loc.Lng);
                    RunOnUiThread(() => UpdateChallenge(loc.Lat, loc.Lng));
                }, TaskContinuationOptions.NotOnRanToCompletion);

            } else {
                // This branch is already on the UI thread, so UpdateChallenge is called directly.
                GamesUtil.SendHighScore (gameId, _GameScore, location.Lat, location.Lng);
                UpdateChallenge(location.Lat, location.Lng);
            }
        }

        // Invalid challenge or server error, opt-out, and expiry each show an alert, close the
        // activity through OnBackPressed and complete the progress source with false. The catch
        // repeats the close so the activity still leaves if the alert fails.
        public async void UpdateChallenge(double lat, double lng)
        {
            var result = await GamesUtil.UpdateChallenge (_GameScore, _ChallengeData, _Rejected, lat, lng);
            if (result == GamesUtil.UpdateChallengeResult.InvalidChallenge || result == GamesUtil.UpdateChallengeResult.ServerError) {
                try {
                    await PlatformTasks.AlertDialog (this, Vernacular.Catalog.GetString ("Server Error!", null), Vernacular.Catalog.GetString ("There was a problem continuing with this challenge. Please try again later!", "when there is a server problem when user tries to send/respond to a game challenge"));
                    OnBackPressed ();
                    _UpdatingChallengeProgress.TrySetResult (false);
                } catch (Exception ex) {
                    OnBackPressed ();
                    _UpdatingChallengeProgress.TrySetResult (false);
                }
                return;
            } else if (result == GamesUtil.UpdateChallengeResult.UserOptedOut) {
                try {
                    await PlatformTasks.AlertDialog (this, Vernacular.Catalog.GetString ("Oops!", null), Vernacular.Catalog.GetString ("This user has turned off challenges.", null));
                    OnBackPressed ();
                    _UpdatingChallengeProgress.TrySetResult (false);
                } catch (Exception ex) {
                    OnBackPressed ();
                    _UpdatingChallengeProgress.TrySetResult (false);
                }
                return;
            } else if (result == GamesUtil.UpdateChallengeResult.ExpiredChallenge) {
                try {
                    await PlatformTasks.AlertDialog (this, Vernacular.Catalog.GetString ("Oops!", null), Vernacular.Catalog.GetString ("This challenge has expired.", null));
                    OnBackPressed ();
                    _UpdatingChallengeProgress.TrySetResult (false);
                } catch (Exception ex) {
                    OnBackPressed ();
                    _UpdatingChallengeProgress.TrySetResult (false);
                }
                return;
            } 
            // Any result other than the three error kinds counts as success.
            _UpdatingChallengeProgress.TrySetResult (true);

            // CreatedNewChallenge leads to the sent screen and any other success to the completed
            // screen. IsDestroyed is checked because the await can finish after the activity has
            // gone.
            if (result == GamesUtil.UpdateChallengeResult.CreatedNewChallenge) {
                if (!IsDestroyed)
                    ShowFragment (TagChallengeSent);
            } else {
                if (!IsDestroyed)
                    ShowFragment (TagChallengeCompleted);
            }
        }

        // Builds the arguments from the current fields on every call. A new fragment receives them
        // as its Arguments, while an existing one merges them with PutAll, so a re-shown fragment
        // sees the latest score, opponent and challenge id.
        public void ShowFragment(string fragmentTag) {

            var args = new Bundle ();
            args.PutLong ("zaldaria.intent.extra.GAME_SCORE", _GameScore);
            args.PutString ("opponentId", _OpponentId);
            args.PutString ("encodedchallengeid", _EncodedChallengeId);

            Fragment frag = FragmentManager.FindFragmentByTag (fragmentTag);
            if (frag == null)
            {
                // Only the two tag constants are handled here.
                switch (fragmentTag)
                {
                    case TagChallengeCompleted:
                        frag = new ChallengeCompletedFragment ();
                        break;
                    case TagChallengeSent:
                        frag = new ChallengeSentFragment();
                        break;
                }
                frag.Arguments = args;
                FragmentManager.BeginTransaction().Add(Resource.Id.challenge_fragment_container, frag, fragmentTag).SetTransition (FragmentTransit.None).Commit();
            }
            else
            {
                frag.Arguments.PutAll (args);
                FragmentManager.BeginTransaction().SetTransition (FragmentTransit.None).Show(frag).Commit();
            }
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            switch (item.ItemId) {
            // The home or up button closes the activity without notifying the back-press
            // listeners.
            case global::Android.Resource.Id.Home:
                Finish ();
                return true;
            }
            return base.OnOptionsItemSelected (item);
        }

        public override void OnBackPressed ()
        {
            // Listeners are notified before Finish. The error paths in UpdateChallenge close the
            // activity through this method.
            InvokeOnBackPressedListeners();

            Finish();
        }
       
    }
}
