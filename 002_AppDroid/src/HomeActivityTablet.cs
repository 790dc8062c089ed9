/*
 * Runs the tablet home screen: a sidebar, a main content panel and a right-hand chat panel sit in
 * a three-pane layout, and a right-side sliding drawer holds either the favorites list or the open
 * chat's settings. Intent extras read in OnCreate and OnNewIntent set one-shot flags that OnResume
 * turns into ShowScreen calls, and a pending feed id goes to FeedSelected. _ActiveScreen,
 * _ContentFragment and _FeedFragment are shared state. ShowScreen, FeedSelected and
 * ReturnToFeedList rewrite them, while back handling, the options menu, the drawer handlers and
 * orientation read them. Saved state records whether a chat was showing and which screen was
 * active, so OnCreate can rebuild the same panes.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Jeremyfeinstein.Slidingmenu.Lib;

namespace App.Droid {
    /// <summary>
    /// SingleTask means a relaunch reaches the running instance through OnNewIntent instead of
    /// creating a second activity.
    /// </summary>
    [Activity(Label = "@string/app_name", LaunchMode = LaunchMode.SingleTask, Exported = true, WindowSoftInputMode = SoftInput.StateUnchanged)]
    public class HomeActivityTablet : BaseSherlockActivity, FeedListFragment.IFeedListHandler, FavoritesFragment.IFavoritesHandler, SidebarFragment.ISidebarHandler, ISlidingMenuActivity, StickersFragment.StickerSelectedListener, GroupHotspotsFragment.IHotspotHandler, IFeedFragmentOwner, Core.IUserProfileContext, IOmletHamburgerBack, Core.Screens.BadgesHtmlProvider.INativeBinding {
        /// <summary>
        /// These fragment tags let OnCreate find fragments the FragmentManager restored after
        /// recreation, so it does not add duplicates. The menu tag is the sidebar in left_panel,
        /// the content tag is the main_panel screen, the secondary menu tag is the drawer frame
        /// (favorites or feed settings), and the secondary content tag is the chat in right_panel.
        /// </summary>
        private const string TagMenu = "1";
        private const string TagContent = "2";
        private const string TagSecondaryMenu = "3";
        private const string TagSecondaryContent = "4";
        /// <summary>
        /// These are keys into the instance-state bundle written by OnSaveInstanceState and read
        /// back in OnCreate.
        /// </summary>
        private const string ExtraActiveScreen = "screen";
        private const string ExtraShowingLeft = "left";
        private const string ExtraShowingFeed = "showingFeed";
        private const string ExtraShowingFeedId = "showingFeedId";
        /// <summary>
        /// The same key serves as the launching intent's extra and as the argument key for
        /// FeedFragment and FeedSettingsDetailsFragment, which lets OnSaveInstanceState read the
        /// open chat's id back from its arguments.
        /// </summary>
        private const string ExtraFeedId = "zaldaria.intent.extra.FEED_ID";
        private const string ExtraObjectId = "zaldaria.intent.extra.OBJECT_ID";
        private const string ExtraPredecessorType = "PredecessorType";

        private SidebarFragment _SidebarFragment;
        private FavoritesFragment _FavoritesFragment;
        private FeedFragment _FeedFragment;
        /// <summary>
        /// Holds whatever currently fills the content area: a sidebar screen fragment in
        /// main_panel, or the FeedFragment once a chat is open. ReturnToFeedList tests it to tell
        /// whether a chat has to be removed.
        /// </summary>
        private Fragment _ContentFragment;
        private ThreePaneLayout _ThreePaneLayout;
        private SlidingMenu _SlidingMenu;
        private View _MenuButton;
        private FrameLayout _MenuFrame;
        /// <summary>
        /// This fixed id is given to the code-built drawer frame so fragment transactions can
        /// target it through SlidingMenu.SecondaryMenu.Id.
        /// </summary>
        private const int _MenuFrameId = 199;
        /// <summary>
        /// Captured in OnPostCreate and put back into the action bar whenever the left pane slides
        /// back in.
        /// </summary>
        private string _MainTitle;
        private Core.UserProfileViewModel _ViewModel;
        /// <summary>
        /// These one-shot flags come from intent extras and are consumed by OnResume. Each resume
        /// acts on only the first true flag, in the order games, challenges, settings, chats, and
        /// resets that flag.
        /// </summary>
        private bool _ShowGames;
        private bool _ShowChallenges;
        private bool _ShowSettings;
        private bool _ShowChats;
        /// <summary>
        /// Set to Unknown while a chat fills the content area. Because OnResume enables drawer
        /// swiping only for Chats, swiping is off after a resume with a chat open.
        /// </summary>
        private SidebarFragment.ScreenType _ActiveScreen = SidebarFragment.ScreenType.Chats;

        public HomeActivityTablet() {
        }

        /// <summary>
        /// May return a fragment that was created but never added; OnSaveInstanceState checks
        /// IsAdded to tell the two apart.
        /// </summary>
        public FeedFragment FeedFragment {
            get { return _FeedFragment; }
        }

        public event OmletHamburgerPressedHandler OnOmletHamburgerPressedListener;

        /// <summary>
        /// The extras are removed from Intent after reading, so a later recreation of the activity
        /// does not apply them again. Replacing Intent also lets OnResume's feed-id check see the
        /// new intent.
        /// </summary>
        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            Intent = intent;
            _ShowGames = intent.GetBooleanExtra("ShowGames", false);
            Intent.RemoveExtra("ShowGames");
            _ShowChallenges = intent.GetBooleanExtra("ShowChallenges", false);
            Intent.RemoveExtra("ShowChallenges");
            _ShowSettings = intent.GetBooleanExtra("ShowSettings", false);
            Intent.RemoveExtra("ShowSettings");
            Core.GamesUtil.ShouldShowTutorial = intent.GetBooleanExtra("KEY_SHOULD_SHOW_GAME_TUTORIAL", false);
            bool viewInOmlet = intent.GetBooleanExtra("zaldaria.intent.extra.notification_view_in_omlet", false);
            if (viewInOmlet) {
                // The notification cancel runs only if the NotificationState task completes
                // successfully, and its exceptions are ignored. The switch to Chats is left for
                // OnResume.
                Core.ExceptionSupport.IgnoreExceptions(NotificationState.InstanceTask.ContinueWith(t => {
                    t.Result.CancelMultiFeedMultiMessagesNotification();
                }, TaskContinuationOptions.OnlyOnRanToCompletion), true);
                _ShowChats = true;
            }
        }

        /// <summary>
        /// The chat to show comes first from the intent's feed extra; a saved bundle then overrides
        /// both values. For example, an intent naming feed 42 recreated from a bundle saved with no
        /// chat open restores no chat pane here.
        /// </summary>
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            base.Title = Vernacular.Catalog.GetString("Omlet Chat", null);
            SetContentView(Resource.Layout.home_tablet);

            bool showingFeed = false;
            long feedId = -1L;
            if (Intent.HasExtra(ExtraFeedId)) {
                showingFeed = true;
                feedId = Intent.GetLongExtra(ExtraFeedId, -1L);
            }
            if (bundle != null) {
                showingFeed = bundle.GetBoolean(ExtraShowingFeed, false);
                feedId = bundle.GetLong(ExtraShowingFeedId, -1L);
            }

            _ThreePaneLayout = (ThreePaneLayout)FindViewById(Resource.Id.rootThreePaneLayout);

            ActionBar.SetCustomView(Resource.Layout.MenuViewWithNotifications);
            ActionBar.SetDisplayShowCustomEnabled(false);
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayShowTitleEnabled(false);
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            ActionBar.SetHomeButtonEnabled(false);

            _ShowGames = Intent.GetBooleanExtra("ShowGames", false);
            Intent.RemoveExtra("ShowGames");
            _ShowChallenges = Intent.GetBooleanExtra("ShowChallenges", false);
            Intent.RemoveExtra("ShowChallenges");
            _ShowSettings = Intent.GetBooleanExtra("ShowSettings", false);
            Intent.RemoveExtra("ShowSettings");
            Core.GamesUtil.ShouldShowTutorial = Intent.GetBooleanExtra("KEY_SHOULD_SHOW_GAME_TUTORIAL", false);

            _MenuButton = ActionBar.CustomView.FindViewById<ImageView>(Resource.Id.home_menu_button);
            _MenuButton.Click += MenuButtonClicked;
            ActionBar.CustomView.FindViewById<TextView>(Resource.Id.home_text).Visibility = ViewStates.Gone;

            // The drawer is meant to be about sidebarWidthInches wide. Its offset is the rest of
            // the screen width converted to pixels. For example, a 10-inch-wide screen at 160 xdpi
            // gives (10 − 2.09) × 160 ≈ 1265 px of content left visible.
            System.Drawing.RectangleF screenRect = Core.PlatformUtils.ScreenRectInches;
            double sidebarWidthInches = 2.090624952316284;
            double behindOffset = (screenRect.Width - sidebarWidthInches) * Application.Context.Resources.DisplayMetrics.Xdpi;
            int minimumOffset = Core.PlatformUtils.ConvertDipToPix(50);

            // The drawer opens from the right only, by a swipe anywhere on the content, and
            // slides the content only.
            _SlidingMenu = new SlidingMenuReseter(this);
            // On a screen narrower than the sidebar the computed offset turns negative, so it is
            // floored at 50 dip of visible content.
            _SlidingMenu.BehindOffset = Math.Max((int)behindOffset, minimumOffset);
            _SlidingMenu.Mode = (int)SlidingMenuMode.Right;
            _SlidingMenu.TouchModeAbove = SlidingMenu.TouchmodeFullscreen;
            _SlidingMenu.Open += _SlidingMenu_Open;
            _SlidingMenu.SecondaryOnOpe += _SlidingMenu_SecondaryOnOpe;
            _SlidingMenu.Closed += _SlidingMenu_OnClose;
            _SlidingMenu.AttachToActivity(this, SlidingMenu.SlidingContent);

            // The drawer frame exists only in code. It gets its fixed id before any transaction
            // below targets SecondaryMenu.Id.
            _MenuFrame = new FrameLayout(this);
            _SlidingMenu.SecondaryMenu = _MenuFrame;
            _MenuFrame.Id = _MenuFrameId;

            // A single transaction adds every missing initial fragment. Fragments found by tag
            // were restored by the system and are reused as they are.
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            _SidebarFragment = (SidebarFragment)FragmentManager.FindFragmentByTag(TagMenu);
            if (_SidebarFragment == null) {
                _SidebarFragment = new SidebarFragment();
                transaction.Replace(Resource.Id.left_panel, _SidebarFragment, TagMenu);
            }

            // If the restored main-panel fragment is another screen, the cast yields null and a
            // fresh FeedListFragment replaces it; the saved screen is then re-applied through
            // ShowScreen further down.
            _ContentFragment = FragmentManager.FindFragmentByTag(TagContent) as FeedListFragment;
            if (_ContentFragment == null) {
                _ContentFragment = new FeedListFragment();
                Bundle args = new Bundle();
                args.PutBoolean("sel", true);
                _ContentFragment.Arguments = args;
                transaction.Replace(Resource.Id.main_panel, _ContentFragment, TagContent);
            }

            // With no chat to show, favorites go into the drawer. The FeedFragment is only
            // created, not added, so it stays unadded until FeedSelected runs.
            if (!showingFeed) {
                _FavoritesFragment = FragmentManager.FindFragmentByTag(TagSecondaryMenu) as FavoritesFragment;
                if (_FavoritesFragment == null) {
                    _FavoritesFragment = new FavoritesFragment();
                    transaction.Replace(_SlidingMenu.SecondaryMenu.Id, _FavoritesFragment, TagSecondaryMenu);
                }
                _FeedFragment = (FeedFragment)FragmentManager.FindFragmentByTag(TagSecondaryContent);
                if (_FeedFragment == null) {
                    _FeedFragment = new FeedFragment();
                }
            } else {
                // Here the favorites fragment is kept but not added, so ReturnToFeedList can put
                // it back into the drawer later.
                _FavoritesFragment = FragmentManager.FindFragmentByTag(TagSecondaryMenu) as FavoritesFragment;
                if (_FavoritesFragment == null) {
                    _FavoritesFragment = new FavoritesFragment();
                }
                _ActiveScreen = SidebarFragment.ScreenType.Unknown;

                // If the restored drawer fragment is the favorites list, the cast yields null and
                // a feed-settings fragment for feedId replaces it.
                FeedSettingsDetailsFragment settingsFragment = FragmentManager.FindFragmentByTag(TagSecondaryMenu) as FeedSettingsDetailsFragment;
                if (settingsFragment == null) {
                    settingsFragment = new FeedSettingsDetailsFragment();
                    Bundle settingsArgs = new Bundle();
                    settingsArgs.PutLong(ExtraFeedId, feedId);
                    settingsArgs.PutInt(ExtraPredecessorType, 1);
                    settingsFragment.Arguments = settingsArgs;
                    transaction.Replace(_SlidingMenu.SecondaryMenu.Id, settingsFragment, TagSecondaryMenu);
                }

                _FeedFragment = FragmentManager.FindFragmentByTag(TagSecondaryContent) as FeedFragment;
                if (_FeedFragment == null) {
                    _FeedFragment = new FeedFragment();
                    Bundle feedArgs = new Bundle();
                    feedArgs.PutLong(ExtraFeedId, feedId);
                    feedArgs.PutInt(ExtraPredecessorType, 1);
                    _FeedFragment.Arguments = feedArgs;
                    transaction.Replace(Resource.Id.right_panel, _FeedFragment, TagSecondaryContent);
                }

                // The left pane is hidden without animation because the chat must fill the content
                // area from the first frame. The list is then told it left the main position, and
                // the chat becomes the content.
                _ThreePaneLayout.HideLeft(false, null);
                ((IPanelFragment)_ContentFragment).PanelDidLeaveMain();
                _ContentFragment = _FeedFragment;
                _ActiveScreen = SidebarFragment.ScreenType.Unknown;
            }
            transaction.Commit();

            // A saved value equal to the enum's default is treated as "nothing saved". Any other
            // value goes through ShowScreen, which does nothing if it already matches
            // _ActiveScreen.
            if (bundle != null) {
                SidebarFragment.ScreenType savedScreen = (SidebarFragment.ScreenType)bundle.GetInt(ExtraActiveScreen, 0);
                if (savedScreen != default(SidebarFragment.ScreenType)) {
                    ShowScreen(savedScreen);
                }
            }

            InvalidateOptionsMenu();

            // Setup runs in full first; without an identified user the activity then closes
            // itself.
            if (!Core.AppSupport.Shared.HasIdentifiedUser) {
                Finish();
            }
        }

        /// <summary>
        /// Together with the secondary-open handler below, this keeps the favorites adapter
        /// attached only while the drawer is open on the Chats screen.
        /// </summary>
        private void _SlidingMenu_OnClose(object sender, EventArgs e) {
            if (_ActiveScreen == SidebarFragment.ScreenType.Chats) {
                _FavoritesFragment.TryClearAdapter();
            }
        }

        private void _SlidingMenu_Open(object sender, EventArgs e) {
            Core.PlatformUtils.HideKeyboard(this);
        }

        private void _SlidingMenu_SecondaryOnOpe(object sender, EventArgs e) {
            Core.PlatformUtils.HideKeyboard(this);
            if (_ActiveScreen == SidebarFragment.ScreenType.Chats) {
                _FavoritesFragment.TrySetAdapter();
            }
        }

        /// <summary>
        /// The title is read after OnCreate has set base.Title, so later code can restore exactly
        /// what the action bar showed at start.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState) {
            base.OnPostCreate(savedInstanceState);
            _MainTitle = ActionBar.Title;
        }

        /// <summary>
        /// The menu depends on the pane state. With the list visible, the home menu is inflated
        /// only on Chats and the custom bar view is hidden. With a chat covering the list, the
        /// custom view with the menu button is shown. This is why pane changes call
        /// InvalidateOptionsMenu.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu) {
            if (_ThreePaneLayout.CurrentViewState == ThreePaneLayout.ViewState.LeftVisible) {
                if (_ActiveScreen == SidebarFragment.ScreenType.Chats) {
                    MenuInflater.Inflate(Resource.Menu.home, menu);
                }
                ActionBar.SetDisplayShowCustomEnabled(false);
            } else {
                ActionBar.SetDisplayShowCustomEnabled(true);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            // The favorites item toggles the drawer: it opens the drawer when closed and shows the
            // content when open.
            if (item.ItemId == Resource.Id.menu_favorites) {
                if (!_SlidingMenu.IsSecondaryMenuShowing) {
                    _SlidingMenu.ShowSecondaryMenu();
                } else {
                    _SlidingMenu.ShowContent();
                }
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
            // Whether a chat is showing is derived from IsAdded. Its id comes from the fragment's
            // own arguments and is −1 if the key is absent.
            outState.PutBoolean(ExtraShowingFeed, _FeedFragment.IsAdded);
            if (_FeedFragment.IsAdded) {
                outState.PutLong(ExtraShowingFeedId, _FeedFragment.Arguments.GetLong(ExtraFeedId, -1L));
            }
            outState.PutInt(ExtraActiveScreen, (int)_ActiveScreen);
            outState.PutBoolean(ExtraShowingLeft, _ThreePaneLayout.CurrentViewState == ThreePaneLayout.ViewState.LeftVisible);
        }

        protected override void OnResume() {
            base.OnResume();
            // Games opens either the games screen or the intro, depending on whether the user has
            // opted into the games beta.
            if (_ShowGames) {
                if (Core.GamesUtil.IsGameBetaOptedIn) {
                    ShowScreen(SidebarFragment.ScreenType.Games);
                } else {
                    ShowScreen(SidebarFragment.ScreenType.GameIntro);
                }
                _ShowGames = false;
            } else if (_ShowChallenges) {
                ShowScreen(SidebarFragment.ScreenType.ChallengeRequests);
                _ShowChallenges = false;
            } else if (_ShowSettings) {
                ShowScreen(SidebarFragment.ScreenType.GameSettings);
                _ShowSettings = false;
            } else if (_ShowChats) {
                ShowScreen(SidebarFragment.ScreenType.Chats);
                _ShowChats = false;
            }

            // The feed extra is removed from Intent once read, so only one resume opens that chat.
            // FeedSelected returns early when the same chat is already showing beside the list.
            if (Intent.HasExtra(ExtraFeedId)) {
                long pendingFeedId = Intent.GetLongExtra(ExtraFeedId, -1L);
                Intent.RemoveExtra(ExtraFeedId);
                FeedSelected(pendingFeedId, -1L, null);
            }

            // Drawer swiping is allowed only on the Chats screen. It runs after the screen switch
            // above so that it reflects the final _ActiveScreen.
            _SlidingMenu.SlidingEnabled = _ActiveScreen == SidebarFragment.ScreenType.Chats;
            UpdateOrientation();
        }

        /// <summary>
        /// Pending links stored on OmletApp are cleared before being forwarded to
        /// OmletLaunchActivity, so each one launches once. A join link takes precedence; an
        /// add-contact link is handled only on a resume with no join link. A null link becomes
        /// empty and simply fails to match.
        /// </summary>
        protected override void OnPostResume() {
            base.OnPostResume();
            _SidebarFragment.HighlightButton(_ActiveScreen);

            string joinFeed = OmletApp.PendingIntentJoinFeed ?? string.Empty;
            if (joinFeed.StartsWith("omlet://feed/join", StringComparison.OrdinalIgnoreCase)) {
                OmletApp.PendingIntentJoinFeed = null;
                Intent joinIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(joinFeed), this, typeof(OmletLaunchActivity));
                StartActivity(joinIntent);
            } else {
                string addContact = OmletApp.PendingIntentAddContact ?? string.Empty;
                if (addContact.StartsWith("omlet://addMe", StringComparison.OrdinalIgnoreCase)) {
                    OmletApp.PendingIntentAddContact = null;
                    Intent addIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(addContact), this, typeof(OmletLaunchActivity));
                    StartActivity(addIntent);
                }
            }
        }

        /// <summary>
        /// Every game-related screen locks the activity to portrait; all other screens let the
        /// user's rotation settings decide.
        /// </summary>
        private void UpdateOrientation() {
            if (_ActiveScreen == SidebarFragment.ScreenType.Games
                || _ActiveScreen == SidebarFragment.ScreenType.ChallengeRequests
                || _ActiveScreen == SidebarFragment.ScreenType.GameProfile
                || _ActiveScreen == SidebarFragment.ScreenType.GameSettings
                || _ActiveScreen == SidebarFragment.ScreenType.GameIntro) {
                RequestedOrientation = ScreenOrientation.Portrait;
            } else {
                RequestedOrientation = ScreenOrientation.FullUser;
            }
        }

        /// <summary>
        /// Only logs when a hamburger listener is still subscribed at stop; it does not unsubscribe
        /// it.
        /// </summary>
        protected override void OnStop() {
            base.OnStop();
            if (OnOmletHamburgerPressedListener != null) {
                Core.Logger.WriteLine("[WARNING] HomeActivityPhone::OnStop: OmletHamburgerPressedListener is not null, meaning that this callback has a reference to some other object.  Make sure to dereference the callback when the object is being destroyed, otherwise you might have a potential memory leak.", new object[0]);
            }
        }

        /// <summary>
        /// The action-bar menu button behaves exactly like back before notifying any hamburger
        /// listener.
        /// </summary>
        private void MenuButtonClicked(object sender, EventArgs eventArgs) {
            OnBackPressed();
            if (OnOmletHamburgerPressedListener != null) {
                OnOmletHamburgerPressedListener();
            }
        }

        /// <summary>
        /// Back is handled in this order: close an open drawer; let the chat fragment consume the
        /// press; slide the list back over a chat; switch a non-Chats screen to Chats; and only
        /// then leave the activity. For example, with a chat and the drawer open, the first press
        /// closes the drawer and the next returns to the list, unless the chat fragment handles it.
        /// </summary>
        public override void OnBackPressed() {
            InvokeOnBackPressedListeners();
            Core.PlatformUtils.HideKeyboard(this);
            if (_SlidingMenu.IsMenuShowing) {
                _SlidingMenu.ShowContent();
                return;
            }
            if (_FeedFragment.HandleBackPressed()) {
                return;
            }
            if (_ThreePaneLayout.CurrentViewState != ThreePaneLayout.ViewState.LeftVisible) {
                ReturnToFeedList();
            } else if (_ActiveScreen != SidebarFragment.ScreenType.Chats) {
                ShowScreen(SidebarFragment.ScreenType.Chats);
            } else {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Does the same pane cleanup as back, but never notifies back listeners, switches screens
        /// or finishes the activity.
        /// </summary>
        public void LeaveChatToFeedList() {
            Core.PlatformUtils.HideKeyboard(this);
            if (_SlidingMenu.IsMenuShowing) {
                _SlidingMenu.ShowContent();
            }
            if (_ThreePaneLayout.CurrentViewState != ThreePaneLayout.ViewState.LeftVisible) {
                ReturnToFeedList();
            }
        }

        /// <summary>
        /// Slides the list back in with animation. If a chat was the content, it removes the chat
        /// and returns favorites to the drawer. _FeedFragment keeps the removed fragment, so
        /// IsAdded reads false on save. The content is then looked up again by tag and told it
        /// became main.
        /// </summary>
        private void ReturnToFeedList() {
            ActionBar.Title = _MainTitle;
            _ThreePaneLayout.ShowLeft(true);
            _FeedFragment = _ContentFragment as FeedFragment;
            if (_FeedFragment != null) {
                FragmentManager.BeginTransaction()
                    .Remove(_FeedFragment)
                    .Replace(_SlidingMenu.SecondaryMenu.Id, _FavoritesFragment, TagSecondaryMenu)
                    .Commit();
                _ActiveScreen = SidebarFragment.ScreenType.Chats;
            }
            _ContentFragment = FragmentManager.FindFragmentByTag(TagContent);
            IPanelFragment panel = _ContentFragment as IPanelFragment;
            if (panel != null) {
                panel.PanelDidBecomeMain();
            }
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Opens the chat in a separate FeedActivity rather than in the right panel. The favorites
        /// and direct-feed paths use this.
        /// </summary>
        public void StartChat(long feedId) {
            Intent intent = new Intent(this, typeof(FeedActivity));
            intent.PutExtra(ExtraFeedId, feedId);
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.PushSlideIn, Resource.Animation.PushSlideOut);
        }

        // The badges screen (BadgesFragment) opens in this activity; a badge of the user's own,
        // tapped there, opens nothing further.
        public void MyBadgeSelected(Core.BadgeManager.BadgeType badgeType)
        {
        }

        /// <summary>
        /// Nothing is rebuilt when the requested chat is already showing beside the list.
        /// </summary>
        public void FeedSelected(long feedId, long objId = -1L, Bundle bundle = null) {
            if (_ThreePaneLayout.CurrentViewState != ThreePaneLayout.ViewState.LeftVisible
                && _FeedFragment != null
                && _FeedFragment._ViewModel != null
                && _FeedFragment._ViewModel.FeedId == feedId) {
                return;
            }

            // The object id is stored only when it is non-negative. The caller's bundle is merged
            // last, so its keys override these. The chat and its settings fragment share the same
            // arguments.
            Bundle args = new Bundle();
            args.PutLong(ExtraFeedId, feedId);
            args.PutInt(ExtraPredecessorType, 1);
            if (objId >= 0L) {
                args.PutLong(ExtraObjectId, objId);
            }
            if (bundle != null) {
                args.PutAll(bundle);
            }

            // Both fragments are created fresh on every selection, replacing whatever occupied the
            // right panel and the drawer.
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            _FeedFragment = new FeedFragment();
            _FeedFragment.Arguments = args;
            _ContentFragment = _FeedFragment;
            transaction.Replace(Resource.Id.right_panel, _FeedFragment, TagSecondaryContent);

            FeedSettingsDetailsFragment settingsFragment = new FeedSettingsDetailsFragment();
            settingsFragment.Arguments = args;
            transaction.Replace(_SlidingMenu.SecondaryMenu.Id, settingsFragment, TagSecondaryMenu);
            transaction.Commit();

            if (_ThreePaneLayout.CurrentViewState == ThreePaneLayout.ViewState.LeftVisible) {
                // The lambda reads _FeedFragment when the hide animation ends, so it reaches the
                // fragment current at that moment.
                EventHandler onHidden = (sender, e) => _FeedFragment.ShowOpenAppDrawerTutorialDialog();
                _ThreePaneLayout.HideLeft(true, onHidden);
                IPanelFragment panel = FragmentManager.FindFragmentByTag(TagContent) as IPanelFragment;
                if (panel != null) {
                    panel.PanelDidLeaveMain();
                }
            }

            if (_SlidingMenu.IsMenuShowing) {
                _SlidingMenu.ShowContent();
            }
            _ActiveScreen = SidebarFragment.ScreenType.Unknown;
            InvalidateOptionsMenu();
        }

        public void ShowMenuTutorial() {
        }

        public SlidingMenu SlidingMenu {
            get { return _SlidingMenu; }
        }

        /// <summary>
        /// A feed favorite opens in the right panel. Any other favorite is treated as an identity
        /// id, loaded under the storage lock, and used to look up a direct feed. An existing feed
        /// opens in FeedActivity; otherwise the user is asked whether to create one. Task faults go
        /// to DieOnException.
        /// </summary>
        public void FavoriteSelected(Core.FavoriteGroup.FavoriteType favoriteType, long favoriteId) {
            Core.GA.TrackEvent(Core.GA.Category.Favorites, Core.GA.Action.Favorites_Select, "StartFeed", null);
            if (favoriteType == Core.FavoriteGroup.FavoriteType.Feed) {
                FeedSelected(favoriteId, -1L, null);
                _FavoritesFragment.TryClearAdapter();
                return;
            }

            Core.Model.Identity identity = Core.Model.StorageContextExtensions.Locked<Core.Model.Identity, Core.AppModel.AppStorageContext>(
                Core.App.Shared.Storage,
                sc => sc.GetObjectById<Core.Model.Identity>(favoriteId));
            // StartDirectFeed reads the identity from this view model, so it must be set before
            // the dialog can confirm.
            _ViewModel = new Core.UserProfileViewModel(identity);
            RegisterViewModel(_ViewModel);

            Task<Core.AppModel.Feed> directFeedTask = Core.ActionUtility.GetDirectFeedAsync(identity.Id, true);
            Core.ExceptionSupport.DieOnException(directFeedTask.ContinueWith(task => {
                Core.AppModel.Feed feed = task.Result;
                if (feed != null) {
                    StartChat(feed.Id);
                } else {
                    string title = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Chat with {0}", "{0} is the name of the person you want to chat with"), identity.Name);
                    string message = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Do you want to start a new chat with {0}?", "{0} is the name of the person you want to chat with"), identity.Name);
                    Core.ExceptionSupport.DieOnException(Core.PlatformTasks.ConfirmationDialog(this, title, message,
                        Vernacular.Catalog.GetString("Cancel", null),
                        Vernacular.Catalog.GetString("Start chat", null),
                        false, null).ContinueWith(t => {
                            // A cancelled dialog or the Cancel choice leaves things as they are.
                            if (!t.IsCanceled && t.Result) {
                                StartDirectFeed();
                            }
                        }));
                }
            }));
        }

        /// <summary>
        /// Depends on _ViewModel having been set by FavoriteSelected. A null result from creation
        /// opens nothing.
        /// </summary>
        protected void StartDirectFeed() {
            Task<Core.AppModel.Feed> createTask = Core.ActionUtility.CreateDirectFeedAsync(_ViewModel.Identity.Id);
            Core.ExceptionSupport.DieOnException(createTask.ContinueWith(task => {
                Core.AppModel.Feed feed = task.Result;
                if (feed != null) {
                    StartChat(feed.Id);
                }
            }));
        }

        /// <summary>
        /// Picking a sticker closes the app drawer of the current chat fragment.
        /// </summary>
        public void StickerSelected() {
            _FeedFragment.DismissAppDrawer();
        }

        public void StickerSelected(Gartevia.LDSticker image) {
        }

        /// <summary>
        /// Both a selected hotspot and a newly created one open as a chat in the right panel.
        /// </summary>
        public void HotspotSelected(long feedId) {
            FeedSelected(feedId, -1L, null);
        }

        public void HotspotCreated(long feedId) {
            FeedSelected(feedId, -1L, null);
        }

        /// <summary>
        /// Reselecting the active screen does nothing. Otherwise the drawer closes, a chat covering
        /// the list slides away, and the main panel gets the screen's fragment from
        /// SidebarFragment.FragmentForScreen. The sidebar highlight is updated here only while
        /// resumed, because OnPostResume updates it on the next resume.
        /// </summary>
        public void ShowScreen(SidebarFragment.ScreenType screen) {
            if (screen == _ActiveScreen) {
                return;
            }
            Core.PlatformUtils.HideKeyboard(this);
            if (_SlidingMenu.IsMenuShowing) {
                _SlidingMenu.ShowContent();
            }
            if (_ThreePaneLayout.CurrentViewState != ThreePaneLayout.ViewState.LeftVisible) {
                ActionBar.Title = _MainTitle;
                _ThreePaneLayout.ShowLeft(true);
            }
            Core.GA.TrackEvent(Core.GA.Category.Navigation, Core.GA.Action.Navigate, screen.ToString(), null);

            _SlidingMenu.SlidingEnabled = screen == SidebarFragment.ScreenType.Chats;

            _ContentFragment = SidebarFragment.FragmentForScreen(screen);
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.main_panel, _ContentFragment, TagContent);
            transaction.Commit();

            _ActiveScreen = screen;
            if (IsResumed) {
                _SidebarFragment.HighlightButton(_ActiveScreen);
            }
            UpdateOrientation();
        }

        /// <summary>
        /// Cast to int for SlidingMenu.Mode; only Right is used, which opens the drawer from the
        /// right edge.
        /// </summary>
        private enum SlidingMenuMode {
            Left = 0,
            Right = 1,
            LeftRight = 2,
        }
    }
}
