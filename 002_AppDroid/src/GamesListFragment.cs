/*
 * Shows the games catalog as a list with a pending-challenge header and lays a two-step tutorial
 * over the activity window. OnCreate builds and registers the view models, OnCreateView builds the
 * list, header and adapter, and OnResume and OnPause attach and detach the games view model and
 * add and remove each event subscription in pairs. When GamesUtil.ShouldShowTutorial is set,
 * OnResume registers a global layout listener, and OnGlobalLayout then removes it and calls
 * showTutorialView. That method builds either the first step, which highlights the first game row
 * and opens the challenge screen, or, once _HasShowntutorial is true, the closing step that clears
 * the flag. Taps on rows open the details or download screen, and long presses may fetch a share
 * link before showing app options.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Core;
using Core.App;
using Core.Model;

namespace App.Droid {
    public class GamesListFragment : ViewModelFragment, IElvoraAppItemLaunch, AppListViewModel.IAppListOptionsProvider, ViewTreeObserver.IOnGlobalLayoutListener, Core.Html.IContextProvider {
        public const int RequestHighScore = 1;

        private ListView _GamesListView;
        /// <summary>
        /// Header row added to the list in OnCreateView, so it takes list position 0 and child
        /// index 0; UpdateChallengeNotification only toggles its visibility and title.
        /// </summary>
        private RelativeLayout _ChallengeNotificationView;
        private TextView _ChallengeNotificationTitle;
        private TextView _ChallengeNotificationMessage;
        /// <summary>
        /// Created in OnCreateView and shared with the adapter; OnStart and OnStop depend on it,
        /// which works because OnCreateView runs before OnStart in the fragment lifecycle.
        /// </summary>
        private OmletBitmapTracker _Tracker;
        private Android.Graphics.Typeface _Typeface;

//Tutorial 
        private FrameLayout tutorialLayout;
        /// <summary>
        /// False means the next showTutorialView call builds step one; true means it builds the
        /// closing step, and OnGlobalLayout then stops waiting for a list row.
        /// </summary>
        private bool _HasShowntutorial = false;


//View Model
        private GamesListViewModel _ViewModel;
        private readonly GamesListViewModel.GamesListDataSource DataSource;
        private TutorialGameListViewModel _TutorialViewModel;
        /// <summary>
        /// Animated pointer from tutorial step one; the overlay's touch handler clears its
        /// animation before leaving for the challenge screen.
        /// </summary>
        private ImageView _FingerImage;
    
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            ElvoraDroidAppItemFactory factory = new ElvoraDroidAppItemFactory();
            factory.GetServerPublishedGames();
            string dataSource = GamesListViewModel.AllGamesDataSource.source;
			_ViewModel = new GamesListViewModel(new ElvoraDroidAppItemFactory(), GamesListViewModel.GetSource(dataSource));
            // Registered view models are presumably handled by the ViewModelFragment base; the
            // games model is also attached and detached by hand in OnResume and OnPause.
            RegisterViewModel(_ViewModel);


            // Loaded once per fragment and reused for the header title, the tutorial text views
            // and the OK button.
            _Typeface = Android.Graphics.Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
         
            _TutorialViewModel = new TutorialGameListViewModel();
            RegisterViewModel(_TutorialViewModel);
        }

        public override void OnStart() {
            base.OnStart();
            _Tracker.OnStart();
        }

        public override void OnStop() {
            _Tracker.OnStop();
            base.OnStop();
        }

        public override void OnBackPressed() {
            // Back only acts while the tutorial overlay exists: it turns the tutorial off for
            // good, empties and hides the overlay, detaches it from the window root and drops the
            // reference, so a later showTutorialView starts fresh.
            if (tutorialLayout != null) {
                GamesUtil.ShouldShowTutorial = false;
                tutorialLayout.RemoveAllViews();
                tutorialLayout.Visibility = ViewStates.Gone;
                FrameLayout rootView = (FrameLayout)(Activity.Window.DecorView.RootView);
                rootView.RemoveView(tutorialLayout);
                tutorialLayout = null;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            _Tracker = new OmletBitmapTracker();

            Activity.Title = _ViewModel.LocalizedOmletArcade;
            View root = inflater.Inflate(Resource.Layout.game_listview, null);
            _GamesListView = root.FindViewById<ListView>(Resource.Id.gamelist_view);

            // create challenge notification
            View header = inflater.Inflate(Resource.Layout.notification_game_header, _GamesListView, false);
            _ChallengeNotificationView = header.FindViewById<RelativeLayout>(Resource.Id.challengeNotification);
            _ChallengeNotificationTitle = header.FindViewById<TextView>(Resource.Id.challenge_notification_title);
            _ChallengeNotificationTitle.Typeface = _Typeface;
            _ChallengeNotificationMessage = header.FindViewById<TextView>(Resource.Id.challenge_notification_message);
            _ChallengeNotificationMessage.Text = GamesListViewModel.LocalizedViewNow;
            // Added as a non-selectable header, so every adapter position is one higher than its
            // index in _ViewModel.Items, hence the e.Position - 1 in the click handlers.
            _GamesListView.AddHeaderView(header, null, false);

            _GamesListView.Adapter = new AllGamesListItemAdapter(_ViewModel, _ViewModel.Factory, _Tracker, this);
            _GamesListView.ItemClick += OnGameItemClicked;
            _GamesListView.ItemLongClick += OnGameItemLongClicked;
            // make sure we are opted into games feature
            if (!GamesUtil.IsGameBetaOptedIn) {
                GamesUtil.OptInToGamesBeta();
            }

            return root;
        }

        public override void OnResume() {
            base.OnResume();

            _ViewModel.Attach();
            // Refreshes the header on every resume, because ChallengeUpdated events raised while
            // paused are missed once the handler is unsubscribed in OnPause.
            UpdateChallengeNotification();


//Tutorial
            if (GamesUtil.ShouldShowTutorial) {
                // The overlay is built from a layout listener rather than here because row
                // positions are only known after the list has been laid out.
                _GamesListView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            }

            // Throws if the host activity lacks IOmletHamburgerBack; OnPause applies the same
            // check before unsubscribing.
            if (Activity is IOmletHamburgerBack == false)
                throw new Exception("Current Activity does not implement IOmletHamburgerBack");

            var omletHamburgerBack = Activity as IOmletHamburgerBack;
            omletHamburgerBack.OnOmletHamburgerPressedListener += OnOmletHamburgerPressed;
            _ChallengeNotificationView.Click += OnChallengeNotificationClicked;

            // These subscriptions and the two above are undone in OnPause; adding one here without
            // removing it there would leave duplicate handlers after each resume.
            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated += HandleChallengeUpdated;
            AppPipelineProvider.Instance.EventCoordinator.GameSettingsChanged += HandleGameSettingsChanged;

        }

        private void showTutorialView() {
            FrameLayout rootView = (FrameLayout)(Activity.Window.DecorView.RootView);
            // On a repeat call the existing overlay is emptied and detached from the root, because
            // it is added back to the root at the end of this method.
            if (tutorialLayout == null) {
                tutorialLayout = new FrameLayout(Activity);
            } else {
                tutorialLayout.RemoveAllViews();
                rootView.RemoveView(tutorialLayout);
            }

            Android.Util.DisplayMetrics size = new Android.Util.DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(size);


            Android.Graphics.Rect visibleRects = new Android.Graphics.Rect();
            Activity.Window.DecorView.GetWindowVisibleDisplayFrame(visibleRects);
            // The top of the visible frame is used as the status bar height, since list child
            // coordinates exclude the status bar and action bar.
            int statusBarOffset = visibleRects.Top;

            if (!_HasShowntutorial) {

                //The tutorial step 1
                View item = _GamesListView.GetChildAt(1);

                float viewPadding = PlatformUtils.ConvertDipToPix(16);
                float textViewPadding = PlatformUtils.ConvertDipToPix(14);

                // On tablets the list sits beside another fragment tagged "1", so its width shifts
                // every horizontal coordinate to window space.
                float tabletOffset = 0;
                if (OmletApp.IsTablet) {
                    Fragment oldFragment = Activity.FragmentManager.FindFragmentByTag("1");
                    if (oldFragment != null) {
                        tabletOffset = oldFragment.View.Width;
                    }
                }

                // Worked example at density 2 with no tablet offset: a row at Left 0, Top 100,
                // Right 720, Height 200, status bar 50 and action bar 112 gives a rectangle of
                // (32, 290, 688, 462).
                Android.Graphics.RectF rectangle = new Android.Graphics.RectF(
                                                       item.Left + viewPadding + tabletOffset, 
                                                       item.Top + statusBarOffset + Activity.ActionBar.Height + textViewPadding, 
                                                       item.Right - viewPadding + tabletOffset, 
                                                       item.Top + statusBarOffset + Activity.ActionBar.Height + item.Height
                                                   );

                GameTutorialView mGameTutorialView = new GameTutorialView(Activity, rectangle, 36.0f);
                tutorialLayout.AddView(mGameTutorialView);

                FrameLayout.LayoutParams circleArrowParams = new FrameLayout.LayoutParams(
                                                                 ViewGroup.LayoutParams.WrapContent, 
                                                                 ViewGroup.LayoutParams.WrapContent
                                                             );
                // The arrow sits 80 dp above the highlighted row's bottom, and 50 dp left of the
                // tablet offset, so on phones part of it is off screen to the left.
                circleArrowParams.TopMargin = (int)rectangle.Bottom - PlatformUtils.ConvertDipToPix(80);
                circleArrowParams.LeftMargin = (int)tabletOffset - PlatformUtils.ConvertDipToPix(50);
                ImageView circleArrowView = new ImageView(Activity);
                circleArrowView.SetImageResource(Resource.Drawable.PopOutArrow);
                tutorialLayout.AddView(circleArrowView, circleArrowParams);

                //Text View
                FrameLayout.LayoutParams textViewParams = new FrameLayout.LayoutParams(
                                                              ViewGroup.LayoutParams.MatchParent, 
                                                              ViewGroup.LayoutParams.WrapContent
                                                          );
                textViewParams.TopMargin = (int)rectangle.Bottom + PlatformUtils.ConvertDipToPix(150);
                textViewParams.LeftMargin = PlatformUtils.ConvertDipToPix(50);
                textViewParams.RightMargin = PlatformUtils.ConvertDipToPix(20);
                textViewParams.Gravity = GravityFlags.CenterHorizontal;

                TypewriterTextView textview = new TypewriterTextView(Activity);
                textview.SetTextColor(Android.Graphics.Color.ParseColor("#ffffff"));
				textview.Typeface = _Typeface;
                textview.TextSize = 20;
                textview.animateText(_TutorialViewModel.LocalizedIntroText);
                tutorialLayout.AddView(textview, textViewParams);
                // Looked up inside the highlighted row; it may be null, and then both the pointer
                // position and the touch handler fall back to treating the whole overlay as the
                // target.
                Button challengeButton = item.FindViewById<Button>(Resource.Id.goToChallenge);


                // Only the finger-up of a tap counts, and nothing happens once the tutorial flag
                // is off, such as after Back cleared it.
                tutorialLayout.Touch += (sender2, event2) => {
                    
                    if (event2.Event.Action != MotionEventActions.Up)
                        return;

                    if (!GamesUtil.ShouldShowTutorial)
                        return;
                    
                    if (challengeButton != null) {
                        Android.Graphics.Rect buttonImageSize = new Android.Graphics.Rect();
                        challengeButton.GetGlobalVisibleRect(buttonImageSize);
                        // The overlay is attached to the decor view root, so the touch coordinates
                        // are compared with the button's global visible rect as a zero-size rect
                        // at the touch point.
                        Android.Graphics.Rect eventRect = new Android.Graphics.Rect((int)event2.Event.GetX(), 
                        	(int)event2.Event.GetY(), (int)event2.Event.GetX(), (int)event2.Event.GetY());
                    
                        if (buttonImageSize.Contains(eventRect)) {
                            _FingerImage.ClearAnimation();
                            Intent intent = new Intent(Activity, typeof(NearbyGameChallengeActivity));
                            // Items[0] is the game in the highlighted row, since child 1 follows
                            // the header in the unscrolled list.
                            intent.PutExtra("ItemId", _ViewModel.Items [0].AppItem.ItemId);
                            Activity.StartActivity(intent);
                            Activity.OverridePendingTransition(Resource.Animation.SlideRightIn, Resource.Animation.SlideRightOut);
                        }
                    } else {
                        System.Console.WriteLine("Game Tutorial Step1: challengeButton is null");
                        _FingerImage.ClearAnimation();
                        Intent intent = new Intent(Activity, typeof(NearbyGameChallengeActivity));
                        intent.PutExtra("ItemId", _ViewModel.Items [0].AppItem.ItemId);
                        Activity.StartActivity(intent);
                        Activity.OverridePendingTransition(Resource.Animation.SlideRightIn, Resource.Animation.SlideRightOut);
                    }
                    };
                FrameLayout.LayoutParams handParams = new FrameLayout.LayoutParams(
                                                                        ViewGroup.LayoutParams.WrapContent,
                                                                        ViewGroup.LayoutParams.WrapContent
                                                                   );
                // The pointer starts at the bottom of the highlighted row, horizontally centred on
                // the challenge button, or at the tablet offset when the button is missing.
                handParams.TopMargin = (int)rectangle.Bottom;
                handParams.LeftMargin = (int)tabletOffset + (challengeButton != null ? challengeButton.Left + challengeButton.Width/2 : 0);
                _FingerImage = new ImageView(Activity);
                _FingerImage.SetImageResource(Resource.Drawable.CtaPointer);
                tutorialLayout.AddView(_FingerImage, handParams);

                // Moves the pointer between 50 px above and 50 px below its position, speeding up
                // each way, for one second per pass, reversing forever until the touch handler
                // clears it.
                Android.Views.Animations.Animation animation = new Android.Views.Animations.TranslateAnimation(0, 0, -50, 50);
                animation.Interpolator = new Android.Views.Animations.AccelerateInterpolator();
                animation.Duration = 1000;
                animation.RepeatCount = Android.Views.Animations.Animation.Infinite;
                animation.RepeatMode = Android.Views.Animations.RepeatMode.Reverse;
                _FingerImage.StartAnimation(animation);
                
                // Set after step one is built, so the next global layout pass that reaches here,
                // after OnResume registers the listener again, builds the closing step.
                _HasShowntutorial = true;
            } else {
                // conclude tutorial
                GameTutorialView mGameTutorialView = new GameTutorialView(Activity, new Android.Graphics.RectF(0, 0, 0, 0), 0.0f);
   
                tutorialLayout.AddView(mGameTutorialView);

                // circle arrow
                FrameLayout.LayoutParams circleArrowParams = new FrameLayout.LayoutParams(
                                                                 ViewGroup.LayoutParams.WrapContent, 
                                                                 ViewGroup.LayoutParams.WrapContent
                                                             );
                circleArrowParams.TopMargin = PlatformUtils.ConvertDipToPix(50);
                circleArrowParams.LeftMargin = -PlatformUtils.ConvertDipToPix(50);
                ImageView circleArrowView = new ImageView(Activity);
                circleArrowView.SetImageResource(Resource.Drawable.PopOutArrow);
                tutorialLayout.AddView(circleArrowView, circleArrowParams);

                // small tutorial
                FrameLayout.LayoutParams littleIntroParams = new FrameLayout.LayoutParams(
                                                                 ViewGroup.LayoutParams.MatchParent,
                                                                 ViewGroup.LayoutParams.WrapContent
                                                             );
                littleIntroParams.TopMargin = PlatformUtils.ConvertDipToPix(100);
                littleIntroParams.LeftMargin = PlatformUtils.ConvertDipToPix(230);
                littleIntroParams.Gravity = GravityFlags.Left|GravityFlags.Top;
                TypewriterTextView tinyTextview = new TypewriterTextView(Activity);
                tinyTextview.SetTextColor(Android.Graphics.Color.ParseColor("#ffffff"));
				tinyTextview.Typeface = _Typeface;
                tinyTextview.TextSize = 20;
                tinyTextview.animateText(_TutorialViewModel.LocalizedBye);
                tutorialLayout.AddView(tinyTextview, littleIntroParams);


                //Text View
                FrameLayout.LayoutParams textViewParams = new FrameLayout.LayoutParams(
                                                              ViewGroup.LayoutParams.MatchParent,
                                                              ViewGroup.LayoutParams.WrapContent
                                                          );
                textViewParams.TopMargin = PlatformUtils.ConvertDipToPix(290);
                textViewParams.LeftMargin = PlatformUtils.ConvertDipToPix(50);
                textViewParams.RightMargin = PlatformUtils.ConvertDipToPix(50);
                textViewParams.Gravity = GravityFlags.CenterHorizontal;
                TypewriterTextView textview = new TypewriterTextView(Activity);
                textview.SetTextColor(Android.Graphics.Color.ParseColor("#ffffff"));
				textview.Typeface = _Typeface;
                textview.TextSize = 20;
                textview.animateText(_TutorialViewModel.LocalizedFinishText);
                tutorialLayout.AddView(textview, textViewParams);



                // OK Button
                FrameLayout.LayoutParams buttonParams = new FrameLayout.LayoutParams(
                                                            PlatformUtils.ConvertDipToPix(170),
                                                            PlatformUtils.ConvertDipToPix(46)
                                                        );

                buttonParams.BottomMargin = PlatformUtils.ConvertDipToPix(80);
                buttonParams.Gravity =  GravityFlags.CenterHorizontal | GravityFlags.Bottom;
                Button buttonView = new Button(Activity);
                buttonView.Text = _TutorialViewModel.LocalizedOK;
                buttonView.Gravity = GravityFlags.Center;
                buttonView.TextSize = 20;
                buttonView.Typeface = _Typeface;
                buttonView.SetTextColor(Android.Graphics.Color.ParseColor("#ffffff"));
                buttonView.SetBackgroundResource(Resource.Drawable.CTA);
                // Only hides the overlay, leaving it attached to the root; the header refresh can
                // show challenges now because the flag was cleared below.
                buttonView.Click += (sender2, event2) => {
                    tutorialLayout.Visibility = ViewStates.Gone;
                    UpdateChallengeNotification();
                };
                tutorialLayout.AddView(buttonView, buttonParams);


                // The overlay stays subscribed to touches but ignores them here, leaving the OK
                // button as the way out.
                tutorialLayout.Touch += (sender2, event2) => {
                    return;
                };
                // Cleared as soon as the closing step is built, so OnResume no longer registers
                // the layout listener and UpdateChallengeNotification may show the header.
                GamesUtil.ShouldShowTutorial = false;

            }
     
            // add all the views at last
            rootView.AddView(tutorialLayout, new LinearLayout.LayoutParams(size.WidthPixels, size.HeightPixels));
        }



        /// <summary>
        /// Runs once per registration, after the first row has been laid out. The listener is removed before the overlay is built, so
        /// later layout passes do not rebuild it. API 16 renamed the remove method, and the old
        /// name is kept for earlier versions.
        /// </summary>
        public void OnGlobalLayout() {

            if (GamesUtil.ShouldShowTutorial) {
                // Step one must wait for the first game row to be laid out to find its position;
                // the closing step draws at fixed offsets and runs on the first pass.
                if (!_HasShowntutorial && _GamesListView.GetChildAt(1) == null)
                    return;
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean) {
                    _GamesListView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                } else {
                    _GamesListView.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
                }

                showTutorialView();
            }
        }

        // listen to click on play button
        private void OnGameItemClicked(object sender, AdapterView.ItemClickEventArgs e) {
           
           // Position 0 is the header and is not clickable, so position 1 maps to Items[0].
           var item = _ViewModel.Items[e.Position - 1];

            GA.TrackEvent(GA.Category.App_catalog, GA.Action.tapped_app_in_catalog, item.DefaultName);

            // Installed games open their details screen; others open the download screen with the
            // same ItemId extra.
            bool isInstalled = DroidGamesUtil.CheckIfGameIsInstalled(item);
            
            if (isInstalled) {
				Intent intent = new Intent(Activity, typeof(GameDetailsActivity));
				intent.PutExtra("ItemId", item.AppItem.ItemId);
				StartActivity(intent);
				Activity.OverridePendingTransition(Resource.Animation.SlideRightIn, Resource.Animation.SlideRightOut);

            } else {
                // download the game first
				Intent intent = new Intent(Activity, typeof(GameDownloadActivity));
				intent.PutExtra("ItemId", item.AppItem.ItemId);
				Activity.StartActivity(intent);
				Activity.OverridePendingTransition(Resource.Animation.SlideRightIn, Resource.Animation.SlideRightOut);

            }
        }

        // listen to on long press
        private async void OnGameItemLongClicked(object sender, AdapterView.ItemLongClickEventArgs e) {
            
            // Uses the same header offset as the click handler; bundled items return before any
            // share lookup.
            var appItem = _ViewModel.Items[e.Position - 1];
            // disable native app share
            if (appItem.IsBundled)
            	return;

            // When HaveShareLink returns true a link is requested; a fresh link is preferred over
            // the item's stored ShareLinkGrant, and if both are null no options are shown at all.
            var shareLinkNeeded = await ItemUtils.HaveShareLink(appItem.ItemId);

            if (shareLinkNeeded) {
                // get new share link grant
                var shareLink = await ItemUtils.GetShareLink(appItem.ItemId);
                
                if (shareLink != null || appItem.ShareLinkGrant != null) {
                    if (shareLink != null)
                        _ViewModel.ShowAppOptions(this, appItem, shareLink);
                    else if (appItem.ShareLinkGrant != null)
                        _ViewModel.ShowAppOptions(this, appItem, appItem.ShareLinkGrant);
                }
            } else {
                // Options are shown without a link when none is needed.
                _ViewModel.ShowAppOptions(this, appItem, null);
            }
        }

        private void OnChallengeNotificationClicked(object sender, EventArgs e) {
            // Records the current time as the moment challenge requests were read before opening
            // the home screen's challenge view.
            GamesUtil.ReadChallengeRequestsTime = CommonUtils.CurrentTimeMillis();

            Intent intent = new Intent(Activity, OmletApp.GetHomeActivityType(Activity));
            intent.PutExtra("ShowChallenges", true);
            intent.SetAction(Intent.ActionMain);
            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.SlideRightIn, Resource.Animation.SlideRightOut);
        }

        public override void OnPause() {
            base.OnPause();

            _ViewModel.Detach();
            // Removed on every pause, not only when the tutorial was pending, so a listener that
            // never fired does not survive to the next resume, which may register it again.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean) {
                _GamesListView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            } else {
                _GamesListView.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
            }
            if (Activity is IOmletHamburgerBack == false)
                throw new Exception("Current Activity does not implement IOmletHamburgerBack");

            var omletHamburgerBack = Activity as IOmletHamburgerBack;
            omletHamburgerBack.OnOmletHamburgerPressedListener -= OnOmletHamburgerPressed;

            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated -= HandleChallengeUpdated;
            AppPipelineProvider.Instance.EventCoordinator.GameSettingsChanged -= HandleGameSettingsChanged;
            _ChallengeNotificationView.Click -= OnChallengeNotificationClicked;
        }

        private void HandleChallengeUpdated(object s, Core.App.EventCoordinator.ChallengeEventArgs e) {
            UpdateChallengeNotification();
        }

        private void HandleGameSettingsChanged(object sender, Core.App.EventCoordinator.GameSettingsChangedEventArgs e) {
            // Of the settings changes, only challenge acceptance affects whether the header is
            // shown.
            if (e.SettingsType == GamesUtil.GameSettings.Type.ACCEPT_CHALLENGE)
                UpdateChallengeNotification();
        }

        private void UpdateChallengeNotification() {
            // The count is taken on the calling thread; only the view changes are passed through
            // DispatchAdapter, since event handlers may call this off the UI thread.
            int numPendingChallenges = GamesUtil.PendingChallengesWithMy();
            new DispatchAdapter().Invoke(() => {
                // The header stays hidden while the tutorial is pending even when challenges
                // exist, so it does not appear under the overlay; one pending challenge with
                // opt-in and no tutorial shows it.
                if (numPendingChallenges > 0 && GamesUtil.IsOptedIn && GamesUtil.ShouldShowTutorial == false) {
                    _ChallengeNotificationTitle.Text = _ViewModel.GetLocalizedChallengeRequest(numPendingChallenges);
                    _ChallengeNotificationView.Visibility = ViewStates.Visible;
                } else {
                    _ChallengeNotificationView.Visibility = ViewStates.Gone;
                }
            });
        }

        public void OnOmletHamburgerPressed() {
            // Only records an analytics event; the hamburger action itself belongs to the
            // activity.
            GA.TrackEvent(GA.Category.App_catalog, GA.Action.app_paging_indicator_clicked, GA.BackLabels.number_of_games);
        }

        public void ShareLink(string shareLink) {
            // Sends the link as plain text through the system chooser, with a localized subject
            // and a body built around the link.
            Intent intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, _ViewModel.LocalizedGetMyApp);
            intent.PutExtra(Intent.ExtraText, _ViewModel.GetLocalizedGetMyAppWithShareLink(shareLink));
            GA.TrackEvent(GA.Category.feed_posts, GA.Action.messages_from_app);
            Activity.StartActivity(Intent.CreateChooser(intent, _ViewModel.LocalizedShare));
        }

        /// <summary>
        /// Returns null, as this fragment has no feed to offer through the interface.
        /// </summary>
        public Feed Feed {
            get {
                return null;
            }
        }

        /// <summary>
        /// This method and ReloadAppDrawer have empty bodies in this fragment.
        /// </summary>
        public void DismissAppDrawer() {
        }

        public void ReloadAppDrawer() {
        }

        /// <summary>
        /// The fragment serves as its own context provider, so its interface members above are what
        /// callers of Context reach.
        /// </summary>
        public Core.Html.IContextProvider Context => this;
    }
}
