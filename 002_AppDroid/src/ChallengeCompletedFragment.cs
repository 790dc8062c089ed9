/*
 * Shows the result screen after a challenge between the user and an opponent ends, built from a
 * ChallengeCompletedViewModel that OnCreate creates from the fragment arguments. OnCreateView
 * inflates the layout, binds views and the font, and creates one cancellation source per image. It
 * then starts the async UpdateScreen, which fetches the opponent profile, styles both player cards
 * by the outcome and starts image loads through one shared bitmap tracker. The buttons start a new
 * challenge or open a chat feed, tapping the opponent icon opens their profile, and OnDestroyView
 * unhooks handlers and cancels pending image loads.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Core;
using Core.Model;

namespace App.Droid
{
	/// <summary>
	/// Implements the click listener itself so it can be set directly on the opponent icon; the
	/// other buttons are wired through Click events instead.
	/// </summary>
	public class ChallengeCompletedFragment 
		:   ViewModelFragment
		,   View.IOnClickListener
	{
		#region Fields

		View _Screen;
		/// <summary>
		/// Loads the bitmaps for both profile icons and the game icon; its OnStart, OnStop and
		/// OnDestroyView calls are forwarded from the matching fragment lifecycle methods.
		/// </summary>
		OmletBitmapTracker _Tracker;
		ChallengeCompletedViewModel _ViewModel;

		//View TabHost
		OutlineTextView _ChallengeStatus;
		LinearLayout _MessageButtonLayout;
		ImageButton _CloseButton;
		Button _ChallengeButton;
		Button _MessageButton;
		TextView _ChallengeText;
		TextView _MessageText;
		Typeface _TypeFace;

		//Opponent Card
		TextView _OpponentName;
		TextView _OpponentScore;
		TextView _OpponentScoreText;
		RoundedImageView _OpponentIcon;
		ImageView _OpponentWinImage;
		View _OpponentWinGlow;
		RelativeLayout _OpponentLayout;
		/// <summary>
		/// Its token goes to the tracker for the opponent image load and it is cancelled in
		/// OnDestroyView; the two other sources below work the same way for their images.
		/// </summary>
		CancellationTokenSource _OpponentIconCancellationTokenSource;

		//Me Card
		TextView _MeName;
		TextView _MeScore;
		TextView _MeScoreText;
		RoundedImageView _MeIcon;
		ImageView _MeWinImage;
		View _MeWinGlow;
		RelativeLayout _MeLayout;
		CancellationTokenSource _MeIconCancellationTokenSource;

		//GameInfo
		ImageView _GameIconImageView;
		CancellationTokenSource _GameIconCancellationTokenSource;

		#endregion

		#region Public 

		public ChallengeCompletedFragment ()
		{}

		#endregion

		#region Overrides

		public override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// A missing id becomes an empty string and a missing score becomes -1 before both are
			// passed to the view model; OnCreateView handles the case where the view model has no
			// Challenge.
			var encodedChallenge = Arguments.GetString("encodedchallengeid") ?? string.Empty;
			long score = Arguments.GetLong("zaldaria.intent.extra.GAME_SCORE", -1); 
			_TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
			_ViewModel = new ChallengeCompletedViewModel (encodedChallenge, score);

			RegisterViewModel (_ViewModel);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker ();
			_Screen = (ViewGroup)inflater.Inflate(Resource.Layout.challenge_completed_fragment, null);

			// Without a challenge every field below stays null and the bare layout is returned
			// after starting the error dialog; OnDestroyView relies on _CloseButton being null in
			// this case.
			if (null == _ViewModel.Challenge) {
				this.ProblemLoadingChallenge ();
				return _Screen;
			}

			var status = _Screen.FindViewById<TextView> (Resource.Id.challenge_status_text);
			status.Typeface = _TypeFace;

			_ChallengeStatus = _Screen.FindViewById<OutlineTextView> (Resource.Id.ChallengeStatus);
			_ChallengeStatus.Typeface = _TypeFace;

			_MeIcon = _Screen.FindViewById<RoundedImageView> (Resource.Id.MeProfileImage);
			_MeName = _Screen.FindViewById<TextView> (Resource.Id.me_name);
			_MeName.Text = _ViewModel.LocalizedYourScore;
			_MeName.Typeface = _TypeFace;
			_MeLayout = _Screen.FindViewById<RelativeLayout> (Resource.Id.MeLayout);

			_MeScore = _Screen.FindViewById<TextView> (Resource.Id.MeScore);
			_MeScore.Typeface = _TypeFace;
			_MeWinImage = _Screen.FindViewById<ImageView> (Resource.Id.MeWinImage);
			_MeWinGlow = _Screen.FindViewById<View> (Resource.Id.me_win_glow);


			_OpponentIcon = _Screen.FindViewById<RoundedImageView> (Resource.Id.OpponentProfileImage);
			_OpponentLayout = _Screen.FindViewById<RelativeLayout> (Resource.Id.OpponentMedallionLayout);
			_OpponentName = _Screen.FindViewById<TextView> (Resource.Id.opponent_name);
			_OpponentName.Typeface = _TypeFace;

			_OpponentScore = _Screen.FindViewById<TextView> (Resource.Id.OpponentScore);
			_OpponentScore.Typeface = _TypeFace;
			_OpponentWinImage = _Screen.FindViewById<ImageView> (Resource.Id.OpponentWinImage);
			_OpponentWinGlow = _Screen.FindViewById<View> (Resource.Id.opponent_win_glow);

			_ChallengeText = _Screen.FindViewById<TextView> (Resource.Id.ChallengeButtonText);
			_ChallengeText.Text = _ViewModel.LocalizedCHALLENGE;
			_ChallengeText.Typeface = _TypeFace;

			_MessageText = _Screen.FindViewById<TextView> (Resource.Id.MessageButtonText);
			_MessageText.Text = _ViewModel.LocalizedMESSAGE;
			_MessageText.Typeface = _TypeFace;

			// Created here rather than in OnCreate so each new view gets fresh tokens after
			// OnDestroyView cancelled the previous ones.
			_MeIconCancellationTokenSource = new CancellationTokenSource ();
			_OpponentIconCancellationTokenSource = new CancellationTokenSource ();

			_CloseButton = _Screen.FindViewById<ImageButton> (Resource.Id.close_button);
			_CloseButton.Click += OnClose;

			_ChallengeButton = _Screen.FindViewById<Button>(Resource.Id.challenge_button);
			_ChallengeButton.Click += OnChallenge;

			_MessageButton = _Screen.FindViewById<Button>(Resource.Id.MessageButton);
			_MessageButton.Click += OnCreateFeed;

			_MessageButtonLayout = _Screen.FindViewById<LinearLayout> (Resource.Id.MessageButtonLayout);

			_OpponentIcon.SetOnClickListener(this);

			_GameIconImageView = _Screen.FindViewById<ImageView> (Resource.Id.game_icon);

			_GameIconCancellationTokenSource = new CancellationTokenSource ();

			// Called last because it touches every view found above; it returns to this method at
			// its first await and finishes later.
			UpdateScreen ();

			return _Screen;
		}

		public override void OnResume ()
		{
			base.OnResume ();

			// Checked on every resume, so if the opponent was blocked elsewhere, returning to this
			// screen shows a toast and closes the activity.
			if (_ViewModel.OpponentId != null && GamesUtil.IsGamerBlocked(_ViewModel.OpponentId))
			{
				PlatformTasks.Toast(this, UserProfileViewModel.LocalizedAlreadyBlocked, false);
				Activity.Finish ();
			}
		}

		// Launch gamer profile
		public void OnClick(View V)
		{
			// Without network the tap does nothing further.
			if (!DroidUtil.CheckIfNetworkAvailable(Activity))
			{
				return;
			}

			Intent newSingleFragment = new Intent(Activity, typeof(GamerProfileActivity));
			newSingleFragment.PutExtra("gamerid", _ViewModel.OpponentId);
			StartActivity(newSingleFragment);
		}

		public async void UpdateScreen()
		{
			// A null profile is treated as a network error: the alert is awaited and the screen
			// backs out, and if the dialog throws, backing out still happens.
			var opponent = await _ViewModel.GetContactProfile ();
			if (opponent == null)
			{
				try
				{
					await PlatformTasks.AlertDialog(
						this,
						_ViewModel.LocalizedNetworkErrorTitle,
						_ViewModel.LocalizedNetworkError);

					Activity.OnBackPressed (); 
				}
				catch (Exception)
				{
					Activity.OnBackPressed (); 
				}
				return;
			}

			// The returned task is not awaited, so the game icon loads while the outcome styling
			// below runs.
			LoadAppThumbnail (ElvoraDroidAppItemFactory.GetAppItem (_ViewModel.Challenge.EncodedGameId), _GameIconImageView, _GameIconCancellationTokenSource); 

			// Each outcome sets the status text and colour, both scores and the message-button
			// visibility. Win and loss enlarge the winner's medallion layout to 93dip and icon to
			// 85dip with a glow; run-away outcomes show "-" for the player who left and hide
			// messaging. YouRunAway keeps the challenge button text set in OnCreateView.
			switch (_ViewModel._ChallengeStatus) {
				case ChallengeCompletedViewModel.ChallengeStatus.YouWin:
					_ChallengeText.Text = _ViewModel.LocalizedREMATCH;
					_ChallengeStatus.Text = _ViewModel.LocalizedWon;
					_ChallengeStatus.SetTextColor(Color.ParseColor("#fff000"));

					_MeLayout.LayoutParameters.Width  = PlatformUtils.ConvertDipToPix(93);
					_MeLayout.LayoutParameters.Height = PlatformUtils.ConvertDipToPix(93);
					_MeLayout.SetBackgroundResource (Resource.Drawable.gold_glow);

					_MeIcon.LayoutParameters.Width = PlatformUtils.ConvertDipToPix(85);
					_MeIcon.LayoutParameters.Height = PlatformUtils.ConvertDipToPix(85);

					_MeWinImage.Visibility = ViewStates.Visible;
					_MessageButton.Visibility = ViewStates.Visible; 
					_MessageButtonLayout.Visibility = ViewStates.Visible; 
					_MeWinGlow.Visibility = ViewStates.Visible;

					_MeScore.Text = _ViewModel.YouScore;
					_OpponentScore.Text = _ViewModel.EnemyScore;
					break;
				case ChallengeCompletedViewModel.ChallengeStatus.YouLose:
					_ChallengeText.Text = _ViewModel.LocalizedREMATCH;
					_ChallengeStatus.Text = _ViewModel.LocalizedLose;

					_OpponentLayout.LayoutParameters.Width  = PlatformUtils.ConvertDipToPix(93);
					_OpponentLayout.LayoutParameters.Height = PlatformUtils.ConvertDipToPix(93);
					_OpponentLayout.SetBackgroundResource (Resource.Drawable.gold_glow);

					_OpponentIcon.LayoutParameters.Width = PlatformUtils.ConvertDipToPix(85);
					_OpponentIcon.LayoutParameters.Height = PlatformUtils.ConvertDipToPix(85);

					_MeScore.Text = _ViewModel.YouScore;
					_OpponentScore.Text = _ViewModel.EnemyScore;

					_OpponentWinImage.Visibility = ViewStates.Visible;
					_ChallengeStatus.OutlineColor = Color.ParseColor ("#404040");
					_ChallengeStatus.SetTextColor(Color.ParseColor("#ff0080"));
					_MessageButton.Visibility = ViewStates.Visible; 
					_MessageButtonLayout.Visibility = ViewStates.Visible; 
					_OpponentWinGlow.Visibility = ViewStates.Visible;
					break;
				case ChallengeCompletedViewModel.ChallengeStatus.InADraw:
					_ChallengeText.Text = _ViewModel.LocalizedREMATCH;
					_ChallengeStatus.Text = _ViewModel.LocalizedDraw;
					_ChallengeStatus.SetTextColor(Color.ParseColor("#00ffc6"));

					_MessageButton.Visibility = ViewStates.Visible; 
					_MessageButtonLayout.Visibility = ViewStates.Visible;  
					_MeScore.Text = _ViewModel.YouScore;
					_OpponentScore.Text = _ViewModel.EnemyScore;
					break;
				
				case ChallengeCompletedViewModel.ChallengeStatus.YouRunAway:
					_ChallengeStatus.Text = _ViewModel.LocalizedYouRanAway;
					_ChallengeStatus.SetTextColor(Color.ParseColor("#d4ff00"));

					_MessageButton.Visibility = ViewStates.Gone;
					_MessageButtonLayout.Visibility = ViewStates.Gone;
					_MeScore.Text = "-";
					_OpponentScore.Text = _ViewModel.EnemyScore;
					break;
				
				case ChallengeCompletedViewModel.ChallengeStatus.TheyRunAway:
					_ChallengeText.Text = _ViewModel.LocalizedCHALLENGEAGAIN;
					_ChallengeStatus.Text = _ViewModel.LocalizedTheyRanAway;
					_ChallengeStatus.SetTextColor (Color.ParseColor("#d4ff00"));

					_MessageButton.Visibility = ViewStates.Gone;
					_MessageButtonLayout.Visibility = ViewStates.Gone;
					_MeScore.Text = _ViewModel.YouScore;
					_OpponentScore.Text = "-";
					break;
			}

			// Runs after the switch so a contact or an opponent with a completed challenge gets
			// the message button back even in the run-away cases that hid it.
			if (GamesUtil.IsContactOrHasCompletedChallenge (_ViewModel.OpponentId)) {
				_MessageButton.Visibility = ViewStates.Visible; 
				_MessageButtonLayout.Visibility = ViewStates.Visible;  
			}

			_OpponentName.Text = opponent.Name;

			// Read under the storage lock; the user's own picture comes from the stored default
			// identity's thumbnail hash.
			var myProfileHash = Core.App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.ThumbnailHash);
			if (opponent != null) {
				// Falls back to a hash derived from the picture link when the profile has no
				// decrypted hash.
				var profileDataHash = opponent.ProfileDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl (opponent.ProfilePictureLink);

				// The link is registered with blob storage under the lock before the load below is
				// requested.
				if (opponent.ProfilePictureLink != null) {
					Core.App.Shared.Storage.Locked(sc => {
						sc.Blob.EnsurePermanentBlobSource(opponent.ProfilePictureLink, opponent.ProfileDecryptedHash, "image/jpeg");
					});
				}

				LoadProfilePicture(_OpponentIcon, profileDataHash, _OpponentIconCancellationTokenSource);
			}

			LoadProfilePicture(_MeIcon, myProfileHash, _MeIconCancellationTokenSource);
		}

		public override void OnDestroyView ()
		{
			// _Tracker is always set by OnCreateView, but the buttons and cancellation sources
			// exist only when a challenge loaded, hence the null check.
			_Tracker.OnDestroyView ();

			if (null != _CloseButton) 
			{
				_CloseButton.Click -= OnClose;
				_ChallengeButton.Click -= OnChallenge;
				_MessageButton.Click -= OnCreateFeed;

				_MeIconCancellationTokenSource.Cancel ();
				_OpponentIconCancellationTokenSource.Cancel ();
				_GameIconCancellationTokenSource.Cancel ();
			}
			base.OnDestroyView ();
		}

		public override void OnStart ()
		{
			base.OnStart ();
			_Tracker.OnStart ();
		}

		public override void OnStop ()
		{
			_Tracker.OnStop ();
			base.OnStop ();
		}

		//We load our profile from cache but try and retrieve opponets profile from
		//the app storage context or cache.
		private void LoadProfilePicture(RoundedImageView icon, byte[] hash, CancellationTokenSource cancellationSource)
		{
			// Uses the layout width, which the win or loss styling may have set to 85dip; zero and
			// Android's negative match-parent and wrap-content values fall back to 120dip.
			// Example: a wrap-content icon has width -2, so 120dip is used.
			int? widthOverride = icon.LayoutParameters.Width;
			if(widthOverride <= 0)
			{
				widthOverride = PlatformUtils.ConvertDipToPix(120);
			}
				
			//Do not load picture from source since challenges are voided after they are completed
			// FeedProfileViewModel refreshes our profile using the network layer and so we read from storage 
			_Tracker.GetProfileBitmapFromHash(
				hash,
				(int)widthOverride,
				BlobFilter.None,
				cancellationSource.Token,
				(bitmap, initial) => 
				{
					// The success callback sets the bitmap and returns true; the failure callback
					// clears the image.
					icon.ImageBitmap = bitmap;
					return true;
				},
				() =>
				{
					icon.ImageBitmap = null;
				},
				useOmletIcon: false);
		}

		/// <summary>
		/// Backs out only after the awaited alert task completes.
		/// </summary>
		public async void ProblemLoadingChallenge() 
		{
			await PlatformTasks.AlertDialog(
				this,
				_ViewModel.LocalizedOops,
				_ViewModel.LocalizedThereWasAProblem);

			Activity.OnBackPressed (); 
		}

		void OnClose (object sender, EventArgs e)
		{
			Activity.OnBackPressed ();
		}
			
		async void OnChallenge (object sender, EventArgs e)
		{
			if (!DroidUtil.CheckIfNetworkAvailable(Activity))
			{
				return;
			}

			// A false answer shows a toast that the user disabled challenges; only true goes on to
			// Challenge.
			bool? userOptIn = await GamesUtil.IsUserOptedIn(_ViewModel.OpponentId);
			// A null lookup gives no definite answer, so the tap is ignored.
			if (!userOptIn.HasValue)
			{
				return;
			}
			bool isOptedIn = userOptIn.Value;
			if (!isOptedIn)
			{
				Toast.MakeText (Activity, _ViewModel.LocalizedUserDisableChallenge, ToastLength.Short).Show ();
				return;
			}

			Challenge ();
		}

		private void Challenge()
		{
			var appItem = ElvoraDroidAppItemFactory.GetAppItem (_ViewModel.Challenge.EncodedGameId);
			// An installed game gets a new challenge token for the opponent and this game's item
			// id and is launched; the screen closes only if the launch reports success. Otherwise
			// the user is prompted to install the game.
			bool isInstalled = DroidGamesUtil.CheckIfGameIsInstalled(appItem);

			if (isInstalled)
			{
				GA.TrackEvent (GA.Category.Games, GA.Action.GameChallengeAgainstFriend, null, null);
				string token = GamesUtil.TokenForNewChallenge (_ViewModel.OpponentId, appItem.AppItem.ItemId);

				bool started = DroidGamesUtil.StartChallenge(this, appItem, token);
				if (started)
				{
					Activity.OnBackPressed ();
				}
			}
			else
			{
				DroidGamesUtil.PromptGameInstall(this, appItem);
			}
		}

		async void OnCreateFeed (object sender, EventArgs e)
		{
			// Tracked before the contact check, so refused taps are counted too.
			GA.TrackEvent(GA.Category.Games, GA.Action.GameMessageChallengeOpponent, null, null);

			bool isContact = await _ViewModel.IsContact();

			// Messaging is allowed only for a contact or an opponent with a completed challenge.
			if(!isContact && !GamesUtil.HasCompletedChallenge(_ViewModel.OpponentId))
			{
				Toast.MakeText (Activity, _ViewModel.LocalizedNoChat, ToastLength.Short).Show ();
				return;
			}

			var feed = await GamesUtil.CreateFeed(this, _ViewModel.OpponentId);
			// The chat opens only when a feed comes back, with the slide-up transition applied
			// right after StartActivity.
			if (feed != null)
			{
				Intent intent = new Intent (this.Activity, typeof(FeedActivity));
				intent.PutExtra ("zaldaria.intent.extra.FEED_ID", feed.Id);
				this.StartActivity (intent);
				this.Activity.OverridePendingTransition (Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom);
			}
		}

		public override void OnBackPressed ()
		{
			// Records analytics for the back press; no navigation is done here.
			GA.TrackEvent (GA.Category.Games, GA.Action.GameMessageBackButton, GA.BackLabels.ExitWithAndroidBack, null);
		}

		#endregion

		private async System.Threading.Tasks.Task LoadAppThumbnail(ElvoraAppItem app, ImageView icon, CancellationTokenSource cancellationSource)
		{
			// Uses the view's current width, which is 0 before the first layout pass, in which
			// case 120dip is used; unlike LoadProfilePicture this checks only for zero.
			int? widthOverride = icon.Width;
			if(widthOverride == 0)
			{
				widthOverride = PlatformUtils.ConvertDipToPix(120);
			}

			if (app.IsBundled)
			{
				// Bundled apps read the icon from packaged assets, named by the link text after
				// its first 22 characters; other apps load by thumbnail hash.
				string blobName = app.IconBlobLinkString.Substring(22);
				_Tracker.GetBitmapFromAsset(
					blobName,
					(int)widthOverride,
					BlobFilter.None,
					cancellationSource.Token,
					(bitmap, initial) => 
					{
						icon.SetImageBitmap(bitmap);
						return true;
					},
					() =>
					{
						icon.SetImageBitmap(null);
					}
				);
			}
			else
			{
				_Tracker.GetProfileBitmapFromHash(
					app.ThumbnailHash,
					(int)widthOverride,
					BlobFilter.None,
					cancellationSource.Token,
					(bitmap, initial) => 
					{
						icon.SetImageBitmap(bitmap);
						return true;
					},
					() =>
					{
						icon.SetImageBitmap(null);
					},
					useOmletIcon: false);
			}
		}
	}
}
