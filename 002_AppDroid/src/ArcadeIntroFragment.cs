/*
 * Shows an animated intro in which the user's avatar and three fixed opponent avatars pop up in
 * turn, then swaps the scene for a welcome panel offering to join or skip. OnCreateView binds
 * every view, gives it the view model's localized text and the bundled font, and registers it with
 * the bitmap tracker. It then builds one AnimatorSet and calls UpdateScreen, which loads the four
 * avatars. The callback for the user's own bitmap is what starts the sequence. When the set ends,
 * or is cancelled by a touch or by OnStop, showWelcomePage hides the scene and reveals the welcome
 * frame, and _IsAnimationFinished then keeps later bitmap callbacks from restarting it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core;
using Core.Model;
using Core.Html;
using Core.Nearby;

namespace App.Droid
{
	public class ArcadeIntroFragment : ViewModelFragment, View.IOnTouchListener
	{
		private OmletBitmapTracker _Tracker;
		private ArcadeIntroViewModel _ViewModel;
		private TextView _ArcadeTitle;
		private TextView _ArcadeDescription;
		private TextView _WelcomeTitle;
		private TextView _WelcomeSubtitle;
		private TextView _WelcomeMessage;
		private RelativeLayout _ContentFrame;
		private RelativeLayout _ContentFrameShadow;

		private RoundedImageView _MeIcon;
		private CancellationTokenSource _MeIconCancellationTokenSource;
		private RelativeLayout _MeIconWrapper;
		private TextView _MeName;

		private RoundedImageView _OpponentIcon_1;
		private RelativeLayout _OpponentIconWrapper_1;
		private CancellationTokenSource _OpponentCancellationTokenSource_1;
		private TextView _OpponentName;

		private RoundedImageView _OpponentIcon_2;
		private RelativeLayout _OpponentIconWrapper_2;
		private CancellationTokenSource _OpponentCancellationTokenSource_2;

		private RoundedImageView _OpponentIcon_3;
		private RelativeLayout _OpponentIconWrapper_3;
		private CancellationTokenSource _OpponentCancellationTokenSource_3;

		private ImageView _ChallengeImage;
		private TextView _ChallengeText;
		private TextView _VSText;
		private RelativeLayout _WelcomeFrame;
		private Button joinButton;
		private TextView notNowText;
		Typeface _TypeFace;
		/// <summary>
		/// Composite animation built in setupAnimations. Its end and cancel events both lead to
		/// showWelcomePage, and OnStop and OnTouch cancel it.
		/// </summary>
		AnimatorSet _AllAnimatorSet;
		/// <summary>
		/// Set by showWelcomePage and cleared by UpdateScreen; while false, every delivery of the
		/// user's avatar bitmap calls startAnimations.
		/// </summary>
		bool _IsAnimationFinished;

		/// <summary>
		/// Pixel size for 115 dip. Profile icons fall back to it when their layout width is not a
		/// positive pixel count, and drawable avatars are always decoded at this size.
		/// </summary>
		private int ICON_SIZE = PlatformUtils.ConvertDipToPix (115);

		/// <summary>
		/// Shared by the popup and enlarge animators, so each of them ends with the same bounce.
		/// </summary>
		private readonly IInterpolator AnimationInterpolator = new BounceInterpolator ();

		public ArcadeIntroFragment () : base ()
		{
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// The tablet home activity keeps its action bar; any other host hides it for this
			// intro.
			if (!(Activity is HomeActivityTablet)) {
				Activity.ActionBar.Hide ();
			}
			// we are entering the games showing path, so set that Games do show
			GamesUtil.SetAnyGameInteractionToTrue();

			// Created here because OnCreateView reads its localized strings and needs it to exist
			// first.
			_ViewModel = new ArcadeIntroViewModel ();
			RegisterViewModel (_ViewModel);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			
			// A new tracker for each view; the views registered below are covered by its OnStart,
			// OnStop and OnDestroyView calls.
			this._Tracker = new OmletBitmapTracker ();

			_TypeFace = Typeface.CreateFromAsset (Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");


			var rootView = inflater.Inflate (Resource.Layout.arcade_intro_fragment, null);
			// Touches anywhere on the root reach OnTouch, which lets the user skip the animation.
			rootView.SetOnTouchListener (this);

			_ArcadeTitle = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroHeaderTitle);
			_ArcadeTitle.Text = _ViewModel.LocalizedHeaderTitle;
			_ArcadeTitle.Typeface = _TypeFace;
			_Tracker.RegisterDispose (_ArcadeTitle);

			_ArcadeDescription = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroHeaderSubtitle);
			_ArcadeDescription.Text = _ViewModel.LocalizedHeaderSubtitle;
			_ArcadeDescription.Typeface = _TypeFace;
			_Tracker.RegisterDispose (_ArcadeDescription);

			_ContentFrame = rootView.FindViewById<RelativeLayout> (Resource.Id.arcadeIntroContentFrame);
			_Tracker.RegisterDispose (_ContentFrame);

			_ContentFrameShadow = rootView.FindViewById<RelativeLayout> (Resource.Id.arcadeIntroContentFrameShadow);
			_Tracker.RegisterDispose (_ContentFrameShadow);


			_MeIconWrapper = rootView.FindViewById<RelativeLayout> (Resource.Id.arcadeIntroYou);
			_Tracker.RegisterDispose (_MeIconWrapper);
			_MeIcon = rootView.FindViewById<RoundedImageView> (Resource.Id.arcadeIntroYouIcon);
			_Tracker.RegisterDispose (_MeIcon);

			_MeName = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroYouName);
			_MeName.Text = _ViewModel.LocalizedYOU;
			_MeName.Typeface = _TypeFace;
			_Tracker.RegisterDispose (_MeName);
			// One token source per avatar load; OnDestroyView cancels all four so late bitmaps are
			// not delivered to views that are gone.
			_MeIconCancellationTokenSource = new CancellationTokenSource ();


			_OpponentIconWrapper_1 = rootView.FindViewById<RelativeLayout> (Resource.Id.arcadeIntroOpponent1);
			_Tracker.RegisterDispose (_OpponentIconWrapper_1);

			_OpponentIcon_1 = rootView.FindViewById<RoundedImageView> (Resource.Id.arcadeIntroOpponentIcon1);
			_Tracker.RegisterDispose (_OpponentIcon_1);

			// One name label is shared by all three opponents. Each opponent's popup rewrites its
			// text when that popup starts.
			_OpponentName = rootView.FindViewById<TextView> (Resource.Id.arcatdeIntroOpponentName1);
			_OpponentName.Typeface = _TypeFace;
			_Tracker.RegisterDispose (_OpponentName);

			_OpponentCancellationTokenSource_1 = new CancellationTokenSource ();


			_OpponentIconWrapper_2 = rootView.FindViewById<RelativeLayout> (Resource.Id.arcadeIntroOpponent2);
			_Tracker.RegisterDispose (_OpponentIconWrapper_2);
			_OpponentIcon_2 = rootView.FindViewById<RoundedImageView> (Resource.Id.arcadeIntroOpponentIcon2);
			_Tracker.RegisterDispose (_OpponentIcon_2);
			_OpponentCancellationTokenSource_2 = new CancellationTokenSource ();

			_OpponentIconWrapper_3 = rootView.FindViewById<RelativeLayout> (Resource.Id.arcadeIntroOpponent3);
			_Tracker.RegisterDispose (_OpponentIconWrapper_3);
			_OpponentIcon_3 = rootView.FindViewById<RoundedImageView> (Resource.Id.arcadeIntroOpponentIcon3);
			_Tracker.RegisterDispose (_OpponentIcon_3);
			_OpponentCancellationTokenSource_3 = new CancellationTokenSource ();

			_ChallengeImage = rootView.FindViewById<ImageView> (Resource.Id.arcadeIntroChallengeImage);
			_Tracker.RegisterDispose (_ChallengeImage);

			_ChallengeText = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroChallengeText);
			_ChallengeText.Text = _ViewModel.LocalizedCHALLENGE;
			_ChallengeText.Typeface = _TypeFace;
			// Negative rotation tilts the label 12 degrees counterclockwise.
			_ChallengeText.Rotation = -12f;
			_Tracker.RegisterDispose (_ChallengeText);


			_VSText = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroVsText);
			_VSText.Typeface = _TypeFace;
			_VSText.Text = _ViewModel.LocalizedVS;
			_Tracker.RegisterDispose (_VSText);


			_WelcomeFrame = rootView.FindViewById<RelativeLayout> (Resource.Id.arcadeIntroWelcomeFrame);
			_Tracker.RegisterDispose (_WelcomeFrame);

			_WelcomeTitle = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroWelcomeTitle);
			_WelcomeTitle.Text = _ViewModel.LocalizedFrameTitle;
			_WelcomeTitle.Typeface = _TypeFace;
			_Tracker.RegisterDispose (_WelcomeTitle);

			_WelcomeSubtitle = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroWelcomeSubtitle);
			_WelcomeSubtitle.Text = _ViewModel.LocalizedFrameSubtitle;
			_Tracker.RegisterDispose (_WelcomeSubtitle);

			_WelcomeMessage = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroWelcomeMessage);
			_WelcomeMessage.Text = _ViewModel.LocalizedFrameDescription;
			_Tracker.RegisterDispose (_WelcomeMessage);

			joinButton = rootView.FindViewById<Button> (Resource.Id.arcadeIntroButton);
			// Both click handlers are detached again in OnDestroyView.
			joinButton.Click += joinBeta;
			joinButton.Typeface = _TypeFace;
			joinButton.Text = _ViewModel.LocalizedButtonJoin;
			_Tracker.RegisterDispose (joinButton);

			notNowText = rootView.FindViewById<TextView> (Resource.Id.arcadeIntroNoNow);
			notNowText.Click += notJoinNow;
			notNowText.Typeface = _TypeFace;
			notNowText.Text = _ViewModel.LocalizedButtonNotNow;
			_Tracker.RegisterDispose (notNowText);



			// The set must exist before UpdateScreen runs, because a bitmap callback can call
			// startAnimations on it.
			setupAnimations ();

			UpdateScreen ();

			return rootView;
		}

		public override void OnDestroyView ()
		{
			_MeIconCancellationTokenSource.Cancel ();
			_OpponentCancellationTokenSource_1.Cancel ();
			_OpponentCancellationTokenSource_2.Cancel ();
			_OpponentCancellationTokenSource_3.Cancel ();

			notNowText.Click -= notJoinNow;
			joinButton.Click -= joinBeta;
			// Detached so that later end or cancel events no longer run showWelcomePage against
			// this fragment's views.
			_AllAnimatorSet.AnimationEnd -= showWelcomePage;
			_AllAnimatorSet.AnimationCancel -= showWelcomePage;
			_Tracker.OnDestroyView ();
			base.OnDestroyView ();
		}

		public override void OnStart ()
		{
			base.OnStart ();
			_Tracker.OnStart ();
		}

		public override void OnResume ()
		{
			base.OnResume ();


		}

		public override void OnPause ()
		{
			base.OnPause ();
		}

		public override void OnStop ()
		{
			// Cancelling a running set raises AnimationCancel, so stopping the fragment
			// mid-sequence also leaves it on the welcome panel.
			stopAnimations ();
			_Tracker.OnStop ();
			base.OnStop ();
		}

		/// <summary>
		/// Resets the finished flag so the next avatar delivery can start the sequence again. It
		/// then requests the user's avatar by the default identity's thumbnail hash, and the three
		/// opponents from bundled drawables.
		/// </summary>
		public async void UpdateScreen ()
		{
			_IsAnimationFinished = false;
			var avatarHash = Core.App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity.ThumbnailHash);
			LoadProfileIcon (_MeIcon, avatarHash, _MeIconCancellationTokenSource);
			LoadProfileIcon (_OpponentIcon_1, null, _OpponentCancellationTokenSource_1, Resource.Drawable.pothead);
			LoadProfileIcon (_OpponentIcon_2, null, _OpponentCancellationTokenSource_2, Resource.Drawable.ghost);
			LoadProfileIcon (_OpponentIcon_3, null, _OpponentCancellationTokenSource_3, Resource.Drawable.fairy);
		}

		/// <summary>
		/// Timeline, with 1300 ms of lead-in per order step. The user and the first opponent pop at
		/// 0 ms, the second opponent at 1300 ms, the third at 2600 ms, and the challenge image and
		/// text at 3900 ms. The first two opponents pop out again afterwards, while the user, the
		/// third opponent and the challenge stay. After the third opponent's set finishes, the user
		/// and the third opponent are enlarged together.
		/// </summary>
		private void setupAnimations ()
		{

			_AllAnimatorSet = new AnimatorSet ();

			AnimatorSet popup1Animator = createPopupAnimator (1, _MeIconWrapper, _MeName, _ViewModel.LocalizedYOU, false);
			AnimatorSet popup2Animator = createPopupAnimator (1, _OpponentIconWrapper_1, _OpponentName, _ViewModel.LocalizedBen);
			AnimatorSet popup3Animator = createPopupAnimator (2, _OpponentIconWrapper_2, _OpponentName, _ViewModel.LocalizedMary);
			AnimatorSet popup4Animator = createPopupAnimator (3, _OpponentIconWrapper_3, _OpponentName, _ViewModel.LocalizedKelly, false);
			AnimatorSet popupChallengeImageAnimator = createPopupAnimator (4, _ChallengeImage, null, null, false);
			AnimatorSet popupChallengeTextAnimator = createPopupAnimator (4, _ChallengeText, null, null, false);

			AnimatorSet enlargeMeAnimator = createEnlargeAnimator (_MeIconWrapper);
			AnimatorSet enlargeOpponent4Animator = createEnlargeAnimator (_OpponentIconWrapper_3);

			// 1 popup for each icon
			_AllAnimatorSet.PlayTogether (new Animator[] { popup1Animator, popup2Animator, popup3Animator, popup4Animator, popupChallengeImageAnimator, popupChallengeTextAnimator });
			// Play reuses the popup4Animator node already in the set, so the enlarge step is
			// chained after it instead of starting with everything else.
			_AllAnimatorSet.Play (popup4Animator).Before (enlargeMeAnimator);
			_AllAnimatorSet.Play (enlargeMeAnimator).With (enlargeOpponent4Animator);

			// Both events lead to the welcome panel, so it appears whether the sequence completes
			// or is cut short.
			_AllAnimatorSet.AnimationEnd += showWelcomePage;
			_AllAnimatorSet.AnimationCancel += showWelcomePage;
		}

		/// <summary>
		/// Builds the lead-in, the popup and an optional pop-out for one view. The lead-in animates
		/// alpha from 0 to 0, so it only keeps the view transparent for 1300 × (order − 1) ms:
		/// order 1 gives 0 ms, order 3 gives 2600 ms. The popup comes from the my_popup_animator
		/// resource, retargeted to the view. Its start makes the view visible and, when a label is
		/// given, shows the label with this view's name.
		/// </summary>
		private AnimatorSet createPopupAnimator (int order, View iconWrapperView, TextView nameTextView, string name, bool thenHide = true)
		{
			var fadeInAnimator = ObjectAnimator.OfFloat (iconWrapperView, "alpha", 0.0f, 0.0f);
			fadeInAnimator.SetDuration (1300 * (order - 1));

			AnimatorSet popup1Animator = (AnimatorSet)AnimatorInflater.LoadAnimator (Activity, Resource.Animator.my_popup_animator);
			popup1Animator.SetTarget (iconWrapperView);
			popup1Animator.SetInterpolator (AnimationInterpolator);
			popup1Animator.AnimationStart += delegate {
				iconWrapperView.Visibility = ViewStates.Visible;
				if (nameTextView != null) {
					nameTextView.Visibility = ViewStates.Visible;
					nameTextView.Text = name;
				}
			};

			AnimatorSet result = new AnimatorSet ();
			result.Play (fadeInAnimator).Before (popup1Animator);

			// With thenHide, the my_popup_animator_out resource plays on the same view right after
			// the popup.
			if (thenHide) {
				AnimatorSet popup1AnimatorOut = (AnimatorSet)AnimatorInflater.LoadAnimator (Activity, Resource.Animator.my_popup_animator_out);
				popup1AnimatorOut.SetTarget (iconWrapperView);
				result.Play (popup1Animator).Before (popup1AnimatorOut);
			} 
			return result;
		}

		/// <summary>
		/// Loads the emphasized popup resource onto the view with the shared bounce interpolator;
		/// the caller decides when it plays.
		/// </summary>
		private AnimatorSet createEnlargeAnimator (View iconWrapperView)
		{
			AnimatorSet popup1AnimatorEmphasized = (AnimatorSet)AnimatorInflater.LoadAnimator (Activity, Resource.Animator.my_popup_animator_emphasized);
			popup1AnimatorEmphasized.SetTarget (iconWrapperView);
			popup1AnimatorEmphasized.SetInterpolator (AnimationInterpolator);
			return popup1AnimatorEmphasized;
		}

		private void startAnimations ()
		{
			_AllAnimatorSet.Start ();
		}

		private void stopAnimations ()
		{
			_AllAnimatorSet.Cancel ();
		}

		private void LoadProfileIcon (RoundedImageView icon, byte[] hash, CancellationTokenSource cancellationSource, int resourceId = 0)
		{
			// Uses the layout width in pixels. Zero, or a negative layout constant such as
			// match_parent or wrap_content, falls back to ICON_SIZE.
			int iconSize = icon.LayoutParameters.Width;
			if (iconSize <= 0) 
				iconSize = ICON_SIZE;

			// resourceId 0 means the icon is loaded by profile hash. Only this path's bitmap
			// callback starts the animation, so the user's avatar gates the intro and the drawable
			// loads never start it.
			if (resourceId == 0) {
				_Tracker.GetProfileBitmapFromHash (hash, iconSize, BlobFilter.None, cancellationSource.Token, delegate (Bitmap b, bool initial) {
					icon.ImageBitmap = b;
					if (!_IsAnimationFinished)
						startAnimations ();

					return true;
				}, delegate() {
					icon.ImageBitmap = null;
				}, false);
			} else {
				// Drawable avatars decode at ICON_SIZE regardless of the width read above.
				_Tracker.GetBitmapFromResource (Activity, resourceId, ICON_SIZE,
					cancellationSource.Token, delegate (Bitmap b, bool initial) {
						icon.ImageBitmap = b;
						return true;
					}, delegate () {
						icon.ImageBitmap = null;
					});
			}
		}

		/// <summary>
		/// Handles both the end and the cancel of the composite set. It only changes visibility, so
		/// running it more than once gives the same result.
		/// </summary>
		private void showWelcomePage (Object sender, EventArgs e)
		{
			_IsAnimationFinished = true;
			_ContentFrameShadow.Visibility = ViewStates.Invisible;

			_OpponentIconWrapper_1.Visibility = ViewStates.Invisible;
			_OpponentIconWrapper_2.Visibility = ViewStates.Invisible;
			_OpponentIconWrapper_3.Visibility = ViewStates.Invisible;
			_MeIconWrapper.Visibility = ViewStates.Invisible;
			_MeName.Visibility = ViewStates.Invisible;
			_OpponentName.Visibility = ViewStates.Invisible;

			_ChallengeImage.Visibility = ViewStates.Invisible;
			_ChallengeText.Visibility = ViewStates.Invisible;
			_VSText.Visibility = ViewStates.Invisible;
			_WelcomeFrame.Visibility = ViewStates.Visible;
		}

		void joinBeta (object sender, EventArgs e)
		{	
			// Sets the beta flag, then passes OptInToGaming's result to
			// ExceptionSupport.IgnoreExceptions without awaiting it, so navigation continues right
			// away.
			GamesUtil.OptInToGamesBeta ();
			ExceptionSupport.IgnoreExceptions (GamesUtil.OptInToGaming (true, true), true);
			// Opens the home activity type returned for this activity, with extras asking it to
			// show games and the game tutorial.
			Intent intent = new Intent (Activity, OmletApp.GetHomeActivityType (Activity));
			intent.PutExtra ("ShowGames", true);
			intent.PutExtra ("KEY_SHOULD_SHOW_GAME_TUTORIAL", true);
			intent.SetAction (Intent.ActionMain);
			StartActivity (intent);
			// Slides the new screen in from the right while the current one stays in place.
			Activity.OverridePendingTransition (Resource.Animator.slide_in_right, Resource.Animator.no_change);

			// add shortcut icon to home screen
			AddShortcut ();
			GamesUtil.CacheLocationIfNeeded (this, true);
			GA.TrackEvent (GA.Category.Arcade, GA.Action.JoinArcadeBeta, null, null);
		}

		void notJoinNow (object sender, EventArgs e)
		{
			// On the phone layout the sliding menu is also toggled after switching to chats. Any
			// other host is handled as the tablet home activity.
			if (Activity is HomeActivityPhone) {
				((HomeActivityPhone)Activity).ShowScreen (SidebarFragment.ScreenType.Chats);
				((HomeActivityPhone)Activity).SlidingMenu.Toggle ();
			} else {
				((HomeActivityTablet)Activity).ShowScreen (SidebarFragment.ScreenType.Chats);
			}
		}

		/// <summary>
		/// Asks the launcher, by broadcast, to place a home-screen shortcut that opens the launch
		/// activity with ShowGames set. Setting the duplicate extra to false asks the launcher not
		/// to add a second copy when one already exists.
		/// </summary>
		private void AddShortcut ()
		{
			
			Intent shortcutIntent = new Intent (Activity, typeof(OmletLaunchActivity));
			shortcutIntent.PutExtra ("ShowGames", true);
			shortcutIntent.SetAction (Intent.ActionMain);

			Intent.ShortcutIconResource iconResource = Intent.ShortcutIconResource.FromContext (Activity, Resource.Drawable.ic_launcher);
			Intent showArcadeIntent = new Intent ();
			showArcadeIntent.PutExtra (Intent.ExtraShortcutIntent, shortcutIntent);
			showArcadeIntent.PutExtra (Intent.ExtraShortcutName, "Omlet Arcade");
			showArcadeIntent.PutExtra (Intent.ExtraShortcutIconResource, iconResource);
			showArcadeIntent.PutExtra ("duplicate", false);
			showArcadeIntent.SetAction ("com.android.launcher.action.INSTALL_SHORTCUT");
			Activity.SendBroadcast (showArcadeIntent);
		}

		public bool OnTouch (View v, MotionEvent e)
		{
			// A touch-down while the set is running cancels it, which jumps straight to the
			// welcome panel through AnimationCancel. The event is then passed to the activity, and
			// the activity's result is returned.
			if (e.Action == MotionEventActions.Down && _AllAnimatorSet.IsRunning)
				stopAnimations ();
			return Activity.OnTouchEvent (e);
		}
	}
}
