/*
 * Shows the signed-in user's gamer profile: a header with name, thumbnail and win count above a
 * two-page ViewPager whose tab indicator switches between best scores (page 0) and challenge
 * history (page 1). The pager adapter and indicator are attached in a posted callback after the
 * view is laid out, and switching pages copies the scroll listener state from the page being left
 * into the page shown. A CancellationTokenSource created in OnCreate is cancelled in OnDestroyView
 * to stop a pending thumbnail load, and the bitmap tracker is started and stopped with the
 * fragment. The profile button either goes back or opens the personal profile, depending on how
 * this fragment was opened.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Graphics;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Core;

namespace App.Droid
{
    public class MyGamerProfileFragment : ViewModelFragment
    {
        private OmletBitmapTracker _Tracker;
        private bool _GameProfile;
        private MyGamerProfileViewModel _MyGamerProfileViewModel;
        System.Threading.CancellationTokenSource _CancellationSource;
        private ImageView _ThumbnailView;
        private OmletBitmapLoader.CachedBitmap _ThumbnailImage;
        private TabPageIndicator _Indicator;
        private ViewPager _Pager;
        private ImageView _Btn_Profile;
        private RelativeLayout _ProfileRegion;
        private ProfilePagerAdapter _Adapter;
        private Typeface _TypeFace;

        public GamerBestScoresFragment BestScoresFragment
        {
            // Returns null when the adapter is not yet created or when page 0 is not a
            // GamerBestScoresFragment.
            get { return _Adapter == null ? null : _Adapter.GetItem(0) as GamerBestScoresFragment; }
        }

        public ChallengesHistoryFragment HistoryFragment
        {
            get { return _Adapter == null ? null : _Adapter.GetItem(1) as ChallengesHistoryFragment; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _Tracker = new OmletBitmapTracker();
            // Arguments must be set before OnCreate, or this call throws; the flag is true when
            // the fragment was opened from the personal profile.
            _GameProfile = Arguments.GetBoolean("From.PersonalProfile");
            _CancellationSource = new System.Threading.CancellationTokenSource();
            _MyGamerProfileViewModel = new MyGamerProfileViewModel();
            _TypeFace = Android.Graphics.Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
        }

        const string ExtraFragmentStatus = "ExtraFragmentStatus";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.gamer_home, null);

            var backBtn = view.FindViewById<FrameLayout>(Resource.Id.backBtn);

            _Btn_Profile = view.FindViewById<ImageView>(Resource.Id.btn_profile);
            _Btn_Profile.Click += PersonalProfileBtnClick;

            var userName = view.FindViewById<TextView>(Resource.Id.userName);
            userName.Text = _MyGamerProfileViewModel.Name;


            _ThumbnailView = view.FindViewById(Resource.Id.ProfileView) as ImageView;


            // Both loads are async void and not awaited, so the view is returned before they
            // finish; _ThumbnailView must be assigned first because LoadThumbnail uses it after
            // its await.
            UpdateScore();
            LoadThumbnail();

            _Pager = view.FindViewById<ViewPager>(Resource.Id.ProfilePager);
            _Adapter = new ProfilePagerAdapter(this, _MyGamerProfileViewModel, _Pager.Id);
           

            _Indicator = view.FindViewById<TabPageIndicator>(Resource.Id.ProfileIndicator);
            _Indicator.PageSelected += (sender, args) =>
                {
                    var activity = Activity as HomeActivityPhone;
                    // The sliding menu takes swipes only on the first page, leaving horizontal
                    // swipes on page 1 to the pager.
                    if (activity != null)
                        activity.SlidingMenu.SlidingEnabled = args.Position == 0;

                    if (args.Position == 0)
                    {
                        GA.TrackEvent(GA.Category.GameProfile, GA.Action.ActionGameStatsScreen);
                        // Page 0 receives the scroll state left by the history page, so both pages
                        // show the header at the same offset.
                        GameProfileScrollListener.GameProfileState state = HistoryFragment._GameProfileScrollListener.MyGameProfileState;

                        BestScoresFragment._GameProfileScrollListener.RestoreState(state);
                    }
                    else if (args.Position == 1)
                    {
                        GA.TrackEvent(GA.Category.GameProfile, GA.Action.ActionChallengesScreen);
                        GameProfileScrollListener.GameProfileState state = BestScoresFragment._GameProfileScrollListener.MyGameProfileState;

                        HistoryFragment._GameProfileScrollListener.RestoreState(state);
                    }

                };


            _ProfileRegion = view.FindViewById<RelativeLayout>(Resource.Id.profile_region);


            DisplayMetrics displaymetrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(displaymetrics);

            var ProfileRegionWidth = displaymetrics.WidthPixels;

            // Phones get a square header as tall as the screen is wide; tablets use two thirds of
            // the height, e.g. a 1200-pixel-tall screen gives an 800-pixel header.
            if (OmletApp.IsTablet)
                ProfileRegionWidth = displaymetrics.HeightPixels * 2 / 3;

            var regionParams = _ProfileRegion.LayoutParameters;
            regionParams.Height = ProfileRegionWidth;
            _ProfileRegion.LayoutParameters = regionParams;


            var _Shadow = view.FindViewById<CoordinatedHeader>(Resource.Id.shadow);
            // The indicator stays hidden until the posted callback has attached the pager, so no
            // empty tab strip is shown.
            _Indicator.Visibility = ViewStates.Gone;

            view.Post(() =>
                {
                    _Pager.Adapter = _Adapter;
                    _Indicator.SetViewPager(_Pager);
                    _Indicator.Visibility = ViewStates.Visible;
                    // The indicator's height is only known after layout, which is why this runs in
                    // Post; e.g. a 1080-pixel header and a 96-pixel indicator store 1176.
                    _Shadow.storeCoordinate(0, ProfileRegionWidth + _Indicator.Height);
                });

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();

            if (GamesUtil.IsUnreadCompletedChallenges)
            {
                // Posted like the pager setup in OnCreateView, since the indicator has no pager to
                // switch until that callback runs; clearing the flag makes the jump to history
                // happen only once.
                View.Post(() => _Indicator.CurrentItem = 1);
                GamesUtil.SetUnreadCompletedChallenges(false);
            }            
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            _Btn_Profile.Click -= PersonalProfileBtnClick;
            _Tracker.OnDestroyView();

            // Cancelling stops a thumbnail load still in progress; the source is not recreated
            // here.
            _CancellationSource.Cancel();
            base.OnDestroyView();
        }

        public void RemoveChildFragment()
        {
            // Runs only below API 17; the loop covers the adapter's two pages by the tag
            // MakeFragmentName builds for each position, skipping fragments already detached or
            // being removed.
            if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr1)
            {
                for (int i = 0; i < 2; ++i)
                {
                    var tag = ProfilePagerAdapter.MakeFragmentName(_Pager.Id, i);

                    var fragment = Activity.FragmentManager.FindFragmentByTag(tag);
                    if (fragment != null && !fragment.IsDetached && !fragment.IsRemoving)
                    {
                        Activity.FragmentManager.BeginTransaction().Remove(fragment).Commit();
                    }
                }                
            }
        }

        private void PersonalProfileBtnClick(object sender, EventArgs e)
        {
            // Opened from the personal profile, the button goes back to it instead of stacking a
            // new personal profile on top.
            if (_GameProfile)
            {
                Activity.OnBackPressed();
                return;
            }

            GA.TrackEvent(GA.Category.GameProfile, GA.Action.ButtonPersonalProfile);
            var intent = new Intent(Activity, typeof(PersonalProfileActivity));
            // This flag is the counterpart of "From.PersonalProfile" read in OnCreate, letting the
            // personal profile send the user back here the same way.
            intent.PutExtra("From.GameProfile", true);
            Activity.StartActivity(intent);

            Activity.OverridePendingTransition(Resource.Animation.fragment_slide_left_enter, Resource.Animation.fragment_slide_left_exit);
        }

        public async void UpdateScore()
        {
            // The destroyed check happens only before the await; a null result leaves the previous
            // win count in place.
            if (IsDestroyed)
                return;

            var gameStats = await GamesUtil.GetGameStats(AppSupport.Shared.MyAccount, null);
            if (gameStats != null)
            {
                _MyGamerProfileViewModel.WinCount = gameStats.Won;
            }
        }

        async void LoadThumbnail()
        {
            try
            {
                var bitmap = await OmletBitmapLoader.GetProfileBitmapAsync(Activity, _MyGamerProfileViewModel.ThumbnailHash, 0, _CancellationSource.Token);

                // The old cached bitmap's reference is released before the new one replaces it, so
                // the fragment holds at most one reference at a time.
                if (_ThumbnailImage != null)
                    _ThumbnailImage.ReleaseReference();
                
                _ThumbnailImage = bitmap;

                _ThumbnailView.SetImageBitmap(_ThumbnailImage.Bitmap);
            }
            catch (Exception)
            {
                return;
            }
        }

        public override void OnBackPressed()
        {
            // Only records the hardware back press for analytics; navigation is left to the
            // caller.
            GA.TrackEvent(GA.Category.GameProfile, GA.Action.ActionBack, GA.BackLabels.Hardware);
        }
    }
}
