/*
 * Runs the main phone screen: a content area whose fragment is swapped between chats, games,
 * challenges and other screens, with a left sidebar and a right favourites panel held in a
 * SlidingMenu attached to the window. OnCreate builds the action bar, the menus and the three
 * tagged fragments. OnCreate and OnNewIntent read intent extras into one-shot flags, which
 * OnResume passes to ShowScreen. After creation, ShowScreen replaces the content fragment and
 * records _ActiveScreen, which then drives the sliding mode, orientation, action bar style,
 * options menu and saved state. Sidebar, favourites and hotspot callbacks open FeedActivity, first
 * creating a direct chat when the user confirms.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using System.Threading.Tasks;
using Android.Support.V4.App;

using Android.Views.InputMethods;
using Java.Lang;
using Core.App;
using Core;
using ZXing.Mobile;

namespace App.Droid
{
    /// <summary>
    /// SingleTask keeps one instance in its task, so later launches arrive through OnNewIntent
    /// instead of OnCreate. AdjustPan pans the window for the soft keyboard instead of resizing it.
    /// </summary>
    [Activity (
        Label = "@string/app_name",
        LaunchMode=Android.Content.PM.LaunchMode.SingleTask,
        Exported = true,
        WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateUnchanged,
        Theme = "@style/Theme.Styled.Actionbar.OverlayTransparent"
    )]

    public class HomeActivityPhone : BaseSherlockActivity, FeedListFragment.IFeedListHandler, FavoritesFragment.IFavoritesHandler, SidebarFragment.ISidebarHandler, GroupHotspotsFragment.IHotspotHandler, Core.IUserProfileContext, IOmletHamburgerBack, Core.Screens.BadgesHtmlProvider.INativeBinding
    {
        /// <summary>
        /// Hamburger image in the custom action bar view; MenuButtonClicked is attached in OnCreate
        /// and detached in OnDestroy.
        /// </summary>
        private View _MenuButton;
        /// <summary>
        /// Created in OnCreate and disposed in OnDestroy; its IsMenuShowing and
        /// IsSecondaryMenuShowing values drive back handling and saved state.
        /// </summary>
        private Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu _SlidingMenu;

        /// <summary>
        /// Spacer under the overlay action bar, hidden by UpdateActionBar on the transparent game
        /// screens so content can draw under the bar.
        /// </summary>
        private View _ActionbarPadding;

        /// <summary>
        /// Screen currently in home_content, changed only by ShowScreen and OnRestoreInstanceState;
        /// orientation, action bar, sliding mode and the options menu are all derived from it.
        /// </summary>
        private SidebarFragment.ScreenType _ActiveScreen = SidebarFragment.ScreenType.Chats;
        private SidebarFragment _SidebarFragment;

        private FavoritesFragment _FavoritesFragment;

        private Core.UserProfileViewModel _ViewModel;

        private ImageView _MenuRedDot;

        /// <summary>
        /// One-shot requests set from intent extras (or, for chats, the notification extra) and
        /// cleared by OnResume once passed to ShowScreen.
        /// </summary>
        private bool _ShowGames, _ShowChallenges, _ShowSettings, _ShowChats;

        private static bool _AnnoyedUser;
        /// <summary>
        /// Static, so the out-of-space alert is shown at most once per process even when the
        /// activity is recreated.
        /// </summary>
        private static bool _AnnoyedUserForOutOfSpace;
        /// <summary>
        /// Null until the first-run preference has been read; after that it caches the value so
        /// later menu closes skip the preference lookup.
        /// </summary>
        private bool? _FirstTime;

        /// <summary>
        /// Raised by MenuButtonClicked before the sliding menu toggles; OnStop logs a warning if a
        /// subscriber is still attached.
        /// </summary>
        public event OmletHamburgerPressedHandler OnOmletHamburgerPressedListener;

        public Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu SlidingMenu
        {
            get { return _SlidingMenu; }
        }

        /// <summary>
        /// Tags let OnCreate find fragments that the FragmentManager restored after recreation
        /// instead of adding duplicates; TagContent always names whatever fragment is in
        /// home_content.
        /// </summary>
        const string TagMenu = "1";
        const string TagContent = "2";

        const string TagSecondaryMenu = "3";

        /// <summary>
        /// Bundle keys written by OnSaveInstanceState and read back by OnRestoreInstanceState.
        /// </summary>
        const string ExtraActiveScreen = "screen";
        const string ExtraMenuOpen = "menu";
        const string ExtraSecondaryMenuOpen = "sec";

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Omlet Chat");

            SetContentView(Resource.Layout.home);

            _ActionbarPadding = FindViewById(Resource.Id.home_actionbarPadding);

            // Each flag is read and then removed from the intent so a later recreation with the
            // same intent does not open the screen again.
            _ShowGames = Intent.GetBooleanExtra("ShowGames", false);
            Intent.RemoveExtra("ShowGames");
            _ShowChallenges = Intent.GetBooleanExtra("ShowChallenges", false);
            Intent.RemoveExtra("ShowChallenges");
            _ShowSettings = Intent.GetBooleanExtra("ShowSettings", false);
            Intent.RemoveExtra("ShowSettings");

            Core.GamesUtil.ShouldShowTutorial = Intent.GetBooleanExtra("KEY_SHOULD_SHOW_GAME_TUTORIAL", false);

            ActionBar.SetCustomView(Resource.Layout.chats_actionbar_customview);
            ActionBar.SetDisplayShowCustomEnabled(true);
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayShowTitleEnabled(false);
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            ActionBar.SetHomeButtonEnabled(false);
            _MenuButton = ActionBar.CustomView.FindViewById<ImageView>(Resource.Id.actionbar_imageview);
            _MenuRedDot = ActionBar.CustomView.FindViewById<ImageView>(Resource.Id.chats_actionbar_redDot);
            _MenuButton.Click += MenuButtonClicked;

            // BehindOffset is the strip of content left visible when a menu is open; for example,
            // a 2.5 inch wide screen at 320 dpi gives (2.5 − 1.690625) × 320 ≈ 259 px, and the 50
            // dip value wins whenever it is larger, including on screens narrower than 1.690625
            // inches where pixw turns negative.
            var inches = Core.PlatformUtils.ScreenRectInches;
            var pixw = (inches.Width - 1.690625f) * (int)Application.Context.Resources.DisplayMetrics.DensityDpi;
            var bofs = Core.PlatformUtils.ConvertDipToPix(50);

            _SlidingMenu = new SlidingMenuReseter(this);
            // LeftRight enables both the left sidebar and the right favourites panel, Left the
            // left one only. Only the Chats screen uses LeftRight (see OnResume and ShowScreen),
            // so favourites can only be swiped in from the chat list.
            _SlidingMenu.Mode = Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu.LeftRight;
            _SlidingMenu.Menu = LayoutInflater.Inflate (Resource.Layout.sidebar, null);
            _SlidingMenu.SecondaryMenu = LayoutInflater.Inflate (Resource.Layout.sidebar_favourites, null);
            _SlidingMenu.BehindOffset = System.Math.Max ((int)pixw, bofs);
            // A swipe anywhere on the content opens the menus, not only one from the screen edge.
            _SlidingMenu.TouchModeAbove = Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu.TouchmodeFullscreen;
            _SlidingMenu.Closed += OnSlidingMenuClosed;
            _SlidingMenu.Open += _SlidingMenu_Open;
            _SlidingMenu.SecondaryOnOpe += _SlidingMenu_SecondaryOnOpe;
            _SlidingMenu.SetBackgroundColor (new Color (80, 80, 80));
            _SlidingMenu.AttachToActivity (this, Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu.SlidingWindow);

            // All three fragments go into one transaction, so the content, sidebar and favourites
            // panel are added together.
            var transaction = FragmentManager.BeginTransaction ();

            var feedFragment = FragmentManager.FindFragmentByTag (TagContent);
            if (feedFragment == null) {
                feedFragment = new FeedListFragment ();
                transaction.Add (Resource.Id.home_content, feedFragment, TagContent);
            }

            _SidebarFragment = FragmentManager.FindFragmentByTag (TagMenu) as SidebarFragment;
            if (_SidebarFragment == null) {
                _SidebarFragment = new SidebarFragment ();
                transaction.Add (Resource.Id.home_menu, _SidebarFragment, TagMenu);
            }

            _FavoritesFragment = FragmentManager.FindFragmentByTag (TagSecondaryMenu) as FavoritesFragment;
            if (_FavoritesFragment == null) {
                _FavoritesFragment = new FavoritesFragment ();
                transaction.Add (Resource.Id.home_secondary_menu, _FavoritesFragment, TagSecondaryMenu);
            }

            transaction.Commit ();

            // The layout and fragments are set up before this check, and the activity then closes
            // when no user has been identified.
            if (!Core.AppSupport.Shared.HasIdentifiedUser) {
                Finish();
                return;
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Reads the new intent's extras into the same one-shot flags as OnCreate; OnResume,
            // which runs after this, acts on them.
            _ShowGames = intent.GetBooleanExtra("ShowGames", false);
            Intent.RemoveExtra("ShowGames");
            _ShowChallenges = intent.GetBooleanExtra("ShowChallenges", false);
            Intent.RemoveExtra("ShowChallenges");
            _ShowSettings = intent.GetBooleanExtra("ShowSettings", false);
            Intent.RemoveExtra("ShowSettings");

            Core.GamesUtil.ShouldShowTutorial = intent.GetBooleanExtra("KEY_SHOULD_SHOW_GAME_TUTORIAL", false);

            // A notification asking to view chats also sets _ShowChats, and its multi-feed message
            // notification is cancelled once NotificationState is available, with any exception
            // ignored.
            bool showChat = _ShowChats = intent.GetBooleanExtra("zaldaria.intent.extra.notification_view_in_omlet", false);
            if (showChat) {
                Core.ExceptionSupport.IgnoreExceptions(NotificationState.InstanceTask.ContinueWith(t => t.Result.CancelMultiFeedMultiMessagesNotification(), TaskContinuationOptions.LazyCancellation | TaskContinuationOptions.HideScheduler), true);
            }
        }

        protected override void OnRestoreInstanceState(Android.OS.Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            // A missing key reads as 0, which is cast to a ScreenType like any stored value.
            // InvalidateOptionsMenu then reruns OnCreateOptionsMenu with the restored screen.
            _ActiveScreen = (SidebarFragment.ScreenType)savedInstanceState.GetInt(ExtraActiveScreen);
            InvalidateOptionsMenu();
            // The favourites panel is checked before the sidebar; menus are restored without
            // animation.
            if (savedInstanceState.GetBoolean(ExtraSecondaryMenuOpen, false))
            {
                _SlidingMenu.ShowSecondaryMenu(false);
            }
            else if (savedInstanceState.GetBoolean(ExtraMenuOpen, false))
            {
                _SlidingMenu.ShowMenu(false);
            }
            else
            {
                _SlidingMenu.ShowContent(false);
            }
        }

        /// <summary>
        /// Results are forwarded to whichever fragment now sits under TagContent, which after
        /// ShowScreen may be a screen other than the feed list.
        /// </summary>
        protected override void OnActivityResult (int requestCode, Result resultCode, Intent data) {
            base.OnActivityResult (requestCode, resultCode, data);
            var feedFragment = FragmentManager.FindFragmentByTag (TagContent);
            if (feedFragment != null) {
                feedFragment.OnActivityResult (requestCode, resultCode, data);
            }
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            _MenuButton.Click -= MenuButtonClicked;
            _SlidingMenu.Closed -= OnSlidingMenuClosed;
            // Removes the sliding menu from the view it was attached to, empties it and disposes
            // its Java peer, then forces a managed garbage collection.
            ViewGroup parent = _SlidingMenu.Parent as ViewGroup;
            parent.RemoveView (_SlidingMenu);
            _SlidingMenu.RemoveAllViews ();
            _SlidingMenu.Dispose ();
            GC.Collect ();
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            // Only the Chats screen inflates the home menu, whose action_settings item
            // OnOptionsItemSelected handles.
            if (_ActiveScreen == SidebarFragment.ScreenType.Chats)
            {
                this.MenuInflater.Inflate(Resource.Menu.home, menu);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt (ExtraActiveScreen, (int)_ActiveScreen);
            outState.PutBoolean (ExtraMenuOpen, _SlidingMenu.IsMenuShowing);
            outState.PutBoolean(ExtraSecondaryMenuOpen, _SlidingMenu.IsSecondaryMenuShowing);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Subscribed here and unsubscribed in OnPause, so the red dot updates only while the
            // activity is in the foreground.
            Core.App.AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated += HandleChallengeUpdated;

            if (_AnnoyedUserForOutOfSpace == false)
            {
                var prefs = Core.AppPreferences.Load();
                // The alert shows only when the stored CloudStorageWarning flag is true; the
                // static guard stops it repeating.
                if (prefs.Get("CloudStorageWarning", false))
                {
                    Core.PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Out of Space"), Vernacular.Catalog.GetString("You are running out of space. Please add storage space to continue to save your data"));
                    _AnnoyedUserForOutOfSpace = true;
                }
            }

            // At most one flag is acted on per resume, in this order: games, challenges, settings,
            // chats. Any other flag that is set stays set for a later resume.
            if (_ShowGames)
            {
                // Users who have not opted into the games beta get the GameIntro screen instead of
                // Games.
                if (Core.GamesUtil.IsGameBetaOptedIn)
                {
                    ShowScreen(SidebarFragment.ScreenType.Games);
                }
                else
                {
                    ShowScreen(SidebarFragment.ScreenType.GameIntro);
                }

                _ShowGames = false;

            }
            else if (_ShowChallenges)
            {
                ShowScreen(SidebarFragment.ScreenType.ChallengeRequests);
                _ShowChallenges = false;

            }
            else if (_ShowSettings)
            {
                ShowScreen(SidebarFragment.ScreenType.GameSettings);
                _ShowSettings = false;
            }
            else if (_ShowChats)
            {
                ShowScreen(SidebarFragment.ScreenType.Chats);
                _ShowChats = false;
            }

            UpdateChallengesRedDot();

            // Recomputed on each resume so the favourites panel can only be swiped in on the Chats
            // screen, as in ShowScreen.
            _SlidingMenu.Mode = (_ActiveScreen == SidebarFragment.ScreenType.Chats)? Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu.LeftRight : Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu.Left;

            UpdateOrientation();
            UpdateActionBar();
        }

        private void UpdateOrientation()
        {
            // The five game screens are locked to portrait; every other screen follows the sensor
            // within the user's rotation setting.
            if (_ActiveScreen == SidebarFragment.ScreenType.Games ||
                _ActiveScreen == SidebarFragment.ScreenType.ChallengeRequests ||
                _ActiveScreen == SidebarFragment.ScreenType.GameProfile ||
                _ActiveScreen == SidebarFragment.ScreenType.GameSettings ||
                _ActiveScreen == SidebarFragment.ScreenType.GameIntro)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.FullUser;
            }
        }

        private void UpdateActionBar()
        {
            // GameProfile and GameIntro get a fully transparent bar and no spacer. Every other
            // screen shows the bar with a solid colour and the spacer.
            if (_ActiveScreen == SidebarFragment.ScreenType.GameProfile || _ActiveScreen == SidebarFragment.ScreenType.GameIntro)
            {
                ActionBar.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                ActionBar.CustomView.SetBackgroundResource(Android.Resource.Color.Transparent);
                _MenuButton.SetBackgroundResource(Android.Resource.Color.Transparent);
                _ActionbarPadding.Visibility = ViewStates.Gone;
            }
            else
            {
                ActionBar.Show();
                ActionBar.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Rgb(46, 172, 212)));
                ActionBar.CustomView.SetBackgroundResource(Resource.Drawable.pink_action_bar_background);
                _MenuButton.SetBackgroundResource(Resource.Drawable.pink_action_bar_background);
                _ActionbarPadding.Visibility = ViewStates.Visible;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            Core.App.AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated -= HandleChallengeUpdated;
        }

        protected override void OnStop()
        {
            base.OnStop();
            // A subscriber still attached at stop is logged as a warning only; nothing is detached
            // here.
            if (OnOmletHamburgerPressedListener != null)
            {
                Core.Logger.WriteLine("[WARNING] HomeActivityPhone::OnStop: OmletHamburgerPressedListener is not null, meaning that this callback has a reference to some other object.  Make sure to dereference the callback when the object is being destroyed, otherwise you might have a potential memory leak.");
            }
        }

        void HandleChallengeUpdated(object s, EventArgs e)
        {
            UpdateChallengesRedDot();
        }

        void UpdateChallengesRedDot()
        {
            // Both OnResume and the ChallengeUpdated handler reach this; the dot shows only when
            // games are supported and the sidebar has challenges, and Invisible keeps its layout
            // space.
            new Core.DispatchAdapter().Invoke(() =>
            {
                if (OmletApp.SupportsGames && Core.GamesUtil.IsSidebarChallenges)
                {
                    _MenuRedDot.Visibility = ViewStates.Visible;
                }
                else
                {
                    _MenuRedDot.Visibility = ViewStates.Invisible;
                }
            });
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            // Re-highlights the sidebar entry for the active screen after every resume, including
            // one restored from saved state.
            _SidebarFragment.HighlightButton(_ActiveScreen);

            // Pending deep links are stored on OmletApp. Null becomes empty so StartsWith is safe,
            // the prefix match ignores case, the value is cleared before launch so it runs once,
            // and at most one link is started per call, join first.
            var join = OmletApp.PendingIntentJoinFeed ?? string.Empty;
            if (join.StartsWith("omlet://feed/join", StringComparison.OrdinalIgnoreCase))
            {
                OmletApp.PendingIntentJoinFeed = null;
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(join), this, typeof(OmletLaunchActivity));
                this.StartActivity(intent);
                return;
            }

            var add = OmletApp.PendingIntentAddContact ?? string.Empty;
            if (add.StartsWith("omlet://addMe", StringComparison.OrdinalIgnoreCase))
            {
                OmletApp.PendingIntentAddContact = null;
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(add), this, typeof(OmletLaunchActivity));
                this.StartActivity(intent);
                return;
            }
        }

        public override bool OnOptionsItemSelected (Android.Views.IMenuItem item) {
            switch (item.ItemId) {
                case Resource.Id.action_settings: {
                        // The settings item toggles the right-hand favourites panel rather than
                        // opening a settings screen.
                        if (!_SlidingMenu.IsSecondaryMenuShowing) {
                            _SlidingMenu.ShowSecondaryMenu();
                        } else {
                            _SlidingMenu.ShowContent();
                        }
                        return true;
                    }
            }
            return base.OnOptionsItemSelected (item);
        }

        void MenuButtonClicked (object sender, EventArgs eventArgs)
        {
            // Listeners are notified before the menu moves; Toggle then opens the sidebar or
            // returns to content.
            if (OnOmletHamburgerPressedListener != null)
            {
                OnOmletHamburgerPressedListener();
            }
            _SlidingMenu.Toggle();
        }

        void ShowMenuTutorialDialog(object sender, EventArgs e)
        {
            // Has an event handler signature, and ShowMenuTutorial calls it with null arguments.
            TutorialDialog.ShowOneTimeDialog(_MenuButton, TutorialDialog.OneTimeDialog.OpenSlidingMenu, TutorialDialog.DialogLocation.BelowView);
        }

        public override void OnBackPressed()
        {
            // Back listeners always run first. With a menu open, ShowScreen(Chats) closes it and
            // returns to Chats; on another screen with menus closed, the sidebar opens; only on
            // Chats with menus closed does the activity finish. From a game screen, the first back
            // opens the sidebar and the second goes to Chats.
            InvokeOnBackPressedListeners();
            if (_SlidingMenu.IsMenuShowing || _SlidingMenu.IsSecondaryMenuShowing)
            {
                ShowScreen(SidebarFragment.ScreenType.Chats);
            }
            else if (_ActiveScreen != SidebarFragment.ScreenType.Chats)
            {
                _SlidingMenu.ShowMenu();

            }
            else
            {
                Finish();
            }
        }

        void OnSlidingMenuClosed(object sender, EventArgs e)
        {
            // Every close drops the favourites adapter; _SlidingMenu_SecondaryOnOpe sets it again
            // on the next open.
            _FavoritesFragment.TryClearAdapter();

            // Once the cached value is false, later closes return without loading preferences.
            if (_FirstTime != null && !_FirstTime.Value)
            {
                return;
            }
            var prefs = Core.AppPreferences.Load();
            // The preference is stored as the string "true" or "false" and defaults to "true" when
            // absent, so a fresh install counts as first time; writing "false" makes this branch
            // run once.
            _FirstTime = _FirstTime ?? Convert.ToBoolean(prefs.Get("feedListFirstPreference", "true"));
            if (_FirstTime.Value)
            {
                _FirstTime = false;
                prefs.Edit().Set("feedListFirstPreference", "false").Save();
                var intent = new Intent(this, typeof(FeedListFirstActivity));
            }
        }

        void _SlidingMenu_Open(object sender, EventArgs e) {
            Core.PlatformUtils.HideKeyboard(this);
            // Every open of the sidebar turns sliding back on and records a navigation event.
            _SlidingMenu.SlidingEnabled = true;
            Core.GA.TrackEvent(Core.GA.Category.NAVIGATION, Core.GA.Action.HOME, "sidebar");
        }
        void _SlidingMenu_SecondaryOnOpe(object sender, EventArgs e) {
            Core.PlatformUtils.HideKeyboard(this);
            // The favourites adapter is attached only while the panel is open, pairing with
            // TryClearAdapter on close.
            _FavoritesFragment.TrySetAdapter();
            Core.GA.TrackEvent(Core.GA.Category.NAVIGATION, Core.GA.Action.HOME, "favorites");
        }

        //FeedListFragment.IFeedListHandler
        // The badges screen (BadgesFragment) opens in this activity; a badge of the user's own,
        // tapped there, opens nothing further.
        public void MyBadgeSelected(Core.BadgeManager.BadgeType badgeType)
        {
        }

        /// <summary>
        /// Closes any open menu before launching. objId defaults to -1, so 0 and above add an
        /// object id; the bundle's extras are merged last and replace any extra with the same key.
        /// </summary>
        public void FeedSelected(long feedId, long objId = -1, Android.OS.Bundle bundle = null)
        {
            _SlidingMenu.ShowContent();
            Intent intent = new Intent(this, typeof(FeedActivity));
            intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
            if (objId >= 0)
            {
                intent.PutExtra("zaldaria.intent.extra.OBJECT_ID", objId);
            }
            if (bundle != null)
            {
                intent.PutExtras(bundle);
            }
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
        }

        public void ShowMenuTutorial()
        {
            // The tutorial points at the menu button, so it is skipped while the sidebar is
            // already open.
            if (!_SlidingMenu.IsMenuShowing)
            {
                ShowMenuTutorialDialog(null, null);
            }
        }

        //SidebarFragment.ISidebarHandler
        public void ShowScreen(SidebarFragment.ScreenType screen)
        {
            // Returns when the activity is not resumed, before any fragment transaction is
            // committed.
            if (!IsResumed)
                return;

            // Choosing the screen already shown only closes the menu: no tracking, fragment
            // replacement or state change.
            if (screen == _ActiveScreen)
            {
                _SlidingMenu.ShowContent();
                return;
            }

            Core.GA.TrackEvent(Core.GA.Category.NAVIGATION, Core.GA.Action.HOME, screen.ToString());

            var fragment = SidebarFragment.FragmentForScreen(screen);

            _SidebarFragment.HighlightButton(screen);

            // Only Chats enables the right favourites panel, matching OnResume.
            _SlidingMenu.Mode = (screen == SidebarFragment.ScreenType.Chats) ? Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu.LeftRight : Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu.Left;
			// On versions below API 17, the three container fragments are asked to remove their
			// child fragment before being replaced.
			if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.JellyBeanMr1)
			{
                var oldFragment = FragmentManager.FindFragmentByTag(TagContent);
                if (oldFragment != null)
                {
                    if (oldFragment is MyGamerProfileFragment)
                    {
                        var oldFrag = oldFragment as MyGamerProfileFragment;
                        oldFrag.RemoveChildFragment();
                    }
                    else if (oldFragment is ChallengesViewPagerFragment)
                    {
                        var oldFrag = oldFragment as ChallengesViewPagerFragment;
                        oldFrag.RemoveChildFragment();
                    }
                    else if (oldFragment is ContactsViewPagerFragment)
                    {
                        var oldFrag = oldFragment as ContactsViewPagerFragment;
                        oldFrag.RemoveChildFragment();
                    }
                }
			}

            // The new fragment keeps TagContent so OnActivityResult and a recreated OnCreate find
            // it.
            FragmentManager.BeginTransaction().Replace(Resource.Id.home_content, fragment, TagContent).Commit();

            _SlidingMenu.ShowContent();
            // _ActiveScreen is updated before UpdateOrientation and UpdateActionBar because both
            // read it.
            _ActiveScreen = screen;

            UpdateOrientation();
            UpdateActionBar();
        }

        public void FavoriteSelected(Core.FavoriteGroup.FavoriteType favoriteType, long favoriteId)
        {
            Core.GA.TrackEvent(Core.GA.Category.ACTION, Core.GA.Action.START_FEED, "StartFeed");
            // For a feed favourite the id is a feed id: the feed opens and the favourites adapter
            // is dropped.
            if (favoriteType == Core.FavoriteGroup.FavoriteType.Feed)
            {
                this.FeedSelected(favoriteId);
                _FavoritesFragment.TryClearAdapter();
                return;
            }
            // Otherwise the id is read as an Identity id under the storage lock. The view model is
            // kept in _ViewModel because StartDirectFeed reads its Identity later.
            var user = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Core.Model.Identity>(favoriteId));
            _ViewModel = new Core.UserProfileViewModel(user);
            this.RegisterViewModel(_ViewModel);
            var task = Core.ActionUtility.GetDirectFeedAsync(user.Id, true);
            Core.ExceptionSupport.DieOnException(task.ContinueWith(task2 =>
            {
                // An existing direct feed opens straight away; with none, the user is asked and
                // StartDirectFeed runs only on a confirmed, non-cancelled dialog, while failures
                // go through DieOnException.
                var feed = task2.Result;
                if (feed != null)
                {
                    StartChat(feed.Id);
                }
                else
                {
                    Core.ExceptionSupport.DieOnException(Core.PlatformTasks.ConfirmationDialog(this, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Chat with {0}", "{0} is the name of the person you want to chat with"), user.Name), Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Do you want to start a new chat with {0}?", "{0} is the name of the person you want to chat with"), user.Name), Vernacular.Catalog.GetString("Cancel"), Vernacular.Catalog.GetString("Start chat")).ContinueWith(task3 =>
                {
                    if (!task3.IsCanceled && task3.Result)
                    {
                        if (!task3.IsCanceled && task3.Result)
                        {
                            StartDirectFeed();
                        }
                    }
                }));
                }
            }));

        }

        public void StartChat(long feedId)
        {
            // Opens the feed without closing the menus or adding extras, unlike FeedSelected.
            Intent intent = new Intent(this, typeof(FeedActivity));
            intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
        }

        protected void StartDirectFeed()
        {
            // Requires _ViewModel from FavoriteSelected; when creation returns no feed, nothing
            // opens.
            var task = Core.ActionUtility.CreateDirectFeedAsync(_ViewModel.Identity.Id);
            Core.ExceptionSupport.DieOnException(task.ContinueWith(task2 =>
            {
                var feed = task2.Result;
                if (feed != null)
                {
                    StartChat(feed.Id);
                }
            }));
        }

        //GroupHotspotsFragment.IHotspotHandler
        public void HotspotSelected(long feedId)
        {
            // Goes through FeedSelected, so any open menu closes first.
            FeedSelected(feedId);
        }

        public void HotspotCreated(long feedId)
        {
            // A newly created hotspot opens its feed directly, leaving the menu state as it is.
            Intent intent = new Intent(this, typeof(FeedActivity));
            intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
        }
    }
}
