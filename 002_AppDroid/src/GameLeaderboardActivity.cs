/*
 * Handles the HIGH_SCORE intent action by showing a GameLeaderboardFragment built from the score
 * token and score in the intent. It first requires an existing database and an identified user,
 * and if any check fails it forwards to SignupActivity and finishes. With single-task launch,
 * repeated score intents arrive in OnNewIntent, which replaces the fragment with one built from
 * the new intent.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Core;
using Android.OS;
using Android.Views;
using Core.Model;

namespace App.Droid
{
    [IntentFilter(new[] { "zaldaria.intent.action.HIGH_SCORE" }, Categories = new[] { Intent.CategoryDefault })]
    [Activity(Label = "@string/loading_please_wait", LaunchMode = LaunchMode.SingleTask)]
    public class GameLeaderboardActivity : BaseSherlockActivity
    {
        const string TagLeaderboard = "leaderboard";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Loading please wait...");
            // Any of the three checks failing sends the user to sign-up.
            if (!DatabaseHelpers.DatabaseExists || !AppSupport.Shared.HasIdentifiedUser || !AppSupport.Shared.HasIdentifiedUserUncached)
            {
                Intent intent = new Intent(this, typeof(SignupActivity));
                // QuitAfterFirstIdentity is passed on only when it was set on this intent.
                if (Intent.GetBooleanExtra("QuitAfterFirstIdentity", false))
                {
                    intent.PutExtra("QuitAfterFirstIdentity", true);
                }
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.signup_slide_up, Resource.Animation.nothing);
                Finish();
                // Returning here skips the layout and fragment setup for an activity that is
                // finishing.
                return;
            }
            
            if (OmletApp.IsTablet) {
                RequestedOrientation = ScreenOrientation.Portrait;
            } else {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            ActionBar.Hide ();
            SetContentView(Resource.Layout.PullableViewPagerList);

            var frag = FragmentManager.FindFragmentByTag (TagLeaderboard);
            // A fragment restored under the tag is kept; only a missing one is created from the
            // intent.
            if (frag == null) {
                frag = LeaderboardFragmentFor (Intent);
                FragmentManager
                .BeginTransaction ()
                    .Add (Resource.Id.MainContent, frag, TagLeaderboard)
                    .Commit ();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Stored so later reads of Intent see the newest intent.
            Intent = intent;
            FragmentManager
            .BeginTransaction ()
                .Replace (Resource.Id.MainContent, LeaderboardFragmentFor (intent), TagLeaderboard)
                .CommitAllowingStateLoss ();
        }

        // The leaderboard of the score token and score the intent carries.
        static GameLeaderboardFragment LeaderboardFragmentFor (Intent intent)
        {
            var bles = new Bundle ();
            // A missing token gives null, and a missing score gives 0.
            bles.PutString ("token", intent.GetStringExtra("zaldaria.intent.extra.HIGH_SCORE_TOKEN"));
            bles.PutLong ("score", intent.GetLongExtra("zaldaria.intent.extra.GAME_SCORE", 0));
            var frag = new GameLeaderboardFragment ();
            frag.Arguments = bles;
            return frag;
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            switch (item.ItemId) {
            case Android.Resource.Id.Home:
                // Up simply finishes this activity.
                Finish ();
                return true;
            }

            return base.OnOptionsItemSelected (item);
        }
    }
}
