/*
 * Shows the screen that follows a sent challenge: the player's own picture and score, the
 * opponent's name and picture, the game icon, and close and message buttons. OnCreate reads the
 * score, opponent id and encoded challenge id from Arguments, picks the game and builds the
 * ChallengeSentViewModel that every later step reads its text and ids from. OnCreateView inflates
 * the layout, fills the fixed labels, creates one cancellation source per image, then calls
 * UpdateScreen. UpdateScreen starts the image loads through the shared bitmap tracker and, outside
 * tutorial mode, awaits the opponent profile before filling the rest. OnDestroyView cancels the
 * three sources so image loads still running are signalled to stop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core;
using Core.Model;

namespace App.Droid
{
    /// <summary>
    /// This fragment is displayed when we've sent a challenge
    /// </summary>
    public class ChallengeSentFragment : ViewModelFragment
    {
        private ViewGroup _Screen;
		/// <summary>
		/// Created in OnCreateView and used for every bitmap load; OnStart, OnStop and
		/// OnDestroyView forward the fragment lifecycle to it, and OnStart runs after OnCreateView,
		/// so it exists by then.
		/// </summary>
		private OmletBitmapTracker _Tracker;
        private TextView _ScoreText;
        private TextView _ChallengeeName;
        private TextView _MessageText;
        private RoundedImageView _ChallengerPicture;
        private RoundedImageView _ChallengeePicture;
        private Button _CloseButton;
        private Button _MessageButton;
        private ImageView _GameIconImageView;
        private LinearLayout _MessageButtonLayout;
        private Typeface _TypeFace;
        /// <summary>
        /// One source per image, so each load has its own token; all three are created in
        /// OnCreateView before UpdateScreen reads their tokens, and cancelled in OnDestroyView.
        /// </summary>
        private CancellationTokenSource _MeIconCancellationTokenSource;
        private CancellationTokenSource _OpponentIconCancellationTokenSource;
        private CancellationTokenSource _GameIconCancellationTokenSource;
        /// <summary>
        /// Built in OnCreate, so it is ready before OnCreateView reads its localized strings.
        /// </summary>
        ChallengeSentViewModel _ViewModel;

        /// <summary>
        /// True only when the opponent id equals the tutorial robot account; it decides both which
        /// game is shown and which branch UpdateScreen takes.
        /// </summary>
        bool IsTutorialMode;

        public ChallengeSentFragment()
            : base()
        {
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
            // The score falls back to -1 when the extra is absent.
            var score = Arguments.GetLong("zaldaria.intent.extra.GAME_SCORE", -1);
            var opponentId = Arguments.GetString("opponentId");
            var challengeId = Arguments.GetString("encodedchallengeid");
            // The null check comes first because the opponentId extra may be missing.
            if (opponentId != null && opponentId.Equals(GamesUtil.TutorialRobotAccount))
            {
                IsTutorialMode = true;
            }

            // Game choice order: tutorial mode first, then the challenge id, then the current
            // encoded game id. A tutorial opponent with a challenge id still gets the tutorial
            // game.
            ElvoraAppItem game = null;
            if (IsTutorialMode)
            {
                var f = new ElvoraDroidAppItemFactory();
                game = f.SuperElvoraApp();
            }
            else if (challengeId != null)
            {
                // Looks the challenge up by its encoded id and takes the game id stored on it.
                var encodedGameId = GamesUtil.GetChallenge(challengeId).EncodedGameId;
                game = ElvoraDroidAppItemFactory.GetAppItem(encodedGameId);
            }
            else
            {
                var idBytes = GamesUtil.GetEncodedGameId();
                game = ElvoraDroidAppItemFactory.GetAppItem(idBytes);
            }

            _ViewModel = new ChallengeSentViewModel(opponentId, game, score);
            RegisterViewModel(_ViewModel);    
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _Tracker = new OmletBitmapTracker();

            _Screen = (ViewGroup)inflater.Inflate(Resource.Layout.NearbyChallengePopup, null);

			var mypfp = _Screen.FindViewById<RoundedImageView> (Resource.Id.pending_challenge_player);
			mypfp.SetRadius (55);
			// A drawable bundled with the app, decoded synchronously, so this picture is set
			// before the view is returned.
			mypfp.ImageBitmap = BitmapFactory.DecodeResource (Resources, Resource.Drawable.my_pfp);
            

            var wantsToFriend = _Screen.FindViewById<OutlineTextView> (Resource.Id.pending_challenge_wants_to_friend);
            wantsToFriend.Typeface = _TypeFace;
            wantsToFriend.Text = _ViewModel.LocalizedRequest;

            var VS = _Screen.FindViewById<TextView> (Resource.Id.challenge_player_vs);
            VS.Typeface = _TypeFace;
            VS.Text = _ViewModel.LocalizedVS;

            var challengeSent = _Screen.FindViewById<TextView> (Resource.Id.challenge_sent_title);

            challengeSent.Text = _ViewModel.LocalizedChallengeAlreadySent;
            challengeSent.Typeface = _TypeFace;

            challengeSent.Text = _ViewModel.LocalizedChallengeAlreadySent;

            _GameIconImageView = _Screen.FindViewById<ImageView>(Resource.Id.game_icon);

            _ScoreText = _Screen.FindViewById<TextView>(Resource.Id.challenge_my_score);
            _ScoreText.Typeface = _TypeFace;

            var scoreTextTitle = _Screen.FindViewById<TextView>(Resource.Id.score_title_text);
            scoreTextTitle.Text = _ViewModel.LocalizedYourScore;
            scoreTextTitle.Typeface = _TypeFace;

            _ChallengeeName = _Screen.FindViewById<TextView>(Resource.Id.challenge_player_opponent);
            _ChallengeeName.Typeface = _TypeFace;

            var youChallengedFriend = _Screen.FindViewById<TextView>(Resource.Id.pending_challenge_wants_to_friend_description);
            youChallengedFriend.Typeface = _TypeFace;
            youChallengedFriend.Text = _ViewModel.LocalizedWaiting;

            _ChallengeePicture = (RoundedImageView)_Screen.FindViewById(Resource.Id.challenge_player_opponent_thumbnail);
            _ChallengerPicture = (RoundedImageView)_Screen.FindViewById(Resource.Id.challenge_player_thumbnail);

            _MeIconCancellationTokenSource = new CancellationTokenSource();
            _OpponentIconCancellationTokenSource = new CancellationTokenSource();
            _GameIconCancellationTokenSource = new CancellationTokenSource();

            _CloseButton = (Button)_Screen.FindViewById(Resource.Id.close_button);
            _CloseButton.Text = _ViewModel.LocalizedClose;
            _CloseButton.Click += OnClose;
            _CloseButton.Typeface = _TypeFace;
            _MessageButton = _Screen.FindViewById<Button>(Resource.Id.message_button);
            _MessageButton.Click += OnMessage;
            _MessageButtonLayout = _Screen.FindViewById<LinearLayout>(Resource.Id.message_button_layout);

            _MessageText = _Screen.FindViewById<TextView>(Resource.Id.challenge_player_opponent_message);
            _MessageText.Text = _ViewModel.LocalizedMessage;
            _MessageText.Typeface = _TypeFace;

            // UpdateScreen is async void, so the view is returned without waiting for the profile
            // fetch; the opponent fields fill in once it completes.
            UpdateScreen();

            return _Screen;
        }

        /// <summary>
        /// The game icon and the player's own picture are requested in both modes. Tutorial mode
        /// then fills the robot picture, name, an animated text and the score, and returns before
        /// any network call; otherwise the opponent profile is awaited, and a null result shows an
        /// error dialog and leaves the screen.
        /// </summary>
        public async void UpdateScreen()
        {
            LoadAppThumbnail(_ViewModel.ChallengeGame, _GameIconImageView, _GameIconCancellationTokenSource);

            // The player's own thumbnail hash is read from the default identity inside the locked
            // storage context.
            byte[] meThumbnailHash = Core.App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.ThumbnailHash);
            LoadProfilePicture(_ChallengerPicture, meThumbnailHash, _MeIconCancellationTokenSource, OmletApp.Profile_Picture_Size_Small);
            if (IsTutorialMode)
            {
                // The robot picture comes from a drawable resource; onDecode sets it, and the
                // empty failure callback leaves the picture as it was.
                _Tracker.GetBitmapFromResource(Activity, Resource.Drawable.omlet_robot, OmletApp.Profile_Picture_Size_Medium,
                    _OpponentIconCancellationTokenSource.Token, onDecode, () => { });

                _ChallengeeName.Text = _ViewModel.LocalizedOmletRobot;

                // Margins are converted from dip so the spacing scales with screen density; the
                // text sits below the names layout, centred horizontally.
                var rel = new Android.Widget.RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                rel.TopMargin = PlatformUtils.ConvertDipToPix(10);
                rel.LeftMargin = PlatformUtils.ConvertDipToPix(20);
                rel.RightMargin = PlatformUtils.ConvertDipToPix(20);
                rel.BottomMargin = PlatformUtils.ConvertDipToPix(10);
                rel.AddRule(LayoutRules.Below, Resource.Id.challenge_player_names_layout);
                rel.AddRule(LayoutRules.CenterHorizontal);
                var title = new TypewriterTextView(Activity);
                title.SetTextColor(Color.ParseColor("#ffffff"));
                title.Typeface = _TypeFace;
                title.TextSize = 20;
                title.animateText(_ViewModel.LocalizedTutorialText);

                _Screen.AddView(title, rel);

                // The early return skips the profile fetch and the message button visibility
                // logic.
                this._ScoreText.Text = _ViewModel.EnemyScore;
                return;
            }

            // A null profile is treated as a network failure.
            var opponentProfile = await _ViewModel.GetContactProfile();

            if (opponentProfile == null)
            {
                try
                {
                    // The dialog is awaited so the screen only closes after the user has dismissed
                    // it.
                    await Core.PlatformTasks.AlertDialog(this, _ViewModel.LocalizedNetworkErrorTitle, _ViewModel.LocalizedNetworkError);

                    Activity.OnBackPressed();
                }catch{
                 //happens when user press home while retrying to connect to game left
                    Activity?.OnBackPressed();
                }
                return;
            }

            this._ChallengeeName.Text = opponentProfile.Name;

            // The decrypted hash is preferred; without it a hash is derived from the profile
            // picture link.
            byte[] opponentThumbnailHash = opponentProfile.ProfileDecryptedHash;
            if (opponentThumbnailHash == null)
            {
                opponentThumbnailHash = Core.GarteviaBlobProcessor.HashForGarteviaUrl(opponentProfile.ProfilePictureLink);
            }

            //Store profile picture URLs for later download on the profile page
            if (opponentProfile.ProfilePictureLink != null)
            {
                // The link is registered as a permanent JPEG blob source, so the picture can be
                // downloaded later for the profile page.
                Core.App.Shared.Storage.Locked(sc =>
                {
                    sc.Blob.EnsurePermanentBlobSource(opponentProfile.ProfilePictureLink, opponentProfile.ProfileDecryptedHash, "image/jpeg");
                });
            }

            LoadProfilePicture(_ChallengeePicture, opponentThumbnailHash, _OpponentIconCancellationTokenSource, OmletApp.Profile_Picture_Size_Medium);

            // Invisible rather than Gone keeps the button's space in the layout, so the
            // surrounding views do not shift.
            if (GamesUtil.IsContactOrHasCompletedChallenge(this._ViewModel.OpponentId)){
                this._MessageButton.Visibility = ViewStates.Visible;
                this._MessageButtonLayout.Visibility = ViewStates.Visible;
            }else{
                this._MessageButton.Visibility = ViewStates.Invisible;
                this._MessageButtonLayout.Visibility = ViewStates.Invisible;
            }

            this._ScoreText.Text = _ViewModel.EnemyScore;
        }

        /// <summary>
        /// Tracker first, then the close handler and the three cancellations, and the base call
        /// last.
        /// </summary>
        public override void OnDestroyView()
        {
            _Tracker.OnDestroyView();
            _CloseButton.Click -= OnClose;
            _MeIconCancellationTokenSource.Cancel();
            _OpponentIconCancellationTokenSource.Cancel();
            _GameIconCancellationTokenSource.Cancel();
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
            // Logged on every start, including returns to this screen.
            GA.TrackEvent(GA.Category.ACTION_BAR, GA.Action.COMPLETE_CHALLENGE_SCREEN_163);
        }
        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// Uses the layout width from the layout parameters; a non-positive width, such as the -2
        /// of WrapContent, falls back to the given dip size converted to pixels. The success
        /// callback sets the bitmap and returns true; the failure callback clears the image.
        /// </summary>
        void LoadProfilePicture(RoundedImageView icon, byte[] hash, CancellationTokenSource cancellationSource, int dip)
        {
            var size = icon.LayoutParameters.Width;
            if (size <= 0)
            {
                size = PlatformUtils.ConvertDipToPix(dip);
            }
            this._Tracker.GetProfileBitmapFromHash(hash, size, BlobFilter.None, cancellationSource.Token, (Bitmap b, bool initial) =>
            {
                icon.ImageBitmap = b;
                return true;
            }, () =>
            {
                icon.ImageBitmap = null;
            }, useOmletIcon: false);
        }

        /// <summary>
        /// The measured Width is 0 until the view has been laid out, and this runs from
        /// OnCreateView, so the small profile size in dip is the usual fallback. Bundled apps load
        /// their icon from an asset; others load by thumbnail hash.
        /// </summary>
        private async Task LoadAppThumbnail(ElvoraAppItem app, ImageView icon, CancellationTokenSource cancellationSource)
        {
            var size = icon.Width;
            if (size == 0)
            {
                size = PlatformUtils.ConvertDipToPix(OmletApp.Profile_Picture_Size_Small);
            }

            if (app.IsBundled)
            {
                // The asset file name is the link with its first 22 characters removed; a shorter
                // link makes Substring throw.
                var fileName = app.IconBlobLinkString.Substring(22);
                this._Tracker.GetBitmapFromAsset(fileName, size, BlobFilter.None, cancellationSource.Token, (Bitmap b, bool initial) =>
                {
                    icon.SetImageBitmap(b);
                    return true;
                }, () =>
                {
                    icon.SetImageBitmap(null);
                });
            }
            else
            {
                this._Tracker.GetProfileBitmapFromHash(app.ThumbnailHash, size, BlobFilter.None, cancellationSource.Token, (Bitmap b, bool initial) =>
                {
                    icon.SetImageBitmap(b);
                    return true;
                }, () =>
                {
                    icon.SetImageBitmap(null);
                }, useOmletIcon: false);
            }
        }



        void OnClose(object sender, EventArgs e)
        {
            // Finishes the whole hosting activity, not only this fragment.
            this.Activity.Finish();
        }

        async void OnMessage(object sender, EventArgs e)
        {
            GA.TrackEvent(GA.Category.ACTION_BAR, GA.Action.MESSAGE_BUTTON_183);
            // A null feed ends the handler without navigating.
            var feed = await GamesUtil.CreateFeed(this, this._ViewModel.OpponentId);
             if (feed == null)
            {
                return;
            }
            Intent intent = new Intent(Activity, typeof(FeedActivity));
            intent.PutExtra("zaldaria.intent.extra.FEED_ID", feed.Id);
            
            StartActivity(intent);
            
            // The nothing animation is used for both directions, so the switch to the feed is not
            // animated.
            Activity.OverridePendingTransition(Resource.Animation.nothing, Resource.Animation.nothing);
        }

        /// <summary>
        /// Decode callback for the tutorial robot picture; a null bitmap clears the picture, and
        /// returning true matches the other image callbacks.
        /// </summary>
        bool onDecode (Bitmap b, bool initial) {
            if (b != null) {
                _ChallengeePicture.ImageBitmap = b;
            } else {
                _ChallengeePicture.ImageBitmap = null;
            }
            return true;
        }
    }
}
