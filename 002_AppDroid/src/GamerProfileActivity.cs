/*
 * Shows a GamerProfileFragment for the gamer id in the "gamerid" extra, in portrait, reusing the
 * ActivityGameDetails layout. The back button, the up button and NavigateUpTo all end in
 * NavigateBack, which finishes the activity with a slide-down animation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Core;
using Android.OS;
using Core.Model;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;
using Android.Media;

namespace App.Droid
{
    [Activity (Label = "", LaunchMode=LaunchMode.SingleInstance, Theme="@style/Theme.Styled.Actionbar.OverlayTransparent")]
    public class GamerProfileActivity : BaseSherlockActivity, Core.Html.IContextProvider
    {
        const string FragmentProfileDetails = "ProfileDetails";
        public const string ParameterFromUserProfile = "From.UserProfile";
        public const string ExtraGamerId = "gamerid";

        GamerProfileFragment _Fragment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var gamerId = Intent.GetStringExtra(ExtraGamerId);
           
            SetContentView(Resource.Layout.ActivityGameDetails);

            // A fragment restored under the tag is reused, so recreation does not add a second
            // one.
            _Fragment = FragmentManager.FindFragmentByTag(FragmentProfileDetails) as GamerProfileFragment;


            if(OmletApp.IsTablet){
                RequestedOrientation = ScreenOrientation.Portrait;
            }else{
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            if (_Fragment == null)
            {
                // Copies all intent extras into the arguments so the fragment sees each of them;
                // without extras the gamer id is null.
                var b = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                b.PutString(ExtraGamerId, gamerId);
                _Fragment = new GamerProfileFragment();
                _Fragment.Arguments = b;
                FragmentManager.BeginTransaction().Add(Resource.Id.MainContent, _Fragment, FragmentProfileDetails).Commit();
            }

        }

        

        public override bool NavigateUpTo(Intent upIntent)
        {            
            OnBackPressed();
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    GA.TrackEvent(GA.Category.ACTION_BAR, GA.Action.UP_BUTTON_CLICK_193, GA.BackLabels.BACK);
                    NavigateBack();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void NavigateBack()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.nothing, Resource.Animation.signup_slide_down);
        }

        public override void OnBackPressed()
        {
            // Back-pressed listeners run before the activity finishes.
            InvokeOnBackPressedListeners();
            NavigateBack();
        }
    }


}
