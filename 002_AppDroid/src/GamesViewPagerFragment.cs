/*
 * Shows a two-page swipeable games screen, with the game list at page 0 and challenges at page 1,
 * under a tab indicator, and covers it with a beta opt-in screen until the user joins.
 * OnCreateView wires the pager, adapter and indicator. It then reads GamesUtil's beta flag: if
 * set, it hides the beta screen and unlocks rotation; if not, it locks portrait and wires the join
 * button. Joining adds a home-screen shortcut, caches location and fades the beta screen out; only
 * when the fade ends is the opt-in recorded and the options menu rebuilt. Unread-challenge flags
 * in GamesUtil are cleared when page 1 is shown, and the event coordinator is told about challenge
 * changes.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.OS;

using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Support.V4.View;
using Android.Support.V13.App;

using Xamarin.Geolocation;

using Core;
using Core.Nearby;
using Core.Model;



namespace App.Droid
{
    public class GamesViewPagerFragment: ViewModelFragment
    {
        /// <summary>
        /// Set in OnCreateView. OnStart's use of _Pager relies on the view having been created
        /// first, and OnBackPressed checks _Indicator for null because it may run without a view.
        /// </summary>
        TabPageIndicator _Indicator;
        ViewPager _Pager;
        GamesPagerAdapter _Adapter;

        ViewGroup _BetaScreen;
        ImageView _MenuProfileImageView;
        ImageView _MenuProfileRedDot;
        /// <summary>
        /// One interpolator is shared by every fade animation the join button creates.
        /// </summary>
        readonly IInterpolator _AccelerateDecelerateInterpolator = new AccelerateDecelerateInterpolator ();

        Geolocator _Geolocator;
        public const int DEFAULT_TIMEOUT = 6000;
        public const int DEFAULT_ACCURACY = 10;

        public GamesViewPagerFragment ()
            : base ()
        {

        }

        public override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            // Without this, OnCreateOptionsMenu is never called for this fragment.
            SetHasOptionsMenu (true);
        }

        public override void OnResume ()
        {
            base.OnResume ();

            // Rebuilds the menu on each resume so it matches the current beta flag;
            // OnCreateOptionsMenu adds items only for opted-in users.
            Activity.InvalidateOptionsMenu ();

            if (GamesUtil.IsGameBetaOptedIn) {
                GamesUtil.CacheLocationIfNeeded (this, true);
            } 
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var fragView = inflater.Inflate (Resource.Layout.GenericFragmentWithViewPagerIndicatorLayout, null);

            _Pager = fragView.FindViewById<ViewPager> (Resource.Id.view_pager);
            // The pager's view id is passed so the adapter can build the same tags the pager
            // adapter uses and reuse fragments that were already restored.
            _Adapter = new GamesPagerAdapter (this, _Pager.Id);
            _Pager.Adapter = _Adapter;

            _Indicator =  fragView.FindViewById <TabPageIndicator> (Resource.Id.indicator);
            _Indicator.SetViewPager (_Pager);

            _Indicator.PageSelected+=delegate(object sender, PageSelectedEventArgs args) {
                // Page 1 is the challenges list. The unread flag is cleared and the coordinator
                // notified only once, while the flag is still set.
                if (args.Position == 1) {
                    // User has seen records
                    GA.TrackEvent (GA.Category.GameUI, GA.Action.RecordsListView);

                    if (GamesUtil.IsUnreadChallenges) {
                        GamesUtil.SetUnreadChallenges (false);
                        Core.App.AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated (null);
                    }
                }
            };

            _BetaScreen = fragView.FindViewById<RelativeLayout> (Resource.Id.BetaScreen);

            var prefs = AppPreferences.Load ();

            if (GamesUtil.IsGameBetaOptedIn) {
                _BetaScreen.Visibility = ViewStates.Gone;
                Activity.RequestedOrientation = ScreenOrientation.FullUser;

                if (GamesUtil.IsOptedIn) {
                    // The value returned by OptInToGaming is handed to
                    // ExceptionSupport.IgnoreExceptions and is not awaited.
                    ExceptionSupport.IgnoreExceptions (GamesUtil.OptInToGaming (true, true), true);
                }
            } else {
                // Portrait stays locked while the beta screen is showing; it becomes FullUser once
                // the user joins.
                Activity.RequestedOrientation = ScreenOrientation.Portrait;

                var promofont = Typeface.CreateFromAsset (Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
                var warningTopText = fragView.FindViewById<TextView> (Resource.Id.WarningTopText);
                warningTopText.Text = Vernacular.Catalog.GetString ("NOTICE:");

                var warningTwoText = fragView.FindViewById<TextView> (Resource.Id.SecondLine);
                warningTwoText.Text = Vernacular.Catalog.GetString ("This is a beta version, which means data may be reset every now and then.");

                var locationDialog = fragView.FindViewById<TextView> (Resource.Id.LocationDialog);
                locationDialog.Text = Vernacular.Catalog.GetString ("Elvora will use your location to find you nearby gamers.");

                var shortcutDialog = fragView.FindViewById<TextView> (Resource.Id.ShortcutDialog);
                shortcutDialog.Text = Vernacular.Catalog.GetString ("Elvora will create a shortcut on your home screen.");

                var joinEarlyAccessButton = fragView.FindViewById<Button> (Resource.Id.SplashScreenButton);
                joinEarlyAccessButton.Text = Vernacular.Catalog.GetString ("Join the Elvora Games Beta");
                joinEarlyAccessButton.Typeface = promofont;
                // The shortcut and the location request happen right away on the click, but every
                // state change waits for the end of the 500 ms fade, so the screen stays visible
                // and usable until it has fully faded.
                joinEarlyAccessButton.Click += delegate {
                    AddShortcut ();
                    GamesUtil.CacheLocationIfNeeded (this, true);
                    var fadeOutAnim = new AlphaAnimation (1.0f, 0.0f);
                    fadeOutAnim.Duration = 500;
                    fadeOutAnim.Interpolator = _AccelerateDecelerateInterpolator;
                    fadeOutAnim.AnimationEnd += (s, ea) => {
                        _BetaScreen.Visibility = ViewStates.Gone;
                        GamesUtil.OptInToGamesBeta();
                        ExceptionSupport.IgnoreExceptions (GamesUtil.OptInToGaming (true, true), true);
                        GA.TrackEvent (GA.Category.GameUI, GA.Action.JoinGamesBeta);
                        // This must come after OptInToGamesBeta so that the rebuilt menu sees the
                        // opted-in flag and inflates the games menu with the profile item.
                        Activity.InvalidateOptionsMenu ();
                        Activity.RequestedOrientation = ScreenOrientation.FullUser;
                    };
                    _BetaScreen.StartAnimation (fadeOutAnim); 
                };
            }
            return fragView;
        }

        /// <summary>
        /// Builds a launcher intent for the launch activity, with ShowGames set to true. It is
        /// wrapped in the launcher's INSTALL_SHORTCUT broadcast together with a name and an icon,
        /// and "duplicate" set to false asks the launcher not to add a second copy.
        /// </summary>
        void AddShortcut ()
        {
            var shortcutIntent = new Intent (Activity, typeof(OmletLaunchActivity));
            shortcutIntent.PutExtra ("ShowGames", true);
            shortcutIntent.SetAction ("android.intent.action.MAIN");

            var iconRes = Intent.ShortcutIconResource.FromContext (Activity, Resource.Drawable.CaptainSplashScreen);

            var intent = new Intent ();
            intent.PutExtra (Intent.ExtraShortcutIntent, shortcutIntent);
            intent.PutExtra (Intent.ExtraShortcutName, "Elvora Arcade");
            intent.PutExtra (Intent.ExtraShortcutIconResource, iconRes);
            intent.PutExtra ("duplicate", false);
            intent.SetAction ("com.android.launcher.action.INSTALL_SHORTCUT");

            Activity.SendBroadcast (intent);
        }

        /// <summary>
        /// When the sidebar flag is set, it is cleared first. The pager jumps to challenges without
        /// animation only if there are unread challenges, and the coordinator is notified in either
        /// case.
        /// </summary>
        public override void OnStart ()
        {
            base.OnStart ();

            // Tapped on a notification
            if (GamesUtil.IsSidebarChallenges) {
                GamesUtil.SetSidebarChallenges (false);  
                if (GamesUtil.IsUnreadChallenges) {
                    _Pager.SetCurrentItem (1, false);
                    GamesUtil.SetUnreadChallenges (false);
                }

                Core.App.AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated (null);
            }
        }

        public override void OnViewCreated (View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);
        }

        public override void OnDestroyView ()
        {
            base.OnDestroyView ();
        }

        /// <summary>
        /// Items are added only for opted-in users, so users who have not joined see no games menu.
        /// </summary>
        public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
        {
            var prefs = AppPreferences.Load ();
            if (GamesUtil.IsGameBetaOptedIn) {
                inflater.Inflate (Resource.Menu.GamesMenu, menu);
                var item = menu.FindItem (Resource.Id.sortMenuProfile);
                // An action view receives its own clicks instead of going through
                // OnOptionsItemSelected. That is why the image below gets its own handler, which
                // opens the same profile screen.
                item.SetActionView (Resource.Layout.ActionBarProfileIcon);
                var actionView = item.ActionView;
                _MenuProfileImageView = actionView.FindViewById <ImageView> (Resource.Id.ProfileButton);
                _MenuProfileRedDot = actionView.FindViewById <ImageView> (Resource.Id.ProfileButtonRedDot);

                if (GamesUtil.IsUnreadCompletedChallenges) {
                    // The red dot marks unread completed challenges. Invisible, rather than Gone,
                    // keeps its space in the icon layout.
                    _MenuProfileRedDot.Visibility = ViewStates.Visible;
                } else {
                    _MenuProfileRedDot.Visibility = ViewStates.Invisible;
                }

                _MenuProfileImageView.Click += ProfileButtonClicked;
            }

            base.OnCreateOptionsMenu (menu, inflater);
        }

        void ProfileButtonClicked (object sender, EventArgs eventArgs)
        {
            var myProfileGamerIntent = new Intent (Activity, typeof(MyGamerProfileActivity));
            StartActivity (myProfileGamerIntent);
            // The profile screen slides in from the bottom while the current screen stays still.
            Activity.OverridePendingTransition (Resource.Animation.animate_in_from_bottom,
                Resource.Animation.anim_not_move);
        }

        public override void OnDestroyOptionsMenu ()
        {
            base.OnDestroyOptionsMenu ();
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            switch (item.ItemId) {
            case Resource.Id.sortMenuProfile:
                var myProfileGamerIntent = new Intent (Activity, typeof(MyGamerProfileActivity));
                StartActivity (myProfileGamerIntent);
                Activity.OverridePendingTransition (Resource.Animation.animate_in_from_bottom,
                    Resource.Animation.anim_not_move);
                return true;
            }
            return base.OnOptionsItemSelected (item);
        }

        /// <summary>
        /// Only records which page was showing, 0 for games and 1 for challenges; it does not
        /// consume the back press or change pages.
        /// </summary>
        public override void OnBackPressed ()
        {
            if (_Indicator != null) {
                if (_Indicator.CurrentItem == 0) {
                    GA.TrackEvent (GA.Category.GameUI, GA.Action.GameListBackButton, GA.BackLabels.BackButton);
                } else if (_Indicator.CurrentItem == 1) {
                    GA.TrackEvent (GA.Category.GameUI, GA.Action.ChallengeListBackButton, GA.BackLabels.BackButton);
                }
            }
        }

        /// <summary>
        /// Holds a fixed pair of fragments, built once in the constructor; Count is always 2.
        /// </summary>
        class GamesPagerAdapter : FragmentPagerAdapter, DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces.IIconPageAdapter
        {
            FragmentManager _FragmentManager;
            Fragment[] _Fragments;

            /// <summary>
            /// After a configuration change the child fragment manager has already restored the
            /// pages under their pager tags. Looking them up first reuses them and avoids stacking
            /// duplicates; new pages get their own copy of the parent's arguments, or an empty
            /// bundle.
            /// </summary>
            public GamesPagerAdapter (ViewModelFragment parent, int containerViewId) : base (parent.ChildFragmentManager)
            {
                _FragmentManager = parent.ChildFragmentManager;

                _Fragments = new Fragment[2];
                var args = parent.Arguments ?? new Bundle ();

                var gameListFragName = MakeFragmentName (containerViewId, 0);
                var gameListFragment = _FragmentManager.FindFragmentByTag (gameListFragName) as GamesListFragment;
                if (gameListFragment == null) {
                    gameListFragment = new GamesListFragment();
                    gameListFragment.Arguments = new Bundle (args);
                }

                var challengeListFragName = MakeFragmentName (containerViewId, 1);
                var challengeListFragment = _FragmentManager.FindFragmentByTag (challengeListFragName) as ChallengesListFragment;
                if (challengeListFragment == null) {
                    challengeListFragment = new ChallengesListFragment();
                    challengeListFragment.Arguments = new Bundle (args);
                }

                _Fragments [0] = gameListFragment;
                _Fragments [1] = challengeListFragment;
            }

            public override int Count {
                get { return _Fragments.Length; }
            }

            /// <summary>
            /// Returns the prebuilt instance. A position outside 0 to 1 throws from the array
            /// index.
            /// </summary>
            public override Fragment GetItem (int position)
            {
                return _Fragments [position];
            }

            /// <summary>
            /// Gives the indicator's icon for each page; any index other than 0 or 1 throws.
            /// </summary>
            public int GetIconResId (int index)
            { 
                switch (index) {
                case 0:
                    return Resource.Drawable.GamingListIndicatorIcon;
                case 1:
                    return Resource.Drawable.ChallengeIndicatorIcon;
                default:
                    throw new InvalidProgramException ("You coded real bad exception");
                }
            }

            /// <summary>
            /// Gives the localized tab titles; any other position throws.
            /// </summary>
            public override Java.Lang.ICharSequence GetPageTitleFormatted (int position)
            {
                switch (position) {
                case 0:
                    return new Java.Lang.String (Vernacular.Catalog.GetString ("GAME LIST"));
                case 1:
                    return new Java.Lang.String (Vernacular.Catalog.GetString ("CHALLENGES"));
                default:
                    throw new InvalidProgramException ("You coded totes bad exception");
                }
            }

            /// <summary>
            /// Matches the tag format the pager adapter uses for its fragments. For example, view
            /// id 42 and index 1 give "android:switcher:42:1".
            /// </summary>
            static string MakeFragmentName (int viewId, int index)
            {
                return string.Format ("android:switcher:{0}:{1}", viewId, index);
            }
        }
    }
}
