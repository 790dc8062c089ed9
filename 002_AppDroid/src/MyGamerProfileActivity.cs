/*
 * Hosts the gamer profile screen as one fragment inside a portrait activity and routes every way
 * out through a single finish-with-slide step. OnCreate reuses the fragment that the fragment
 * manager already holds under a fixed tag, or creates one seeded with the launching intent's
 * extras. The action bar Home item, NavigateUpTo and the back key all end in NavigateBack. Back
 * presses first notify the registered back listeners.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Core;
using Core.Html;
using Vernacular;

namespace App.Droid
{
    [Activity(Label = "", LaunchMode = Android.Content.PM.LaunchMode.SingleTask, Theme = "@style/Theme.Styled.Actionbar.OverlayTransparent")]
    public class MyGamerProfileActivity : BaseSherlockActivity, IContextProvider
    {
        const string FragmentProfileDetails = "MyGamerProfileActivity";
        public const string ParameterFromPersonalProfile = "From.PersonalProfile";
		MyGamerProfileFragment _Fragment;
        protected override
        void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
			this.Title = Catalog.GetString ("My Game Profile");
            SetContentView(Resource.Layout.Activity_Fragment);


			// Looking the fragment up by tag first lets a recreated activity reuse the instance
			// the fragment manager restored, instead of stacking a second copy over it.
			_Fragment = FragmentManager.FindFragmentByTag (FragmentProfileDetails) as MyGamerProfileFragment;

            if (OmletApp.IsTablet)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            if (_Fragment==null)
            {
                // The extras are copied into a new Bundle so the fragment gets its own arguments.
                // An intent without extras still yields an empty, non-null Bundle.
                var fragmentArguments = this.Intent.Extras != null ? new Bundle(this.Intent.Extras) : new Bundle();
                _Fragment = new MyGamerProfileFragment();
                _Fragment.Arguments = fragmentArguments;
                FragmentManager.BeginTransaction()
                    .Add(Resource.Id.frame_content, _Fragment, FragmentProfileDetails)
                    .Commit();
            }

        }
        #region Hook Action bar buttons to activity superclass menu
        /// <summary>
        /// Up navigation is sent to the back path, so it finishes this activity rather than
        /// starting the parent named by upIntent.
        /// </summary>
        public override bool NavigateUpTo(Intent upIntent)
        {
            this.OnBackPressed();
            return true;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // The analytics event is sent before NavigateBack, while the activity is still
                    // running.
                    GA.TrackEvent(GA.Category.MyGameProfile, GA.Action.RtToActRPG, GA.BackLabels.FromProfile);
                    this.NavigateBack();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public void NavigateBack()
        {
            Finish();
            // The slide animation is set right after Finish, since the override only applies to
            // the transition that was just started.
            OverridePendingTransition(Resource.Animation.RightSlideIn, Resource.Animation.RightSlideOut);
        }
        public override void OnBackPressed()
        {
            // Listeners are invoked before the activity finishes. The base back handling is not
            // called, so NavigateBack alone closes the screen.
            InvokeOnBackPressedListeners();
            NavigateBack();
        }
        #endregion

    }
}
