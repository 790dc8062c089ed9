/*
 * Shows the challenges the user has sent that are still pending, backed by a
 * ChallengesListViewModel filtered to PENDING_SENT, which is created in OnCreate and registered
 * with the base fragment. OnCreateView builds the views and binds the list to a
 * ChallengesSentItemAdapter that shares one OmletBitmapTracker with the fragment. OnStart, OnStop
 * and OnDestroyView then pass the lifecycle on to that tracker. Event subscriptions come in pairs:
 * challenge updates are added in OnStart and removed in OnStop, while identity changes and the
 * hamburger listener are added in OnResume and removed in OnPause. Tapping a row opens
 * ChallengeCompletedActivity with the challenge's identifiers and sender score.
 */
using System;
using System.Threading;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

using Core;

namespace App.Droid
{
	public class ChallengesSentFragment : ViewModelFragment
	{

        /// <summary>
        /// Created anew in each OnCreateView and handed to the adapter, so the fragment and every
        /// row load bitmaps through the same tracker instance.
        /// </summary>
        private OmletBitmapTracker _Tracker;
		RelativeLayout _Content;
		LinearLayout _NoNotifications;
        ListView _ChallengesListView;
		TextView _Notifications;
		ChallengesListViewModel _ViewModel;
		/// <summary>
		/// Replaced in each OnCreateView and cancelled in OnDestroyView, so it lasts only as long
		/// as one view hierarchy.
		/// </summary>
		CancellationTokenSource _CancellationSource;
        private OmletBitmapLoader.CachedBitmap _ThumbnailImage;
		public ChallengesSentFragment()
		{

		}

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Built in OnCreate, not OnCreateView, so one view model and its Challenges list serve
            // every view this fragment instance creates; OnCreateView, OnStart and OnResume all
            // read it.
            _ViewModel = new ChallengesListViewModel(ChallengesFilter.PENDING_SENT);
            RegisterViewModel(_ViewModel);
        }

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            _Tracker = new OmletBitmapTracker();
			View root = inflater.Inflate (Resource.Layout.challenges_list_fragment, null);
			_CancellationSource = new CancellationTokenSource ();

			_Content = root.FindViewById<RelativeLayout> (Resource.Id.iap_list_content);

			_NoNotifications = root.FindViewById<LinearLayout> (Resource.Id.challenges_empty_notifications);

            _ChallengesListView = root.FindViewById<ListView>(Resource.Id.notifications_list);
            _ChallengesListView.ItemClick += OnChallengeItemClick;
            // The adapter reads _ViewModel.Challenges directly; its row positions are mapped back
            // to view model indexes in OnChallengeItemClick.
            _ChallengesListView.Adapter = new ChallengesSentItemAdapter(_ViewModel.Challenges, _Tracker);
            _Tracker.RegisterDispose(_ChallengesListView);
			_Notifications = root.FindViewById<TextView> (Resource.Id.challenges_notifications_text);
			_Notifications.Text = ChallengesListViewModel.LocalizedWaitingDescription;
            _Tracker.RegisterDispose(_Notifications);
			// This shared layout's button is hidden on the sent-challenges screen.
			var _NavellaTextView = root.FindViewById<Button> (Resource.Id.challengers_navella_textview);
			_NavellaTextView.Visibility = ViewStates.Gone;

			// The font is read from the app assets each time the view is created, and only the
			// first reminder text uses it.
			Typeface poets = Typeface.CreateFromAsset (Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");

			TextView navella1 = root.FindViewById<TextView> (Resource.Id.iap_navella_1);
			navella1.Text = ChallengesListViewModel.LocalizedReminder;
			navella1.Typeface = poets;

			TextView navella2 = root.FindViewById<TextView> (Resource.Id.iap_navella_2);
			navella2.Text = _ViewModel.LocalizedReminderNoWaiting;

			return root;
		}

		public override void OnDestroyView ()
		{
			// Outstanding work tied to this source is cancelled before the tracker and the base
			// class are told the view is going away.
			_CancellationSource.Cancel ();
            _Tracker.OnDestroyView();
			base.OnDestroyView ();
		}

		public override void OnResume()
		{
			base.OnResume ();
			// Removed again in OnPause, so identity changes are only handled while the fragment is
			// resumed.
			Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += IdentitiesChanged;

			// Picks the list or the empty-state panel from the item count at resume time; for
			// example, 0 items hides _Content and shows _NoNotifications.
			if (_ViewModel.Challenges.Items.Count > 0) {
				_Content.Visibility = ViewStates.Visible;
				_NoNotifications.Visibility = ViewStates.Gone;
			} else {
				_Content.Visibility = ViewStates.Gone;
				_NoNotifications.Visibility = ViewStates.Visible;
			}

			// The host activity must implement IOmletHamburgerBack, or resuming throws. OnPause
			// makes the same check so the += here and the -= there stay paired.
			if (!(Activity is IOmletHamburgerBack)) {
				throw new Exception ("Current Activity does not implement IOmletHamburgerBack");
			}
			var hamburgerBack = Activity as IOmletHamburgerBack;
			hamburgerBack.OnOmletHamburgerPressedListener += OnOmletHamburgerPressed;
		}

		public override void OnPause()
		{
			base.OnPause ();
			Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= IdentitiesChanged;

			if (!(Activity is IOmletHamburgerBack)) {
				throw new Exception ("Current Activity does not implement IOmletHamburgerBack");
			}
			var hamburgerBack = Activity as IOmletHamburgerBack;
			hamburgerBack.OnOmletHamburgerPressedListener -= OnOmletHamburgerPressed;
		}


		public override void OnStart() {
			base.OnStart ();
			// Paired with the removal in OnStop so the handler is attached only while the fragment
			// is started.
			_ViewModel.Challenges.OnUpdate += OnChallengesUpdated;
            _Tracker.OnStart();
		}

		public override void OnStop ()
		{
            // The tracker is stopped before the update handler is detached and before the base
            // OnStop runs.
            _Tracker.OnStop();
			_ViewModel.Challenges.OnUpdate -= OnChallengesUpdated;

			base.OnStop ();
		}

		private void OnChallengesUpdated(object s, EventArgs e)
		{
		}

		private void IdentitiesChanged(object sender, Core.App.EventCoordinator.IdentityChangedEventArgs e)
		{
			var appicator = new DispatchAdapter();
			appicator.Invoke (() => {

			});
		}

		private void OnChallengeItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
            // Adapter positions can differ from view model indexes, so e.Position goes through
            // TranslatePosition before it indexes Items.
            var adapter = (ChallengesSentItemAdapter)_ChallengesListView.Adapter;
			var index = adapter.TranslatePosition (e.Position);
            var challenge = _ViewModel.Challenges.Items[index];

            Core.GA.TrackEvent(GA.Category.CHALLENGE_MANAGE, GA.Action.VIEW_COMPLETED_UNCLAIMED, null, null);
			// The receiver is passed as the opponent, and the score sent is the user's own
			// SenderScore, because every challenge in this list was sent by the user.
			var intent = new Intent(Activity, typeof(ChallengeCompletedActivity));
			intent.PutExtra ("KEY_SHOULD_SHOW_CHALLENGE_SENT", true);
			intent.PutExtra ("encodedchallengeid", challenge.EncodedChallengeId);
			intent.PutExtra ("opponentId", challenge.ReceiverId);
            intent.PutExtra("zaldaria.intent.extra.GAME_SCORE", challenge.SenderScore);
			StartActivity (intent);
			// Applied right after StartActivity, so the new screen slides in from the bottom
			// instead of using the default transition.
			Activity.OverridePendingTransition (Resource.Animation.slide_in_from_bottom, Resource.Animation.slide_out_to_bottom);
		}

		public void OnOmletHamburgerPressed()
		{
			GA.TrackEvent(GA.Category.CHALLENGE_MANAGE, GA.Action.BACK, GA.BackLabels.ExitWithOmletHamburger, null);
		}
	}
}
