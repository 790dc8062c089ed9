/*
 * Hosts a GameDetailsFragment for the game whose id arrives in the "ItemId" extra, and titles the
 * activity with that game's name. Because the activity is single-instance, later intents arrive in
 * OnNewIntent. A different id swaps in a fresh fragment, while the same id either starts the game
 * (AutoPlay) or reloads scores. Back and up both depend on _HasBackStack: true finishes with a
 * slide-down, false opens the home activity on its games list.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Core;
using Android.Text.Method;
using Core.Model;
using Android.Graphics.Drawables;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Graphics;
using System.Linq;


namespace App.Droid
{
    [Activity(Label = "", LaunchMode = LaunchMode.SingleInstance, Theme = "@style/Theme.Styled.GrayTabs")]
    public class GameDetailsActivity : BaseSherlockActivity, Core.Html.IContextProvider
    {
        /// <summary>
        /// Tag used to find a fragment restored after recreation, so a second one is not added.
        /// </summary>
        public const string FragmentGameDetails = "GameDetails";

        GameDetailsFragment _Fragment;
        /// <summary>
        /// Read from the intent in OnCreate; OnNewIntent resets it to false, so after a new intent
        /// back leads to the games list.
        /// </summary>
        bool _HasBackStack;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.RequestedOrientation = ScreenOrientation.Portrait;

            // Create the detail fragment and add it to the activity
            // using a fragment transaction.
            var id = this.Intent.GetByteArrayExtra ("ItemId");
            var autoPlay = this.Intent.GetBooleanExtra ("AutoPlay", false);
            _HasBackStack = this.Intent.GetBooleanExtra("HasBackStack", false);
            var game = ElvoraDroidAppItemFactory.GetAppItem (id);
            this.Title = game.Name;

            // The saved-state bundle is reused as the fragment arguments; on first creation it is
            // null and a new one is made.
            if (bundle == null)
            {
                bundle = new Bundle();
            }
            bundle.PutBoolean("AutoPlay", autoPlay);
            bundle.PutByteArray ("ItemId", id);
            SetContentView(Resource.Layout.ActivityGameDetails);
            // Arguments are only attached when no fragment was restored under the tag.
            _Fragment = FragmentManager.FindFragmentByTag (FragmentGameDetails) as GameDetailsFragment;
            if (_Fragment == null) {
                _Fragment = new GameDetailsFragment ();
                _Fragment.Arguments = bundle;
                FragmentManager.BeginTransaction ().Add (Resource.Id.MainContent, _Fragment, FragmentGameDetails).Commit ();
            }
        }

        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            var id = intent.GetByteArrayExtra ("ItemId");
            var oldId = this.Intent.GetByteArrayExtra ("ItemId");
            var autoPlay = intent.GetBooleanExtra ("AutoPlay", false);
            Intent = intent;
            _HasBackStack = false;
            // Ids are compared by content: old {1,2} and new {1,2} keep the current fragment, new
            // {1,3} replaces it.
            if (id != null && (oldId == null || !id.SequenceEqual(oldId))) {
                var game = ElvoraDroidAppItemFactory.GetAppItem (id);
                this.Title = game.Name;
                var args = new Bundle();
                args.PutBoolean("AutoPlay", autoPlay);
                args.PutByteArray ("ItemId", id);
                _Fragment = new GameDetailsFragment ();
                _Fragment.Arguments = args;
                // Allows the commit even if the activity state has already been saved, where
                // Commit would throw.
                FragmentManager.BeginTransaction ().Replace (Resource.Id.MainContent, _Fragment, FragmentGameDetails).CommitAllowingStateLoss ();
            } else if (autoPlay) {
                _Fragment.PlayGame(null, null);
            } else {
                _Fragment.ReloadScores();
            }
        
        }

        /// <summary>
        /// Up navigation is routed through the same path as the back button.
        /// </summary>
        public override bool NavigateUpTo(Intent upIntent) {
            OnBackPressed ();
            return true;
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
			case Android.Resource.Id.Home:
				GA.TrackEvent(GA.Category.ACTION_BAR, GA.Action.UP_BUTTON_CLICK_159, GA.BackLabels.BACK);
				NavigateBack();
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

        public void NavigateBack()
        {
            if (_HasBackStack)
            {
                Exit();
            }
            else
            {
                BackToGamesList();
            }
        }

        public override void OnBackPressed()
        {
            // Registered back-pressed listeners run before the activity leaves.
            InvokeOnBackPressedListeners();
            if (_HasBackStack)
            {
                Exit();
            }
            else
            {
                BackToGamesList();
            }
        }

        void Exit()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.nothing, Resource.Animation.signup_slide_down);
        }

        void BackToGamesList()
        {
            // Opens the home activity with the ShowGames extra; this activity is not finished
            // here.
            Intent i = new Intent(this, OmletApp.GetHomeActivityType(this));
            i.PutExtra("ShowGames", true);
            i.SetAction(Intent.ActionMain);
            this.StartActivity(i);
            OverridePendingTransition(Resource.Animation.nothing, Resource.Animation.signup_slide_down);
        }
    }
}
