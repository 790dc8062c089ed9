/*
 * Shows a single ChallengeReceivedFragment, locked to portrait, for the challenge id carried in
 * the launching intent. On first creation the id is copied into the fragment's arguments. On
 * recreation the fragment the FragmentManager restored under the same tag is reused. Back, up and
 * the home button all end in NavigateBack, which finishes the activity with a slide-to-the-right
 * animation.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;

using Core;
using Core.Model;

namespace App.Droid
{
    [Activity(Label = "@string/loading_please_wait", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class ChallengeReceivedActivity : BaseSherlockActivity, Core.Html.IContextProvider
    {
        private const string FragmentChallengeReceived = "ChallengeReceived";
        private ChallengeReceivedFragment _Fragment;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            string cid = Intent.GetStringExtra("challengeid");

            Title = Vernacular.Catalog.GetString("Challenge Received");
            SetContentView(Resource.Layout.llListMessages);

            // Looking the fragment up by tag first keeps a recreated activity from adding a second
            // copy on top of the one the FragmentManager already restored.
            _Fragment = FragmentManager.FindFragmentByTag(FragmentChallengeReceived) as ChallengeReceivedFragment;
            if (_Fragment == null)
            {
                Android.OS.Bundle fragment_bundle = new Android.OS.Bundle();
                fragment_bundle.PutString("challengeid", cid);

                _Fragment = new ChallengeReceivedFragment();
                _Fragment.Arguments = fragment_bundle;
                FragmentManager.BeginTransaction().Add(Resource.Id.frag_holder, _Fragment, FragmentChallengeReceived).Commit();
            }
        }

        public override bool NavigateUpTo(Intent upIntent)
        {
            // Up navigation runs through OnBackPressed, so back-pressed listeners are notified and
            // the same exit animation is used instead of starting upIntent; returning true reports
            // it as handled.
            OnBackPressed();
            return true;
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                GA.TrackEvent(GA.Category.Navigation, GA.Action.ClickBack, GA.BackLabels.ExitWithOmletBack);
                // The home button calls NavigateBack directly, so unlike the back key it does not
                // notify back-pressed listeners.
                NavigateBack();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void NavigateBack()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        public override void OnBackPressed()
        {
            // Listeners run before NavigateBack calls Finish.
            InvokeOnBackPressedListeners();
            NavigateBack();
        }
    }
}
