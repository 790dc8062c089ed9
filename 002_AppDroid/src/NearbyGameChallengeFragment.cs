/*
 * Shows nearby players for one app item as a stack of swipeable cards, so the user can pass on
 * players, step back one card, report a player or start a challenge. Three slots (previous,
 * current, next) each pair a profile with an inflated card view, and Pass moves them along: next
 * becomes current, current becomes previous, and a new next is then fetched.
 * FetchNextGamerAfterLocation finds a position, either cached or from a fresh fix, before
 * FetchFirstGamer and FetchNextGamer ask the view model for players and load their pictures
 * through the bitmap tracker. OnPause cancels the picture token sources and replaces
 * _ResumedSource, so fetches that finish while paused wait for OnResume before loading. The
 * _Updating flag blocks buttons and touch input while a card animates or a profile screen is open.
 * Tutorial mode swaps the network cards for two fixed robot cards and full-window overlays, built
 * after the first layout pass.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Gartevia;
using Android.Animation;

using App.Droid;

using Core;
using Core.Html;
using Core.Model;
using Core.Nearby;
using Xamarin.Geolocation;

namespace App.Droid
{
    /// <summary>
    /// Fragment showing nearby gamers to challenge.
    /// </summary>
    public class NearbyGameChallengeFragment : ViewModelFragment, INearbyGameChallengeHandler, ViewTreeObserver.IOnGlobalLayoutListener, IContextProvider
    {
        /// <summary>
        /// Created in OnCreate with this fragment as its handler and the item id decoded from the
        /// app item; it supplies the localized texts, player fetches, reports and challenge counts.
        /// </summary>
        private NearbyGameChallengeViewModel _ViewModel;
        private TutorialNearbyGameChallengeViewModel _TutorialViewModel;

        /// <summary>
        /// Decoded from the "ItemId" argument bytes; its ItemId is used again for challenge tokens,
        /// and its ThumbnailHash is used for the game icon on every card.
        /// </summary>
        private ElvoraAppItem _App;

        // Token we cancele if we want to stop loading profile pictures previously started.
        private CancellationTokenSource _CancellationSourceCurrentGamer;
        /// <summary>
        /// Replaced in FetchNextGamer before each next-card picture load; Pass then hands the
        /// source to _CurrentCTS, so it follows the card as the card moves through the slots.
        /// </summary>
        private CancellationTokenSource _CancellationSourceNextGamer;

        // Rrlative layout as imageContainer.
        private RelativeLayout _Container;
        private RelativeLayout _WinCountWrapper;
        /// <summary>
        /// Every card takes this view's layout parameters, and its width sets the size requested
        /// for profile pictures; the tutorial overlays highlight its bounds.
        /// </summary>
        private RelativeLayout _PicturePlaceHolder;
        
        // Title of Activity.
        private TextView _TitleText;
        
        // Button to close the activity.
        private ImageButton _BackButton;
        /// <summary>
        /// Reports the previous gamer while that card is showing, and otherwise the current gamer.
        /// </summary>
        private TextView _ReportButton;

        /// <summary>
        /// Wired to StartChallenge, which challenges whichever card is in front.
        /// </summary>
        private Button _ChallengeButton;

        /// <summary>
        /// Passes the current card to the left through Pass(true, true), so the card flies out
        /// without the swipe tilt.
        /// </summary>
        private Button _RunButton; 
        /// <summary>
        /// Brings back the card most recently passed, through Previous.
        /// </summary>
        private Button _PreviousButton;
        private TextView _PreviousText;
        private TextView _PassText;
        private TextView _ChallengeText;
        private ImageView _PreviousIcon;
        private ImageView _ChallengeImage;
        /// <summary>
        /// The profile slots shift in Pass: next moves to current and current moves to previous.
        /// Previous becomes null after a report or after a block is found, and Previous() then does
        /// nothing.
        /// </summary>
        private NearbyGamerProfile _PreviousGamer;
        private NearbyGamerProfile _CurrentGamer;
        private NearbyGamerProfile _NextGamer;

        // The image loader tracker and configuration
        private OmletBitmapTracker _Tracker;
        /// <summary>
        /// Progress dialog shown while searching. It completes when the first card is shown or when
        /// no location can be found; if it is cancelled instead, the fragment backs out.
        /// </summary>
        private TaskCompletionSource<bool> _FindingDialog;
        /// <summary>
        /// The previous view stays in the container, hidden, after it is dismissed, so Previous can
        /// animate it back; the next Pass removes it.
        /// </summary>
        private View _PreviousGamerView;
        private View _CurrentGamerView;
        /// <summary>
        /// Added at index 0 so it sits behind the current card, and kept Gone until the current
        /// card is touched.
        /// </summary>
        private View _NextGamerView;

        /// <summary>
        /// Pixel size requested for the two tutorial robot bitmaps.
        /// </summary>
        private int ICON_SIZE = PlatformUtils.ConvertDipToPix(200);

        private readonly IInterpolator _BounceInterpolator = new BounceInterpolator();
        private readonly IInterpolator _LinearInterpolator = new LinearInterpolator();
        /// <summary>
        /// True while the touched card tilts left. The Move handlers use it to re-tilt only when
        /// the finger crosses back over the start point.
        /// </summary>
        private bool _HangingLeft;

        /// <summary>
        /// Counts passes since the last challenge; StartChallenge reports it and resets it to zero.
        /// </summary>
        private int _GARunAwayCounter;
        /// <summary>
        /// Raw X of the touch-down point. It is set to -1 once a swipe completes or the finger
        /// lifts.
        /// </summary>
        private float _TouchStartX;
        /// <summary>
        /// Milliseconds derived from DateTime ticks; the Up handlers use it to treat presses
        /// shorter than 250 ms as taps.
        /// </summary>
        private long _TouchStartTime;
        /// <summary>
        /// Set when a drag crosses the pass threshold, so the later Up event and the Run and
        /// Previous buttons ignore input until EnableCurrentGamerTouch clears it.
        /// </summary>
        private bool _SwipeToNext;
        /// <summary>
        /// True while a card animates in or out, or after a tap opened a profile screen. It blocks
        /// buttons, touch handlers and challenges, and is cleared at animation end or in OnResume.
        /// </summary>
        private bool _Updating;
        private Android.Graphics.Typeface _TypeFace;

        /// <summary>
        /// Timeout passed to every Geolocator position request made here.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 6000;

        /// <summary>
        /// Accuracy requested from each Geolocator created here.
        /// </summary>
        public const int DEFAULT_ACCURACY = 10;

        /// <summary>
        /// Read once in OnCreateView. When true, Pass skips its network check and never fetches a
        /// further player.
        /// </summary>
        private bool IsTutorialMode;

        /// <summary>
        /// Full-window overlay attached to the window's decor view; each tutorial step empties and
        /// re-adds it rather than creating a new one.
        /// </summary>
        FrameLayout tutorialLayout;

        /// <summary>
        /// Persisted through OnSaveInstanceState, so the missing-photo prompt is shown only once
        /// per fragment. It is cleared again when the photo request returns.
        /// </summary>
        private bool _AlreadyShowNoProfileThumbnailPrompt = false;

        const string ExtraShowNoProfileThumbnailPrompt = "ExtraShowNoProfileThumbnailPrompt";
        /// <summary>
        /// Request code passed to the photo prompt and matched in OnActivityResult.
        /// </summary>
        const int RequestSetProfilePhoto = 19;

        /// <summary>
        /// Kept in fields so showTutorialView2 can stop their endless animations before rebuilding
        /// the overlay.
        /// </summary>
        private ImageView fingerImage;
        private ImageView rightArrowImage;
        private ImageView leftArrowImage;
        /// <summary>
        /// Token sources belonging to the cards now in the current and previous slots. Pass cancels
        /// the source of the card that falls out of the previous slot.
        /// </summary>
        private CancellationTokenSource _CurrentCTS;
        private CancellationTokenSource _PreviousCTS;
        // Completed in OnResume and replaced in OnPause, so loads held by a pause can continue.
        private TaskCompletionSource<bool> _ResumedSource = new TaskCompletionSource<bool>();

        /// <summary>
        /// The entrance point of the fragment, init a _ViewModel and bind it with
        /// this fragment.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            // The base call comes first, then the saved flag is restored, so a prompt already
            // shown before a recreation is not shown again.
            base.OnCreate(savedInstanceState);

            _AlreadyShowNoProfileThumbnailPrompt = false;
            if (savedInstanceState != null)
            {
                _AlreadyShowNoProfileThumbnailPrompt = savedInstanceState.GetBoolean(ExtraShowNoProfileThumbnailPrompt, false);
            }  

            // The arguments must carry the app item as a byte array under "ItemId"; the factory
            // rebuilds the item from those bytes.
            byte[] appBytes = Arguments.GetByteArray("ItemId");
            // Loaded once and reused for the player names, button labels and tutorial texts.
            _TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
            _App = ElvoraDroidAppItemFactory.GetAppItem(appBytes);
            // The tutorial view model is registered with the base class, while _ViewModel is built
            // directly with this fragment passed as its handler.
            _TutorialViewModel = new TutorialNearbyGameChallengeViewModel();
            RegisterViewModel(_TutorialViewModel);
            _ViewModel = new NearbyGameChallengeViewModel(
                this, JsonUtils.DeserializeObject<LDItemId>(_App.AppItem.ItemId));
        }

        /// <summary>
        /// Creates the view for fragment.
        /// </summary>
        /// <returns>The create view.</returns>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The tracker and both token sources are created for each new view, so cards loaded
            // for an earlier view do not share them.
            _Tracker = new OmletBitmapTracker();
            _CancellationSourceNextGamer = new CancellationTokenSource();
            _CancellationSourceCurrentGamer = new CancellationTokenSource();

            // Inflated with a null root, so the layout's own root parameters are not applied from
            // a parent here.
            View view = inflater.Inflate(Resource.Layout.FragmentNearbyGameChallenge, null);

            _TitleText = view.FindViewById<TextView>(Resource.Id.titleLabel);
            _TitleText.Text = _ViewModel.LocalizedTitle;
            // Tapping the title backs out, exactly like the close button.
            _TitleText.Click += (sender, e) => {
                Activity.OnBackPressed();
            };

            _BackButton = view.FindViewById<ImageButton>(Resource.Id.butClose);
            _BackButton.Click += (sender, e) => {
                Activity.OnBackPressed();
            };
            _ReportButton = view.FindViewById<TextView>(Resource.Id.reportButton);
            _ReportButton.Text = _ViewModel.LocalizedMenuReport;
            
            _ReportButton.Click += (sender, e) => {
                // Reporting does nothing in tutorial mode or without a network connection.
                if(IsTutorialMode || !DroidUtil.CheckIfNetworkAvailable(Activity)){
                    return;
                }
                if(_PreviousGamerView != null && _PreviousGamerView.Visibility == ViewStates.Visible) {
                    _ViewModel.ReportGamer(_PreviousGamer.Account);
                }else{
                    _ViewModel.ReportGamer(_CurrentGamer.Account);
                }
            };
            _Container = view.FindViewById<RelativeLayout>(Resource.Id.image_layout);
            // Cards are rotated and lifted beyond their slot while dragged, so the container must
            // not clip its children or its padding.
            _Container.SetClipChildren(false);
            _Container.SetClipToPadding(false);

            _PicturePlaceHolder = view.FindViewById<RelativeLayout>(Resource.Id.picture_placeholder);
            _ChallengeButton = view.FindViewById<Button>(Resource.Id.challenge_button);
            _RunButton = view.FindViewById<Button>(Resource.Id.runIcon);
            _PreviousButton = view.FindViewById<Button>(Resource.Id.previous_icon);
            _ChallengeImage = view.FindViewById<ImageView>(Resource.Id.challenge_image);
            _PreviousIcon = view.FindViewById<ImageView>(Resource.Id.previousImage);
            _ChallengeText = view.FindViewById<TextView>(Resource.Id.challenge_text);
            _PreviousText = view.FindViewById<TextView>(Resource.Id.previous_text);
            _PreviousText.Text = _ViewModel.LocalizedBack;
            _PassText = view.FindViewById<TextView>(Resource.Id.pass_text);
            _PassText.Text = _ViewModel.LocalizedNext;

            _ChallengeText.Text = _ViewModel.LocalizedChallenge;

            _ChallengeText.Typeface = _TypeFace;
            _PreviousText.Typeface = _TypeFace;
            _PassText.Typeface = _TypeFace;



            _ChallengeButton.Click += StartChallenge;
            _GARunAwayCounter = 0;
            // Ignored while a swipe is settling or an animation runs, so one card cannot be passed
            // twice.
            _RunButton.Click += (sender, e) => {
                if(_SwipeToNext || _Updating){
                    return;
                }
                Pass(true, true);
            };
            _PreviousButton.Click += (sender, e) => {
                if(_SwipeToNext || _Updating){
                    return;
                }
                Previous();
            };
            // Tutorial mode shows robot cards. Otherwise the missing-photo prompt, when it is
            // raised, holds the search back until OnActivityResult calls UpdateScreen.
            IsTutorialMode = GamesUtil.ShouldShowTutorial;
            if (IsTutorialMode)
            {
                InitTutorialViews();
            }
            else
            {
                if (!CheckNoProfileThumbnailPrompt())
                {
                    UpdateScreen();
                }
            }

            return view;
        }

        private void UpdateScreen()
        {
            // The dialog stays open until a first card is shown; if its task ends cancelled, the
            // continuation backs out on the UI thread, checking first that the fragment still has
            // an activity.
            _FindingDialog = PlatformTasks.ProgressDialog(this, _ViewModel.LocalizedPleaseWait, _ViewModel.LocalizedLookingForNearbyPlayers, true);
            _FindingDialog.Task
                .ContinueWith(task => {
                if (task.IsCanceled) {
                    Activity.RunOnUiThread(() => {
                        if (Activity != null) {
                            Activity.OnBackPressed();
                        }
                    });
                }
            });


            // Passing first as true loads both the first card and the one behind it.
            FetchNextGamerAfterLocation(true);

            // The challenge image pulses for as long as the screen is shown.
            StartBreathAnimation(_ChallengeImage);
        }

        /// <summary>
        /// Inits the tutorial views.
        /// </summary>
        private void InitTutorialViews()
        {
            // The current card is inflated before its bitmap arrives, so the global-layout
            // listener can show tutorial step one once sizes are known.
            _CurrentGamerView = Activity.LayoutInflater.Inflate(Resource.Layout.NearbyGamerListView, null);
            _CurrentGamerView.LayoutParameters = _PicturePlaceHolder.LayoutParameters;
            _CurrentGamerView.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            // The callback fills the card with the robot image and tutorial texts, shows a fixed
            // count of 10000 challenges, then adds the card and enables dragging.
            _Tracker.GetBitmapFromResource(Activity, Resource.Drawable.android_robot,ICON_SIZE, _CancellationSourceCurrentGamer.Token, (b, initial) => {
                var playerImage = _CurrentGamerView.FindViewById<RoundedImageView>(Resource.Id.playerImageView);
                playerImage.SetRadius(PlatformUtils.ConvertDipToPix(21));
                playerImage.ImageBitmap = b;

                var playerName = _CurrentGamerView.FindViewById<TextView>(Resource.Id.gamerNameText);
                playerName.Text = _TutorialViewModel.LocalizedOmletAIPlayer;
                playerName.Typeface = _TypeFace;

                var playerLocation = _CurrentGamerView.FindViewById<TextView>(Resource.Id.gamerLocationText);
                playerLocation.Text = _TutorialViewModel.LocalizedEarthLocation;

                var runnedNumber = _CurrentGamerView.FindViewById<TextView>(Resource.Id.gameChallengeCountText);
                runnedNumber.Text = _ViewModel.GetLocalizedChallengeCount(10000L);

                var gameImage = _CurrentGamerView.FindViewById<ImageView>(Resource.Id.gameApp1Icon);
                LoadThumbnail(_App, gameImage);

                _Container.AddView(_CurrentGamerView);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    // ClipToOutline exists only from Lollipop on; turning it off lets the rotated
                    // card draw outside its outline.
                    _CurrentGamerView.ClipToOutline = false;
                }

                EnableCurrentGamerTouch();

                return true;
            }, () => { 
                //broken image
            });

            // An empty profile stands in the next slot, so the null checks in Pass and the Move
            // handler let the tutorial swipe advance.
            var nextGamer = new NearbyGamerProfile();
            _NextGamer = nextGamer;

            // This load uses the current gamer's token source too, so cancelling it in OnPause
            // stops both tutorial bitmaps.
            _Tracker.GetBitmapFromResource(Activity, Resource.Drawable.robot_boy, ICON_SIZE, _CancellationSourceCurrentGamer.Token, (b, initial) => {
                _NextGamerView = Activity.LayoutInflater.Inflate(Resource.Layout.NearbyGamerListView, null);
                _NextGamerView.LayoutParameters = _PicturePlaceHolder.LayoutParameters;
                var playerImage = _NextGamerView.FindViewById<RoundedImageView>(Resource.Id.playerImageView);

                playerImage.SetRadius(PlatformUtils.ConvertDipToPix(21));
                playerImage.ImageBitmap = b;

                var playerName = _NextGamerView.FindViewById<TextView>(Resource.Id.gamerNameText);
                playerName.Text = _TutorialViewModel.LocalizedOmletRobotPlayer;
                playerName.Typeface = _TypeFace;

                var playerLocation = _NextGamerView.FindViewById<ImageView>(Resource.Id.gameApp2Icon);
                playerLocation.Visibility = ViewStates.Gone;

                _NextGamerView.Visibility = ViewStates.Gone;
                // Index 0 places the robot card behind the current one; it stays Gone until the
                // first touch reveals it.
                _Container.AddView(_NextGamerView, 0);

                return true;
            }, () => { 
                //broken image
            });
        }

        public void OnGlobalLayout()
        {
            // Acts only while the tutorial is due. The listener removes itself first, so step one
            // is built after a single layout pass; the method name differs before JellyBean.
            if (GamesUtil.ShouldShowTutorial)
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                {
                    _CurrentGamerView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                }
                else
                {
                    _CurrentGamerView.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
                }
                showTutorialView1();
            }
        }

        private void showTutorialView1() {
            // The overlay goes on the window's decor view root, which is cast to FrameLayout, so
            // it covers the whole window above the fragment.
            var container = (FrameLayout)Activity.Window.DecorView.RootView;

            // On a repeat call the old overlay is emptied and detached before it is rebuilt.
            if(tutorialLayout == null){
                tutorialLayout = new FrameLayout(Activity);
            }else{
                tutorialLayout.RemoveAllViews();
                container.RemoveView(tutorialLayout);
            }
                
            // Init gameTutorial.
            var aimedView = _PicturePlaceHolder;
            Rect rect = new Rect();
            // The top of the visible display frame is added to the placeholder's bounds, so the
            // highlight lines up with the card in window coordinates.
            Activity.Window.DecorView.GetWindowVisibleDisplayFrame(rect);// get view's rect relative to container
            int topMargin = rect.Top;// calculate the top margin

            // The highlight is inset by 2 dip on every side.
            float clipOffset = PlatformUtils.ConvertDipToPix(2);
            var targetRect = new RectF(aimedView.Left + clipOffset,aimedView.Top + topMargin + clipOffset,
                aimedView.Right - clipOffset,aimedView.Bottom + topMargin - clipOffset);

            DisplayMetrics displayMetrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

            var gameTutorial = new GameTutorialView(Activity, targetRect, 65);
            tutorialLayout.AddView(gameTutorial, new FrameLayout.LayoutParams(displayMetrics.WidthPixels, displayMetrics.HeightPixels));

            FrameLayout.LayoutParams arrowParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // Negative margins push the arrow partly past the bottom-right corner.
            arrowParams.Gravity = GravityFlags.Bottom | GravityFlags.Right;
            arrowParams.BottomMargin = -PlatformUtils.ConvertDipToPix(30);
            arrowParams.RightMargin = - PlatformUtils.ConvertDipToPix(10);
            var down_arrowImage = new ImageView(Activity);
            down_arrowImage.SetImageResource(Resource.Drawable.down_arrow);
            tutorialLayout.AddView(down_arrowImage,arrowParams);

            // The tip text spans the screen width less 180 dip, which leaves room for the arrow on
            // the right.
            var textWidth = displayMetrics.WidthPixels - PlatformUtils.ConvertDipToPix(180);
            FrameLayout.LayoutParams tipParams = new FrameLayout.LayoutParams(
                textWidth, ViewGroup.LayoutParams.WrapContent);
            tipParams.Gravity = GravityFlags.Bottom | GravityFlags.Left;
            tipParams.BottomMargin = PlatformUtils.ConvertDipToPix(80);
            tipParams.LeftMargin = PlatformUtils.ConvertDipToPix(20);
            tipParams.RightMargin = PlatformUtils.ConvertDipToPix(20);
            var nameTip1 = new TypewriterTextView(Activity);
            nameTip1.SetTextColor(Color.ParseColor("#ffffff"));
            nameTip1.Typeface = _TypeFace;
            nameTip1.TextSize = 20;
            nameTip1.animateText(_TutorialViewModel.LocalizedStep_1);
            tutorialLayout.AddView(nameTip1, tipParams);

            FrameLayout.LayoutParams leftArrowParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            leftArrowParams.Gravity = GravityFlags.Top | GravityFlags.Left;
            // The arrow is centred on the target vertically: the target's top plus half its
            // height, less 38 dip. For example, a top of 300 and a height of 600 give 450 minus 38
            // dip.
            leftArrowParams.TopMargin = (int)targetRect.Top + (int)targetRect.Height()/2 - PlatformUtils.ConvertDipToPix(38);
            leftArrowParams.LeftMargin = PlatformUtils.ConvertDipToPix(30);
            leftArrowImage = new ImageView(Activity);
            leftArrowImage.SetImageResource(Resource.Drawable.left_arrow_center);

            tutorialLayout.AddView(leftArrowImage,leftArrowParams);
            // A single animation object drives both side arrows; it shakes them for ever,
            // reversing direction on each repeat.
            var arrowAnim = AnimationUtils.LoadAnimation(Activity, Resource.Animation.shake);
            arrowAnim.RepeatMode = RepeatMode.Reverse;
            arrowAnim.RepeatCount = -1;
            arrowAnim.Duration = 1000;
            leftArrowImage.StartAnimation(arrowAnim);

            FrameLayout.LayoutParams rightArrowParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            rightArrowParams.Gravity = GravityFlags.Top | GravityFlags.Right;
            rightArrowParams.TopMargin = (int)targetRect.Top + (int)targetRect.Height()/2 - PlatformUtils.ConvertDipToPix(38);
            rightArrowParams.RightMargin = PlatformUtils.ConvertDipToPix(30);
            rightArrowImage = new ImageView(Activity);
            rightArrowImage.SetImageResource(Resource.Drawable.right_arrow_center);

            tutorialLayout.AddView(rightArrowImage,rightArrowParams);

            rightArrowImage.StartAnimation(arrowAnim);

            FrameLayout.LayoutParams fingerParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            fingerParams.Gravity = GravityFlags.Center;
            fingerImage = new ImageView(Activity);
            fingerImage.SetImageResource(Resource.Drawable.tap_here);

            tutorialLayout.AddView(fingerImage,fingerParams);

            // The finger image sweeps from -150 to +150 pixels horizontally, back and forth for
            // ever, to show the swipe gesture.
            var fingerAnim = new TranslateAnimation( -150, 150, 0, 0);
            fingerAnim.Interpolator = new AccelerateInterpolator();
            fingerAnim.Duration = 1000;
            fingerAnim.RepeatCount = -1;
            fingerAnim.RepeatMode = RepeatMode.Reverse;

            fingerImage.StartAnimation(fingerAnim);

            // The overlay covers the card, so its touches are forwarded to the card handler when
            // they land on the card.
            tutorialLayout.Touch += TutorialTouchHandler;

            container.AddView(tutorialLayout, new FrameLayout.LayoutParams(displayMetrics.WidthPixels, displayMetrics.HeightPixels));
        }

        private void TutorialTouchHandler(object sender, View.TouchEventArgs e)
        {
            if (GamesUtil.ShouldShowTutorial) {
                // A zero-size rect at the touch point is tested against the card's global visible
                // rect; only touches inside the card are forwarded to CurrentGamerTouchHandler.
                Rect scrollBounds = new Rect();
                _CurrentGamerView.GetGlobalVisibleRect(scrollBounds);
                Rect touchBounds = new Rect(
                    (int)e.Event.GetX(), (int)e.Event.GetY(),
                    (int)e.Event.GetX(), (int)e.Event.GetY());
                if (scrollBounds.Contains(touchBounds)) {
                    CurrentGamerTouchHandler(sender, e);
                }
            }
        }
        /// <summary>
        /// Tutorial step two, shown once the robot card is swiped. It stops step one's animations,
        /// rebuilds the overlay with a caption, and adds a challenge button that challenges the
        /// tutorial robot.
        /// </summary>
        private void showTutorialView2() {
            var container = (FrameLayout)Activity.Window.DecorView.RootView;

            if(tutorialLayout == null){
                tutorialLayout = new FrameLayout(Activity);
            }else{
                fingerImage.ClearAnimation();
                rightArrowImage.ClearAnimation();
                leftArrowImage.ClearAnimation();
                tutorialLayout.RemoveAllViews();
                container.RemoveView(tutorialLayout);
            }
                
            var aimedView = _PicturePlaceHolder;
            Rect rect = new Rect();
            Activity.Window.DecorView.GetWindowVisibleDisplayFrame(rect);// get view's rect relative to container
            int topMargin = rect.Top;// calculate the top margin

            float clipOffset = PlatformUtils.ConvertDipToPix(2);
            var targetRect = new RectF(aimedView.Left + clipOffset,aimedView.Top + topMargin + clipOffset,
                aimedView.Right - clipOffset,aimedView.Bottom + topMargin - clipOffset);

            DisplayMetrics displayMetrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

            var gameTutorial = new GameTutorialView(Activity, targetRect, 65);
            tutorialLayout.AddView(gameTutorial, new FrameLayout.LayoutParams(displayMetrics.WidthPixels, displayMetrics.HeightPixels));

            FrameLayout.LayoutParams tutorialTextParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            tutorialTextParams.Gravity = GravityFlags.Left;

            var tutorialText = new TypewriterTextView(Activity);
            tutorialText.SetTextColor(Color.ParseColor("#ffffff"));
            tutorialText.SetBackgroundColor(Color.ParseColor("#cd000000"));
            tutorialText.SetPadding(PlatformUtils.ConvertDipToPix(20), PlatformUtils.ConvertDipToPix(5), PlatformUtils.ConvertDipToPix(20), PlatformUtils.ConvertDipToPix(5));
            // The caption's top sits 65 dip above the target's bottom, and its minimum height is
            // 65 dip, so it covers the lower band of the highlighted card.
            tutorialText.SetY(targetRect.Bottom - PlatformUtils.ConvertDipToPix(65));
            tutorialText.SetMinHeight(PlatformUtils.ConvertDipToPix(65));
            tutorialText.Typeface = _TypeFace;
            tutorialText.TextSize = 20;
            tutorialText.animateText(_TutorialViewModel.LocalizedTutorialText);
            tutorialLayout.AddView(tutorialText, tutorialTextParams);

            FrameLayout.LayoutParams challengeButtonParams = new FrameLayout.LayoutParams(
                PlatformUtils.ConvertDipToPix(120), PlatformUtils.ConvertDipToPix(120));
            challengeButtonParams.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
            challengeButtonParams.BottomMargin = PlatformUtils.ConvertDipToPix(5);

            // A plain button with the yellow oval background takes the click; the pulsing
            // challenge picture and its label are added over it.
            var challengeButtonCover = new Button(Activity);
            challengeButtonCover.SetBackgroundResource(Resource.Drawable.oval_yellow_menu);
            tutorialLayout.AddView(challengeButtonCover, challengeButtonParams);
            challengeButtonCover.Click += StartChallengeElvoraRobot;

            FrameLayout.LayoutParams imageViewParams = new FrameLayout.LayoutParams(
                PlatformUtils.ConvertDipToPix(120), PlatformUtils.ConvertDipToPix(120));
            imageViewParams.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
            imageViewParams.BottomMargin = PlatformUtils.ConvertDipToPix(5);

            var imageView = new ImageView(Activity);
            imageView.SetBackgroundResource(Resource.Drawable.nearby_challenge_pic);
            tutorialLayout.AddView(imageView, imageViewParams);
            // The picture added over the cover button pulses like the real challenge image.
            StartBreathAnimation(imageView);

            FrameLayout.LayoutParams tipParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            tipParams.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
            tipParams.BottomMargin = PlatformUtils.ConvertDipToPix(25);

            var nameTip2 = new TextView(Activity);
            nameTip2.Text = _ViewModel.LocalizedChallenge;
            nameTip2.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
            nameTip2.Typeface = _TypeFace;
            nameTip2.SetTextColor(Color.ParseColor("#ffffff"));
            tutorialLayout.AddView(nameTip2, tipParams);

            container.AddView(tutorialLayout, new FrameLayout.LayoutParams(displayMetrics.WidthPixels, displayMetrics.HeightPixels));

        }


        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);
        }

        public void ReportAndNextGamer()
        {
            // Passes to the left, not from a button, and drops the previous gamer, so a reported
            // player cannot be brought back.
            Pass(true, false, true);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Fresh token sources replace the ones cancelled in OnPause, and _Updating is cleared,
            // which also unblocks input after a profile screen was opened from a tap.
            _CancellationSourceNextGamer = new CancellationTokenSource();
            _CancellationSourceCurrentGamer = new CancellationTokenSource();
            _Updating = false;
            // Releases fetches that OnPause left waiting on this source.
            _ResumedSource.TrySetResult(true);
            // If the current gamer was blocked while the screen was away, a toast is shown and the
            // card is passed, with the previous slot cleared.
            if(_CurrentGamer != null && _CurrentGamer.Account != null && GamesUtil.IsGamerBlocked(_CurrentGamer.Account)){
                PlatformTasks.Toast(this, UserProfileViewModel.LocalizedAlreadyBlocked);
                Pass(true, true, true);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            // A new, uncompleted source makes later fetches wait; cancelling both token sources
            // stops loads in flight and tells the fetches to wait for OnResume.
            _ResumedSource = new TaskCompletionSource<bool>();
            _CancellationSourceNextGamer.Cancel();
            _CancellationSourceCurrentGamer.Cancel();
        }

        public override void OnDestroyView()
        {
            // The tracker is told before the base teardown; OnStart and OnStop forward in the same
            // way, the tracker after the base on start and before it on stop.
            _Tracker.OnDestroyView();
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        public override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Keeps the prompt flag across a recreation, so OnCreate can skip the prompt.
            outState.PutBoolean(ExtraShowNoProfileThumbnailPrompt, _AlreadyShowNoProfileThumbnailPrompt);
        }

        public override async void OnActivityResult (int requestCode, Android.App.Result resultCode, Intent data)
        {
            // After the photo request returns, whatever its result, the flag is cleared and the
            // search starts.
            if (requestCode == RequestSetProfilePhoto)
            {
                _AlreadyShowNoProfileThumbnailPrompt = false;
                UpdateScreen();
            }
        }

        public void StartChallenge(object sender, EventArgs e)
        {
            if (!DroidUtil.CheckIfNetworkAvailable(Activity))
            {
                return;
            }
            // No challenge starts while a card animates or a profile screen is open.
            if(_Updating){
                return;
            }
            GA.TrackEvent(GA.Category.NEARBY, GA.Action.CHALLENGE_BUTTON_CLICKED);
            // The pass count since the last challenge is sent as the event value, then reset to
            // zero.
            GA.TrackEvent(GA.Category.NEARBY, GA.Action.GA_AIM_RUN_AWAY_COUNTER, null, _GARunAwayCounter);
            _GARunAwayCounter = 0;
            string challengedAccount;
            // The previous card, when it is showing and its gamer is kept, wins over the current
            // one; with neither set, nothing happens.
            if(_PreviousGamerView != null && _PreviousGamerView.Visibility == ViewStates.Visible && _PreviousGamer != null){
                challengedAccount = _PreviousGamer.Account;
            }else if(_CurrentGamer != null){
                challengedAccount = _CurrentGamer.Account;
            }else{
                return;
            }
            // The challenge token is built from the chosen account and this app item's id.
            String token = GamesUtil.TokenForNewChallenge(challengedAccount, _App.AppItem.ItemId);;

            // The screen closes only when DroidGamesUtil.StartChallenge returns true.
            var finished = DroidGamesUtil.StartChallenge(this, _App, token);
            if(finished) {
                Activity.Finish();
            }
        }

        public void StartChallengeElvoraRobot(object sender, EventArgs e){
            // The tutorial challenges the fixed tutorial robot account, and the activity is
            // finished before the challenge is started.
            String token = GamesUtil.TokenForNewChallenge(GamesUtil.TutorialRobotAccount, _App.AppItem.ItemId);;
            Activity.Finish();

            DroidGamesUtil.StartChallenge(this, _App, token);
        }

        public void Previous()
        {
            // Needs a previous card and a kept previous gamer; after a report or block the gamer
            // is null, so nothing happens.
            if(_PreviousGamerView == null || _PreviousGamer == null){
                return;
            }

            // When the previous card is already in front, a hint toast is shown instead of a
            // second restore.
            if(_PreviousGamerView.Visibility == ViewStates.Visible){
                Toast.MakeText(Activity, _ViewModel.LocalizedHintBack, ToastLength.Long).Show();
                return;
            }

            // The current card stops taking touches while the previous card comes back over it.
            _CurrentGamerView.Touch -= CurrentGamerTouchHandler;
            // The back control switches to the blue arrow and text colour used when there is
            // nothing more to go back to.
            _PreviousIcon.SetImageResource(Resource.Drawable.arrow_blue);
            _PreviousText.SetTextColor(Color.ParseColor("#1e92b5"));

            Activity.RunOnUiThread(() => {
                _PreviousGamerView.Visibility = ViewStates.Visible;
                _PreviousGamerView.BringToFront();
            });

            // The previous card animates from its dismissed pose back to rest over 200 ms.
            // Rotation and both translations go to 0 and alpha goes from 0 to 1; at the end it
            // takes touches and _Updating is cleared.
            _Updating = true;
            var duration = 200L;
            var rotateAnimator = ValueAnimator.OfFloat(_PreviousGamerView.Rotation, 0);
            rotateAnimator.SetDuration(duration);
            rotateAnimator.Update += (sender, e) => {
                var value = (float) e.Animation.AnimatedValue;
                _PreviousGamerView.Rotation = value;
            };

            var translatorAnimatorX = ValueAnimator.OfFloat(_PreviousGamerView.TranslationX, 0);
            translatorAnimatorX.SetDuration(duration);
            translatorAnimatorX.Update += (sender, e) => {
                var value = (float) e.Animation.AnimatedValue;
                _PreviousGamerView.TranslationX = value;
            };

            var translatorAnimatorY = ValueAnimator.OfFloat(_PreviousGamerView.TranslationY, 0);
            translatorAnimatorY.SetDuration(duration);
            translatorAnimatorY.Update += (sender, e) => {
                var value = (float) e.Animation.AnimatedValue;
                _PreviousGamerView.TranslationY = value;
            };

            var alphaAnimator = ValueAnimator.OfFloat(0, 1);
            alphaAnimator.SetDuration(duration);
            alphaAnimator.Update += (sender, e) => {
                var value = (float) e.Animation.AnimatedValue;
                _PreviousGamerView.Alpha = value;
            };
            alphaAnimator.AnimationEnd += (sender, e) => {
                _PreviousGamerView.Touch += PreviousGamerTouchHandler;
                _Updating = false;
            };

            rotateAnimator.Start();
            translatorAnimatorX.Start();
            translatorAnimatorY.Start();
            alphaAnimator.Start();
        }
            
        /// <summary>
        /// Shows the current gamer view.
        /// </summary>
        public void ShowCurrentGamerView(bool toLeft = true, bool fromButton = false)
        {
            // The back control returns to the u-turn icon and white text, meaning a card can be
            // restored again.
            Activity.RunOnUiThread(() => {
                _PreviousIcon.SetImageResource(Resource.Drawable.arrow_u_turn);
                _PreviousText.SetTextColor(Color.ParseColor("#ffffff"));
            });

            // Sends the previous card away again and gives touch control back to the current card.
            DismissGamerView(_PreviousGamerView, toLeft, fromButton);
            _CurrentGamerView.Touch += CurrentGamerTouchHandler;
        }

        public void Pass(bool toLeft = true, bool fromButton = false, bool removePrevious = false)
        {
            // Offline passes are ignored, except in tutorial mode.
            if(!IsTutorialMode && !DroidUtil.CheckIfNetworkAvailable(Activity)){
                return;
            }
            // While the previous card is showing, a pass only dismisses it back to the current
            // card; removePrevious also drops that gamer, so Previous cannot restore it.
            if(_PreviousGamerView != null && _PreviousGamerView.Visibility == ViewStates.Visible){
                if(removePrevious) {
                    _PreviousGamer = null;
                    Activity.RunOnUiThread(() => {
                        _PreviousIcon.SetImageResource(Resource.Drawable.arrow_blue);
                        _PreviousText.SetTextColor(Color.ParseColor("#1e92b5"));
                    });
                }
                ShowCurrentGamerView(true, true);
                return;
            }
            // No pass happens until the next card's profile and view both exist.
            if(_NextGamerView == null || _NextGamer == null){
                return;
            }
            GA.TrackEvent(GA.Category.NEARBY, GA.Action.PASS_BUTTON_CLICKED);
            _GARunAwayCounter++;

            // The card leaving the previous slot has its picture load cancelled; the token sources
            // then shift one slot.
            if(_PreviousCTS != null) {
                _PreviousCTS.Cancel();
            }
            _PreviousCTS = _CurrentCTS;
            _CurrentCTS = _CancellationSourceNextGamer;

            // The old previous view is removed from the container, and its image view is disposed
            // first.
            if(_PreviousGamerView != null) {
                Activity.RunOnUiThread(() => {
                    var playerImage = _PreviousGamerView.FindViewById<RoundedImageView>(Resource.Id.playerImageView);
                    if(playerImage != null){
                        playerImage.Dispose();                        
                    }
                    _Container.RemoveView(_PreviousGamerView);
                });
            }
            // The current view becomes the previous view before the next view takes its place.
            _PreviousGamerView = _CurrentGamerView;

            Activity.RunOnUiThread(() => {
                _PreviousIcon.SetImageResource(Resource.Drawable.arrow_u_turn);
                _PreviousText.SetTextColor(Color.ParseColor("#ffffff"));
            });

            _CurrentGamerView.Touch -= CurrentGamerTouchHandler;
            _CurrentGamerView = _NextGamerView;
            _CurrentGamerView.Visibility = ViewStates.Visible;
            _NextGamerView = null;

            // With removePrevious the gamer being passed is not kept, and the back control shows
            // the blue arrow; otherwise the passed gamer becomes the previous one.
            if(removePrevious) {
                _PreviousGamer = null;
                Activity.RunOnUiThread(() => {
                    _PreviousIcon.SetImageResource(Resource.Drawable.arrow_blue);
                    _PreviousText.SetTextColor(Color.ParseColor("#1e92b5"));
                });
            }else{
                _PreviousGamer = _CurrentGamer;
            }
            _CurrentGamer = _NextGamer;
            _NextGamer = null;
            // Animates the passed card out; the swipe direction sets the side it leaves on.
            DismissGamerView(_PreviousGamerView, toLeft, fromButton);
            // The tutorial has only two cards, so no further player is fetched in tutorial mode.
            if(!IsTutorialMode) {
                FetchNextGamerAfterLocation(false);
            }
        }

        /// <summary>
        /// Fetchs the next gamer after get a valid locations.
        /// </summary>
        public async void FetchNextGamerAfterLocation(bool first)
        {
            Xamarin.Geolocation.Position position;
            Core.Nearby.Location location;
            bool useCure = false;
            // The shared cached location is used unless it is null or its latitude is -999; either
            // case asks for a fresh fix.
            location = GamesUtil.CurrentLocation;
            if(location == null){
                useCure = true;
            }else if(location.Lat == -999){
                useCure = true;
            }
            if(useCure)
            {
                // Waits for a fresh fix, stores it as the shared current location, then loads the
                // first card if requested and always loads the next one.
                var locator = new Geolocator(Activity) { DesiredAccuracy = DEFAULT_ACCURACY };
                try {
                    position = await locator.GetPositionAsync(timeout: DEFAULT_TIMEOUT);
                    var lat = position.Latitude;
                    var lng = position.Longitude;
                    location = new Core.Nearby.Location{
                        Time = DateTime.Now,
                        Lat = position.Latitude,
                        Lng = position.Longitude
                    };
                    GamesUtil.CurrentLocation = location;
                    if(first) {
                        FetchFirstGamer(location.Lat, location.Lng);
                    }
                    FetchNextGamer(location.Lat, location.Lng, !first);
                }catch(System.Exception)
                {
                    // When the fix fails, an earlier location is reused. If its latitude is also
                    // -999, the dialog is closed and the no-location alert backs out of the
                    // screen.
                    location = GamesUtil.ReusePreviousLocation();
                    if(location.Lat == -999){
                        _FindingDialog.TrySetResult(true);
                        NoLocation();
                    }else{
                        if(first) {
                            FetchFirstGamer(location.Lat, location.Lng);
                        }
                        FetchNextGamer(location.Lat, location.Lng, !first);
                    }
                }
            }else
            {
                // Refresh the cached position in the background.
                #pragma warning disable   
                Task.Run(async ()=>{
                    var locator2 = new Geolocator(Activity) { DesiredAccuracy = DEFAULT_ACCURACY };
                    position = await locator2.GetPositionAsync(timeout: DEFAULT_TIMEOUT);
                    var lat = position.Latitude;
                    var lng = position.Longitude;
                    location = new Core.Nearby.Location{
                        Time = DateTime.Now,
                        Lat = position.Latitude,
                        Lng = position.Longitude
                    };
                    GamesUtil.CurrentLocation = location;
                }).IgnoreExceptions();
                #pragma warning restore
                // The cached location is used at once, while the fix started above refreshes the
                // shared location for later calls; errors from that fix are ignored.
                if(first){
                    FetchFirstGamer(location.Lat, location.Lng);
                }
                FetchNextGamer(location.Lat, location.Lng, !first);
            }
        }

        /// <summary>
        /// Checks the no profile thumbnail prompt.
        /// </summary>
        bool CheckNoProfileThumbnailPrompt()
        {
            // With no profile thumbnail hash the photo prompt is shown once. The flag is returned
            // rather than show, so a flag restored from saved state also holds UpdateScreen back.
            bool show = _ViewModel.Identity.ThumbnailHash == null;
            if (show && !_AlreadyShowNoProfileThumbnailPrompt)
            {
                _AlreadyShowNoProfileThumbnailPrompt = true;
                DroidGamesUtil.NoProfileThumbnailPrompt(this, RequestSetProfilePhoto);
            }
            return _AlreadyShowNoProfileThumbnailPrompt;
        }

        public async void NoLocation()
        {
            // After the user closes the alert, the fragment backs out.
            await PlatformTasks.AlertDialog(this, _ViewModel.LocalizedNoLocationTitle, _ViewModel.LocalizedNoLocation);
            Activity.OnBackPressed();
        }

        /// <summary>
        /// Fetchs the first gamer.
        /// </summary>
        public async void FetchFirstGamer(double lat, double lng)
        {

            // Passing false as the last argument turns off the await toast for the first fetch.
            _CurrentGamer = await _ViewModel.NextGamer(lat, lng, false);

            // With no player found, the no-challengers alert is shown and the fragment backs out,
            // even when the alert itself throws.
            if(_CurrentGamer == null){
                try {
                    await PlatformTasks.AlertDialog(this, _ViewModel.LocalizedNoChallengersTitle, _ViewModel.LocalizedNoChallengers);
                    Activity.OnBackPressed();
                    return;
                }catch{
                    Activity.OnBackPressed();
                    return;
                }
            }
            // A player without a profile gets the bad-network alert and the same exit.
            if(_CurrentGamer.Profile == null){
                try {
                    await PlatformTasks.AlertDialog(this, _ViewModel.LocalizedBadNetworkTitle, _ViewModel.LocalizedBadNetwork);
                    Activity.OnBackPressed();
                    return;
                }catch{
                    Activity.OnBackPressed();
                    return;
                }
            }
            // Picture loads are keyed by the hash of the profile picture link.
            var hash = GarteviaBlobProcessor.HashForGarteviaUrl(_CurrentGamer.Profile.ProfilePictureLink);
            // A source cancelled by OnPause holds this load until OnResume; then the old source is
            // replaced to drop any earlier load for this slot.
            if(_CancellationSourceCurrentGamer.Token.IsCancellationRequested) {
                await _ResumedSource.Task;
            }
            // Any earlier load for the current slot is cancelled, and a new source is taken for
            // this picture.
            _CancellationSourceCurrentGamer.Cancel();
            _CancellationSourceCurrentGamer = new CancellationTokenSource();

            Activity.RunOnUiThread(() => {
                // The card is built inside the bitmap callback, so it appears only after its
                // picture loads; it is then added on top and made draggable.
                _Tracker.GetProfileBitmapFromHash(hash, _PicturePlaceHolder.Width, BlobFilter.None, _CancellationSourceCurrentGamer.Token, (b, initial) => {
                    _CurrentGamerView = Activity.LayoutInflater.Inflate(Resource.Layout.NearbyGamerListView, null);
                    _CurrentGamerView.LayoutParameters = _PicturePlaceHolder.LayoutParameters;
                    var playerImage = _CurrentGamerView.FindViewById<RoundedImageView>(Resource.Id.playerImageView);
                    playerImage.SetRadius(PlatformUtils.ConvertDipToPix(21));
                    playerImage.ImageBitmap = b;

                    var playerName = _CurrentGamerView.FindViewById<TextView>(Resource.Id.gamerNameText);
                    playerName.Text = _CurrentGamer.Profile.Name;
                    playerName.Typeface = _TypeFace;

                    var playerLocation = _CurrentGamerView.FindViewById<TextView>(Resource.Id.gamerLocationText);
                    playerLocation.Text = _ViewModel.Location;
                    
                    var runnedNumber = _CurrentGamerView.FindViewById<TextView>(Resource.Id.gameChallengeCountText);
                    // The challenge count arrives separately and is posted back through
                    // DispatchAdapter; if it fails the count text is left as it is.
                    _ViewModel.GetChallengesCount(_CurrentGamer.Account).ContinueWith(t => {
                        var count = t.Result;
                        new DispatchAdapter().Invoke(() => {
                            runnedNumber.Text = _ViewModel.GetLocalizedChallengeCount(count);
                        });
                    }).IgnoreExceptions();

                    var gameImage = _CurrentGamerView.FindViewById<ImageView>(Resource.Id.gameApp1Icon);
                    LoadThumbnail(_App, gameImage);

                    _Container.AddView(_CurrentGamerView);

                    if(Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop){
                        _CurrentGamerView.ClipToOutline = false;
                    }

                    EnableCurrentGamerTouch();
                    // The progress dialog closes only once the first card is shown.
                    _FindingDialog.TrySetResult(true);

                    return true;
                    }, () => {
                });
            });
        }

        /// <summary>
        /// Fetchs the next gamer.
        /// </summary>
        public async void FetchNextGamer(double lat, double lng, bool ShowAwaitToast = false)
        {

            // ShowAwaitToast is false only for the first fetch, in FetchNextGamerAfterLocation.
            _NextGamer = await _ViewModel.NextGamer(lat, lng, ShowAwaitToast);

            // With no further player the next slot stays empty, so Pass and the swipe threshold do
            // nothing.
            if(_NextGamer == null){
                return;
            }
            // A player without a profile clears the slot, then the bad-network alert backs out of
            // the screen.
            if(_NextGamer.Profile == null){
                _NextGamer = null;
                try {
                    await PlatformTasks.AlertDialog(this, _ViewModel.LocalizedBadNetworkTitle, _ViewModel.LocalizedBadNetwork);
                    Activity.OnBackPressed();
                    return;
                }catch{
                    Activity.OnBackPressed();
                    return;
                }
            }
            var hash = GarteviaBlobProcessor.HashForGarteviaUrl(_NextGamer.Profile.ProfilePictureLink);

            // Waits for OnResume if OnPause cancelled the source; then takes a new source for this
            // picture, which Pass tracks via _CurrentCTS.
            if(_CancellationSourceNextGamer.Token.IsCancellationRequested) {
                await _ResumedSource.Task;
            }
            // A new source is taken without cancelling the old one, since Pass already holds the
            // old one as _CurrentCTS.
            _CancellationSourceNextGamer = new CancellationTokenSource();
            // The card is inflated and inserted behind the current one at once, hidden; its text
            // and picture fill in afterwards.
            _NextGamerView = Activity.LayoutInflater.Inflate(Resource.Layout.NearbyGamerListView, null);
            _NextGamerView.LayoutParameters = _PicturePlaceHolder.LayoutParameters;
            _NextGamerView.Visibility = ViewStates.Gone;
            _Container.AddView(_NextGamerView, 0);
            // Re-enables dragging of the current card, since the swipe that triggered this fetch
            // set _SwipeToNext.
            if(_CurrentGamerView!= null) {
                EnableCurrentGamerTouch();
            }

            // The view and gamer are captured in locals, so a Pass that runs before these
            // callbacks cannot send the updates to a different card.
            var updateGamerView = _NextGamerView;
            var updateGamer = _NextGamer;

            Activity.RunOnUiThread(() => {
                var playerName = updateGamerView.FindViewById<TextView>(Resource.Id.gamerNameText);
                playerName.Text = updateGamer.Profile.Name;
                playerName.Typeface = _TypeFace;

                var playerLocation = updateGamerView.FindViewById<TextView>(Resource.Id.gamerLocationText);
                playerLocation.Text = _ViewModel.Location;

                var runnedNumber = updateGamerView.FindViewById<TextView>(Resource.Id.gameChallengeCountText);
                _ViewModel.GetChallengesCount(updateGamer.Account).ContinueWith(t => {
                    var count = t.Result;
                    new DispatchAdapter().Invoke(() => {
                        runnedNumber.Text = _ViewModel.GetLocalizedChallengeCount(count);
                    });
                }).IgnoreExceptions();

                var gameImage = updateGamerView.FindViewById<ImageView>(Resource.Id.gameApp1Icon);
                LoadThumbnail(_App, gameImage);

                // The picture loads last and goes into the captured view, under the source taken
                // above.
                _Tracker.GetProfileBitmapFromHash(hash, _PicturePlaceHolder.Width, BlobFilter.None, _CancellationSourceNextGamer.Token, (b, initial) => {
                    var playerImage = updateGamerView.FindViewById<RoundedImageView>(Resource.Id.playerImageView);
                    playerImage.SetRadius(PlatformUtils.ConvertDipToPix(21));
                    playerImage.ImageBitmap = b;
                    return true;
                }, () => {
                });
            });
        }

        public void CurrentGamerTouchHandler(object sender, View.TouchEventArgs e)
        {
            // Touches are ignored while a card animates or a profile screen is open.
            if(_Updating){
                return;
            }
            // Any touch reveals the waiting next card behind the one being dragged.
            if(_NextGamerView != null && _NextGamerView.Visibility != ViewStates.Visible){
                Activity.RunOnUiThread(() => {
                    _NextGamerView.Visibility = ViewStates.Visible;
                });
            }
            switch(e.Event.Action)
            {
                // Records where and when the press began and lifts the card with a left tilt.
                case MotionEventActions.Down:
                    _SwipeToNext = false;
                    _TouchStartX = e.Event.RawX;
                    _TouchStartTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    FloatGamerViewLeft(_CurrentGamerView);
                    break;
                case MotionEventActions.Move:
                    // The pass threshold is a quarter of the screen width times the density. A
                    // width of 360 at density 3 gives 270 pixels, so a 300-pixel leftward drag
                    // gives a percentage of about 1.11.
                    var finishWidth = PlatformUtils.ScreenRect.Size.Width * PlatformUtils.ScreenDensity * 0.25f;
                    var difference = _TouchStartX - e.Event.RawX;
                    var percentage = difference / finishWidth;
                    
                    // The tilt flips only when the finger crosses the start point, not on every
                    // move.
                    if(e.Event.RawX < _TouchStartX && !_HangingLeft) {
                        FloatGamerViewLeft(_CurrentGamerView);
                    } else if(e.Event.RawX > _TouchStartX && _HangingLeft) {
                        FloatGamerViewRight(_CurrentGamerView);
                    }

                    // Past the threshold, with a next card ready, the card is passed: to the left
                    // for leftward drags. In tutorial mode this also shows step two.
                    if(percentage > 1 || percentage < -1) {
                        if(_NextGamer != null) {
                            if(IsTutorialMode){
                                showTutorialView2();
                            }
                            _SwipeToNext = true;
                            _TouchStartX = -1;
                            Activity.RunOnUiThread(() => {
                                if(Activity != null){
                                    Pass(percentage > 1, false);
                                }
                            });
                            break;
                        }
                    }
                    var rotate = Math.Abs(percentage);
                    Activity.RunOnUiThread(() => {
                        if(Activity != null) {
                            // The card follows the finger and rises by a fifth of the drag plus
                            // 100 pixels; a drag of 100 pixels gives TranslationX -100 and
                            // TranslationY -120.
                            _CurrentGamerView.TranslationX = -difference;
                            _CurrentGamerView.TranslationY = - (Math.Abs(difference) / 5) - 100;
                        }
                    });
                    break;
                case MotionEventActions.Up:
                    // After a swipe the release is ignored, because Pass already moved the cards.
                    if(_SwipeToNext) {
                        return;
                    }
                    difference = _TouchStartX - e.Event.RawX;
                    _TouchStartX = -1;
                    var currentTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    // A press under 250 ms with less than 10 pixels of leftward travel counts as a
                    // tap and opens the player's profile, unless in tutorial mode or offline.
                    if(currentTime - _TouchStartTime < 250 && difference < 10) {
                        if(IsTutorialMode ||  !DroidUtil.CheckIfNetworkAvailable(Activity)){
                            return;
                        }
                        // Input stays blocked until OnResume clears the flag when the user returns
                        // from the profile screen.
                        _Updating = true;
                        var intent = new Intent(Activity, typeof(GamerProfileActivity));
                        intent.PutExtra("gamerid", _CurrentGamer.Account);
                        Activity.StartActivity(intent);
                        Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.not_move);
                    }
                    // Every release that does not pass the card puts it back at rest.
                    ResetGamerView(_CurrentGamerView);
                    break;
            }
        }

        public void PreviousGamerTouchHandler(object sender, View.TouchEventArgs e)
        {
            if(_Updating){
                return;
            }
            switch(e.Event.Action)
            {
                case MotionEventActions.Down:
                    _SwipeToNext = false;
                    _TouchStartX = e.Event.RawX;
                    _TouchStartTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    FloatGamerViewLeft(_PreviousGamerView);
                    break;
                case MotionEventActions.Move:
                    var finishWidth = PlatformUtils.ScreenRect.Size.Width * PlatformUtils.ScreenDensity * 0.25f;
                    var difference = _TouchStartX - e.Event.RawX;
                    var percentage = difference / finishWidth;
                    

                    if(e.Event.RawX < _TouchStartX && !_HangingLeft) {
                        FloatGamerViewLeft(_PreviousGamerView);
                    } else if(e.Event.RawX > _TouchStartX && _HangingLeft) {
                        FloatGamerViewRight(_PreviousGamerView);
                    }

                    // Past the threshold, and only while a next gamer exists, the previous card is
                    // sent away so the current card shows again.
                    if(percentage > 1 || percentage < -1) {
                        if(_NextGamer != null) {
                            _TouchStartX = -1;
                            Activity.RunOnUiThread(() => {
                                ShowCurrentGamerView(percentage > 1, false);
                            });
                            break;
                        }
                    }
                    var rotate = Math.Abs(percentage);
                    Activity.RunOnUiThread(() => {
                        _PreviousGamerView.TranslationX = - difference;
                        _PreviousGamerView.TranslationY = - (Math.Abs(difference) / 5) - 100;
                    });
                    break;
                case MotionEventActions.Up:
                    if(_SwipeToNext) {
                        return;
                    }
                    difference = _TouchStartX - e.Event.RawX;
                    _TouchStartX = -1;
                    var currentTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    // The && binds before the ||, so a tap, or any release in tutorial mode, opens
                    // the previous gamer's profile.
                    if(currentTime - _TouchStartTime < 250 && difference < 10 || IsTutorialMode){
                        _Updating = true;
                        var intent = new Intent(Activity, typeof(GamerProfileActivity));
                        intent.PutExtra("gamerid", _PreviousGamer.Account);
                        Activity.StartActivity(intent);
                        Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.not_move);
                    }
                    ResetGamerView(_PreviousGamerView);
                    break;
            }
        }
        public void FloatGamerViewLeft(View targetView)
        {
            // Marks a left tilt, lifts the card 150 pixels, and rotates it from 0 to -12 degrees
            // over 100 ms.
            _HangingLeft = true;
            if(Activity!=null) {
                Activity.RunOnUiThread(() => {
                    targetView.TranslationY = - 150;
                });
            }

            var rotateAnimator = ValueAnimator.OfFloat(0, -12);
            rotateAnimator.SetDuration(100);

            rotateAnimator.Update += (sender, e) =>
            {
                var value = (float)e.Animation.AnimatedValue;
                // The rotation stops as soon as a dismiss or restore sets _Updating, so it does
                // not fight that animation.
                if(_Updating) {
                    rotateAnimator.Cancel();
                    return;
                }
                targetView.Rotation = value;
            };
            rotateAnimator.Start();


        }
        public void FloatGamerViewRight(View targetView)
        {
            // Marks a right tilt and rotates toward +12 degrees, starting from the current card's
            // rotation.
            _HangingLeft = false;
            if(Activity!=null) {
                Activity.RunOnUiThread(() => {
                    targetView.TranslationY = - 150;
                });
            }

            var rotateAnimator = ValueAnimator.OfFloat(_CurrentGamerView.Rotation, 12);
            rotateAnimator.SetDuration(100);

            rotateAnimator.Update += (sender, e) =>
            {
                var value = (float)e.Animation.AnimatedValue;
                if(_Updating) {
                    rotateAnimator.Cancel();
                    return;
                }
                targetView.Rotation = value;
            };
            rotateAnimator.Start();
        }
        public void ResetGamerView(View targetView)
        {
            if(Activity!=null) {
                Activity.RunOnUiThread(() => {
                    // The translation snaps back at once, while the rotation eases back to 0 over
                    // 100 ms.
                    targetView.TranslationY = 0;
                    targetView.TranslationX = 0;
                });
            }

            var rotateAnimator = ValueAnimator.OfFloat(targetView.Rotation, 0);
            rotateAnimator.SetDuration(100);
            rotateAnimator.Update += (sender, e) =>
            {
                var value = (float)e.Animation.AnimatedValue;
                targetView.Rotation = value;
            };
            rotateAnimator.Start();
        }
        public void DismissGamerView(View targetView, bool toLeft = true, bool fromButton = false)
        {
            // Blocks input for the 200 ms the card takes to leave; the end handler hides it and
            // clears the flag.
            _Updating = true;
            var duration = 200L;
            // A multiplier of 1 for left sends the card to -500 pixels at -15 degrees; -1 sends it
            // to +500 at +15.
            var multiplier = toLeft ? 1 : -1;
            var translationX = targetView.TranslationX;
            // Button passes start from the card's resting place and add the rotation; swipes keep
            // the position and tilt the finger left.
            if(fromButton) {
                translationX = 0;
            }
            var rotateAnimator = ValueAnimator.OfFloat(0, -15 * multiplier);
            rotateAnimator.SetDuration(duration);
            rotateAnimator.Update += (sender, e) =>
            {
                var value = (float)e.Animation.AnimatedValue;
                targetView.Rotation = value;
            };
            var translateAnimator = ValueAnimator.OfFloat(translationX, -500 * multiplier);
            translateAnimator.SetDuration(duration);
            translateAnimator.Update += (sender, e) =>
            {
                var value = (float) e.Animation.AnimatedValue;
                targetView.TranslationX = value;

            };
            // The alpha fades from 1 to 0 in both directions, since 0 times either multiplier is
            // 0.
            var alphaAnimator = ValueAnimator.OfFloat(1, 0 * multiplier);
            alphaAnimator.SetDuration(duration);
            alphaAnimator.Update += (sender, e) =>
            {
                var value = (float) e.Animation.AnimatedValue;
                targetView.Alpha = value;
            };
            alphaAnimator.AnimationEnd += (sender, e) =>
            {
                targetView.Visibility = ViewStates.Gone;
                _Updating = false;
            };
            if(fromButton){
                rotateAnimator.Start();
            }
            alphaAnimator.Start();
            translateAnimator.Start();
        }
        public void StartBreathAnimation(View targetView){            
            // The scale pulses between 1 and 11/12 (about 0.917) every second, reversing on each
            // repeat, for ever.
            var scaleDownAnimator = ValueAnimator.OfFloat(1, (float)11 / 12);
            scaleDownAnimator.SetDuration(1000);
            scaleDownAnimator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
            scaleDownAnimator.RepeatCount = -1;
            scaleDownAnimator.Update += (sender, e) =>
            {
                var value = (float) e.Animation.AnimatedValue;
                targetView.ScaleX = value;
                targetView.ScaleY = value;
            };
            scaleDownAnimator.Start();
        }

        public void EnableCurrentGamerTouch()
        {
            // Clears the swipe mark, reveals the waiting next card, then subscribes the current
            // card to the drag handler.
            _SwipeToNext = false;
            if(_NextGamerView != null && _NextGamerView.Visibility != ViewStates.Visible){
                Activity.RunOnUiThread(() => {
                    _NextGamerView.Visibility = ViewStates.Visible;
                });
            }
            _CurrentGamerView.Touch += CurrentGamerTouchHandler;
        }
        /// <summary>
        /// Load the thumbnail for this post.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        private async Task LoadThumbnail(ElvoraAppItem app, ImageView icon)
        {
            // The item's own thumbnail (its icon blob), at the icon's size; with none the icon is
            // left as it is.
            if (app.ThumbnailHash != null)
            {
                // The icon is fetched at the icon's layout width; callers do not await this, so
                // the game icon fills in later.
                var cachedBitmap = await OmletBitmapLoader.GetAppIconBitmapAsync(icon.Context, app.ThumbnailHash, icon.LayoutParameters.Width, CancellationToken.None);
                icon.SetImageBitmap(cachedBitmap.Bitmap);
            }
        }

        public override void OnBackPressed ()
        {
            // Only reports the back press to GA.TrackEvent with a default label; the base method
            // is not called here.
            GA.TrackEvent(GA.Category.NEARBY, GA.Action.BACK_BUTTON_PRESSED, default(GA.BackLabels));
        }
    }
}
