/*
 * Hosts a NearbyGameChallengeFragment on a translucent, portrait-only screen and passes the
 * "ItemId" byte array to it. Back and up both run the back-pressed listeners, then finish the
 * activity with a slide-down animation.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Core;
using Android.Util;
using Android.Views;
using Core.Model;
using Android.Gms.Analytics;
using Android.Media;
using Gartevia;

namespace App.Droid
{
    [Activity(Label = "", LaunchMode = LaunchMode.SingleInstance, Theme="@style/Theme.AppCompat.Light.Translucent.NoTitleBar", ScreenOrientation=ScreenOrientation.Portrait)]
    public class NearbyGameChallengeActivity : BaseSherlockActivity, Core.Html.IContextProvider
    {
        const string FragmentGameChallenge = "NearbyGameChallenge";

        NearbyGameChallengeFragment _Fragment;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.Title = Vernacular.Catalog.GetString("Challenge");

            // Create the detail fragment and add it to the activity
            // using a fragment transaction.
            var id = this.Intent.GetByteArrayExtra("ItemId");

            // The saved-state bundle is reused as the fragment arguments; on first launch it is
            // null, so a new one is made.
            if (bundle == null)
            {
                bundle = new Bundle();
            }
            bundle.PutByteArray("ItemId", id);
            SetContentView(Resource.Layout.ActivityGameDetails);
            _Fragment = FragmentManager.FindFragmentByTag(FragmentGameChallenge) as NearbyGameChallengeFragment;
            // Only added when no fragment was restored under the tag.
            if (_Fragment == null)
            {
                _Fragment = new NearbyGameChallengeFragment();
                _Fragment.Arguments = bundle;
                FragmentManager.BeginTransaction().Add(Resource.Id.MainContent, _Fragment, FragmentGameChallenge).Commit();
            }
        }

        public override bool NavigateUpTo(Intent upIntent)
        {
            // Up goes through the same path as the back button.
            OnBackPressed();
            return true;
        }

        public void NavigateBack()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.nothing, Resource.Animation.signup_slide_down);
        }

        public override void OnBackPressed()
        {
            InvokeOnBackPressedListeners();
            NavigateBack();
        }
    }
}
