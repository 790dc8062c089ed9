/*
 * Shows one received game challenge, looked up by the "challengeid" argument, and lets the user
 * accept it, run away from it or report its sender. OnCreateView builds the view, resolves the
 * challenge and its app, then fills in the challenger card in the background through LoadProfile
 * and the bitmap tracker. If either lookup fails, an alert is shown and the screen backs out,
 * leaving _ViewModel null, so later callbacks that need it must check it. Button handlers are
 * attached only between OnResume and OnPause. Each resume gets a fresh cancellation source that
 * the next pause cancels.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Core;
using Core.Html;
using Core.Model;
using System.Threading;
using System.Threading.Tasks;
using Gartevia;
using Android.Graphics;

namespace App.Droid
{
    public partial class ChallengeReceivedFragment : ViewModelFragment, IReceivedChallengeHandler, IContextProvider
    {
        private ChallengeReceivedViewModel _ViewModel;

        private Button _Accept;
        private Button _RunButton;
        private Button _ReportButton;

        private TextView _AcceptText;
        private TextView _PassText; 
        private TextView _ChallengeCountText;

        private RelativeLayout _Container;
        private View _CurrentGamerView;
        private RelativeLayout _PicturePlaceHolder;
        private ImageView _AppIconImageView;
        private TextView _UserNameText;
        private TextView _LocationText;
		private RoundedImageView _UserPicture;

        private float _TouchStartX;

        private string _ChallengerId;
        private LDContactProfile _ChallengerProfile;
		private ElvoraAppItem _App;
        private GameChallenge _CurrentChallenge;
        private OmletBitmapTracker _Tracker;
        private CancellationTokenSource _CancellationSource;

        private Typeface _TypeFace;

        public ChallengeReceivedFragment() : base() { }

		public override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// The font is loaded once per fragment instance so the text views created in
			// OnCreateView can share it.
			_TypeFace = Typeface.CreateFromAsset (Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new tracker and token source are created on every view creation because
            // LoadDefaultProfile, called below, needs both before OnResume runs.
            _Tracker = new OmletBitmapTracker();
            _CancellationSource = new CancellationTokenSource();
			var layout = inflater.Inflate(Resource.Layout.challenge_received_fragment, null);
           
            _Container = layout.FindViewById<RelativeLayout>(Resource.Id.container);
            _PicturePlaceHolder = layout.FindViewById<RelativeLayout>(Resource.Id.picture_placeholder);
            _Accept = layout.FindViewById<Button>(Resource.Id.accept_button);
            _RunButton = layout.FindViewById<Button>(Resource.Id.pass_button);
            _PassText = layout.FindViewById<TextView>(Resource.Id.pass_text);
			_PassText.Typeface = _TypeFace;
			_AcceptText = layout.FindViewById<TextView>(Resource.Id.accept_text);
			_AcceptText.Typeface = _TypeFace;
            // The challenger card is inflated on its own, given the placeholder's layout
            // parameters and added to the container, so it sits where the placeholder is laid out.
            _CurrentGamerView = Activity.LayoutInflater.Inflate(Resource.Layout.introductoryAppsListItem, null);
            _CurrentGamerView.LayoutParameters = _PicturePlaceHolder.LayoutParameters;
            _UserNameText = _CurrentGamerView.FindViewById<TextView>(Resource.Id.userNameText);
			_UserNameText.Typeface = _TypeFace;
            _AppIconImageView = _CurrentGamerView.FindViewById<ImageView>(Resource.Id.app_icon);
            _LocationText = _CurrentGamerView.FindViewById<TextView>(Resource.Id.locationText);
			_UserPicture = _CurrentGamerView.FindViewById<RoundedImageView>(Resource.Id.userpicture);
			_UserPicture.SetRadius (PlatformUtils.ConvertDipToPix(22));
			LoadDefaultProfile(_UserPicture);
            _ChallengeCountText = _CurrentGamerView.FindViewById<TextView>(Resource.Id.challengeCountText);
            _Container.AddView(_CurrentGamerView);

            var id = Arguments.GetString("challengeid");

            // A missing argument becomes an empty id, so the lookup returns no challenge and the
            // error path runs instead of failing on null.
            _CurrentChallenge = GamesUtil.GetChallenge(id ?? string.Empty);
            if (_CurrentChallenge == null)
            {
                ProblemLoadingChallenge();
				// The layout is still returned so the fragment has a view while the alert is up.
				return layout;
            }

            _ViewModel = new ChallengeReceivedViewModel(this, _CurrentChallenge);
			_PassText.Text = _ViewModel.LocalizedRunAway;
			_AcceptText.Text = _ViewModel.LocalizedAccept;
            _ChallengerId = _CurrentChallenge.SenderId;

			_App = ElvoraDroidAppItemFactory.GetAppItem (_CurrentChallenge.EncodedGameId);
            if (_App == null)
            {
                ProblemLoadingChallenge();
                return layout;
            }

            LoadThumbnail(_App, _AppIconImageView);
            LoadProfile();

            return layout;
        }
    
        /// <summary>
        /// Waits for the user to dismiss the alert before leaving the screen.
        /// </summary>
        public async void ProblemLoadingChallenge()
        {
            await PlatformTasks.AlertDialog(this, ChallengeReceivedViewModel.LocalizedOops, ChallengeReceivedViewModel.LocalizedThereWasAProblem);
            Activity.OnBackPressed();
        }

        /// <summary>
        /// Resolves the challenger profile asynchronously and fills the card. If the profile cannot
        /// be found, the default picture and the blank texts stay as they are.
        /// </summary>
        public async void LoadProfile()
        {
            _ChallengerProfile = await GamesUtil.GetAccountProfile(_ChallengerId);
            if (_ChallengerProfile == null)
                return;

			_UserNameText.Text = _ChallengerProfile.Name;

            // The sender's location is shown when the challenge carries one, and the localized
            // "world" text otherwise.
            if (_CurrentChallenge.InitiatorLocation != null)
                _LocationText.Text = _CurrentChallenge.InitiatorLocation;
            else
                _LocationText.Text = _ViewModel.LocalizedWorld;

            // The continuation may run off the UI thread, so the count text is set through
            // DispatchAdapter.
            _ViewModel.GetChallengesCount(_ChallengerId).ContinueWith(t => {   
                var count = t.Result;
                new DispatchAdapter().Invoke(() => {
                    _ChallengeCountText.Text = _ViewModel.LocalizedChallengeCount(count);
                });
            }).IgnoreExceptions();

			var url = _ChallengerProfile.ProfilePictureLink;
            if (url != null)
            {
                // A decrypted hash from the profile is preferred, and the hash is derived from the
                // picture URL only when it is absent.
                var profileHash = _ChallengerProfile.ProfileDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl(url);
                if (_ChallengerProfile.ProfilePictureLink != null)
                    Core.App.Shared.Storage.Locked(sc => 
                        ((Core.Messaging.YeouijuStorageContext)sc).Blob.EnsurePermanentBlobSource(_ChallengerProfile.ProfilePictureLink, _ChallengerProfile.ProfileDecryptedHash));
                // The placeholder's current width is the requested bitmap size. Loading stops when
                // the current token source is cancelled on pause.
                _Tracker.GetProfileBitmapFromHash(profileHash, _PicturePlaceHolder.Width, BlobFilter.None, _CancellationSource.Token, (b, initial) => {
                    _UserPicture.ImageBitmap = b;
                    return true;
                }, () => {});
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            this.SetHasOptionsMenu(true);
        }

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			// Nothing is inflated when the challenge failed to load, because the report title
			// comes from the view model.
			if (_ViewModel == null)
				return;
			inflater.Inflate (Resource.Menu.report, menu);
			var reportItem = menu.FindItem (Resource.Id.action_report);
			reportItem.SetTitle (_ViewModel.LocalizedMenuReport);
		}

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Activity.OnBackPressed();
                    return true;
                case Resource.Id.action_report:
                    PromptReport();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public void PromptReport()
        {
            // Reporting is skipped silently when there is no network. Completion arrives later
            // through OnGamerReported.
            if(!DroidUtil.CheckIfNetworkAvailable(Activity))
            {
                return;
            }

            _ViewModel.ReportGamer(_CurrentChallenge.SenderId);
        }

        public void OnGamerReported ()
        {
            Activity.OnBackPressed();
        }

        public override void OnResume()
        {
            base.OnResume ();

            // Subscribing here and unsubscribing in OnPause keeps each handler attached exactly
            // once across repeated resume and pause cycles.
            _RunButton.Click += RejectChallenge;
            _Accept.Click += StartChallenge;

            // The previous source was cancelled in OnPause and cannot be reused, so a new one is
            // made for the loads started after this resume.
            _CancellationSource = new CancellationTokenSource();
        }

		public override void OnPause()
        {
			base.OnPause ();

            _RunButton.Click -= RejectChallenge;
            _Accept.Click -= StartChallenge;

            _CancellationSource.Cancel();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The tracker is started after the base call and stopped before it, so it is active
            // only while the fragment is started.
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// Executes when reject challenge button is pressed
        /// </summary>
        public void RejectChallenge(object sender, EventArgs e)
        {
            if(!DroidUtil.CheckIfNetworkAvailable(Activity))
            {
                return;
            }

            // An expired challenge makes the button do nothing. Otherwise a token for the existing
            // challenge opens the completed screen with "rejected" set.
            if(!_ViewModel.IsChallengeExpired())
            {
                GA.TrackEvent(GA.Category.Challenges, GA.Action.acceptfriendchallengefriendappjoined, null, null);
                var token = GamesUtil.TokenForExistingChallenge(_ChallengerId, _CurrentChallenge.EncodedGameId, _CurrentChallenge.EncodedChallengeId,_CurrentChallenge.Data);
                Android.Content.Intent intent = new Android.Content.Intent(Activity, typeof(ChallengeCompletedActivity));
                intent.PutExtra("zaldaria.intent.extra.CHALLENGE_TOKEN", token);
                intent.PutExtra("rejected", true);

                // The current activity is finished before the result screen is started, so back
                // navigation does not return to this challenge.
                Activity.Finish();
                StartActivity (intent);
            }
        }

        /// <summary>
        /// Executes when accept challenge button is pressed
        /// </summary>
        public void StartChallenge(object sender, EventArgs e)
        {
            if(!DroidUtil.CheckIfNetworkAvailable(Activity))
            {
                return;
            }

            // Only unexpired challenges proceed. An opted-in user either launches the installed
            // game or is prompted to install it, and anyone else is offered the settings screen.
            if(!_ViewModel.IsChallengeExpired()) {
                if (GamesUtil.IsOptedIn)
                {
                    // The app item is looked up again here rather than reusing _App.
                    var app = ElvoraDroidAppItemFactory.GetAppItem(_CurrentChallenge.EncodedGameId);
                   
                    if (DroidGamesUtil.CheckIfGameIsInstalled(app))
                    {
                        GA.TrackEvent(GA.Category.Challenges, GA.Action.acceptfriendchallenge, null, null);
                        var token = GamesUtil.TokenForExistingChallenge(_ChallengerId, _CurrentChallenge.EncodedGameId, _CurrentChallenge.EncodedChallengeId, _CurrentChallenge.Data);
                        // This screen closes only when the game actually launched, so a failed
                        // launch leaves the user here.
                        if (DroidGamesUtil.StartChallenge(this, app, token)) {
                            Activity.Finish();
                        }
                    }
                    else
                        DroidGamesUtil.PromptGameInstall(this, app);
                }
                else 
                {
					// The continuation is scheduled on the current synchronization context because
					// it starts an activity. A true result means OK was chosen.
					PlatformTasks.ConfirmationDialog((IContextProvider)Activity, GamesListViewModel.LocalizedOptInTitle, GamesListViewModel.LocalizedOptInDescription
					                                 , "Cancel", "OK").ContinueWith(t => {
						if (t.Result) // OK
						{
							GA.TrackEvent(GA.Category.Challenges, GA.Action.opengamessettingsbuttonpressed, "Open Settings");

							// The home activity is opened with "ShowSettings" so it can show the
							// settings needed to opt in.
							var intent = new Android.Content.Intent (Activity, OmletApp.GetHomeActivityType (Activity));
							intent.PutExtra ("ShowSettings", true);
							Activity.StartActivity (intent);
						} // Cancel just closes the dialog.
					}, TaskScheduler.FromCurrentSynchronizationContext ());
                }
            }
        }

        /// <summary>
        /// Loads the bundled default person icon into the given view. When the view has not been
        /// measured yet, its width is 0 and 200dp is used as the bitmap size.
        /// </summary>
        private async Task LoadDefaultProfile(RoundedImageView picture)
        {
            var size = picture.Width;
            if (size == 0)
                size = PlatformUtils.ConvertDipToPix(200);
            _Tracker.GetBitmapFromAsset(
                "Shared/Images/DefaultPersonIcon.png", 
                size, 
                BlobFilter.None,
                _CancellationSource.Token,
                (b, initial) => {
                    picture.ImageBitmap = b;
                    return true;
                },
                () => {
                    // The failure callback clears the image rather than leaving a stale bitmap.
                    picture.ImageBitmap = null;
                });
        }

		public override void OnBackPressed ()
		{
			// Only records an analytics event. Navigation is left to the caller.
			GA.TrackEvent (GA.Category.Challenges, GA.Action.challengereceivedbackbuttonpressed, default(GA.BackLabels));
		}
    }
}
