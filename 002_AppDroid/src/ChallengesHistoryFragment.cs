/*
 * Lists the user's completed challenges under a header and opens the result screen for the one
 * tapped. The view model supplies the items, and its update event, attached only while resumed,
 * refreshes the count text, the empty state and a footer whose height fills the space left below
 * the rows. The header container is sized once from the display metrics, and a scroll listener
 * tied to the list is removed when the view is destroyed.
 */
namespace App.Droid
{
    using System;
    using System.Collections.Generic;

    using Android.OS;
    using Android.Util;
    using Android.Views;
    using Android.Widget;

    using Core;
	using Android.Graphics;

    public class ChallengesHistoryFragment : ViewModelFragment
    {
        private OmletBitmapTracker _Tracker;

		private ListView _ChallengesListView;
		private LinearLayout _NoRequestLayout;
		private TextView _RequestList;

		private View _ChallengesListViewFooter;

		private View screen;
		private int _HeightOfTabPageIndicator;

		private Typeface _TypeFace;

		public GameProfileScrollListener _GameProfileScrollListener;

        private ChallengesListViewModel _ViewModel;

		public ChallengesHistoryFragment () : base () {}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_TypeFace = Typeface.CreateFromAsset (Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");

            // The view model is created in OnCreate and registered with the base fragment, so it
            // is ready before OnCreateView binds the adapter to its challenge collection.
            _ViewModel = new ChallengesListViewModel(ChallengesFilter.COMPLETED);
            RegisterViewModel(_ViewModel);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            _Tracker = new OmletBitmapTracker();
            screen = inflater.Inflate(Resource.Layout.challenges_history_fragment, null);

			var headerView = inflater.Inflate(Resource.Layout.challenge_history_header, null);

			_ChallengesListView = screen.FindViewById<ListView>(Resource.Id.challenges_result_list_view);
            _ChallengesListView.AddHeaderView(headerView);
            _ChallengesListView.ItemClick += OnChallengeItemClick;
			_ChallengesListView.Adapter = new ChallengesHistoryItemAdapter(Activity, _ViewModel.Challenges,_Tracker);

			_RequestList = screen.FindViewById<TextView>(Resource.Id.request_list_view);
			_RequestList.Text = _ViewModel.LocalizedRecord;

			// The listener is removed again in OnDestroyView.
			_GameProfileScrollListener = new GameProfileScrollListener (this, _ChallengesListView, true, 1);
			_ChallengesListView.SetOnScrollListener (_GameProfileScrollListener);

			// This fixes/hack the issue that on swipe to other tab -> header position is not fixed
            var headerViewConainer = headerView.FindViewById<View>(Resource.Id.container);

            DisplayMetrics dMetrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(dMetrics);
            // On phones the header is as tall as the screen is wide. On tablets it is two thirds
            // of the screen height. Either way 52dp is added for the tab indicator, so a
            // 1080-pixel-wide phone gets 1080 pixels plus 52dp.
            var heightOfHeader = dMetrics.WidthPixels;
            if (OmletApp.IsTablet)
                heightOfHeader = (dMetrics.HeightPixels*2)/3;

			_HeightOfTabPageIndicator = PlatformUtils.ConvertDipToPix (52);
            var heightOfHeaderContainer = heightOfHeader + _HeightOfTabPageIndicator;

            var headerViewConainerParam = headerViewConainer.LayoutParameters;
            headerViewConainerParam.Height = heightOfHeaderContainer;
            headerViewConainer.LayoutParameters = headerViewConainerParam;

            _ChallengesListViewFooter = inflater.Inflate(Resource.Layout.challenge_history_footer, null);
            _ChallengesListView.AddFooterView(_ChallengesListViewFooter);

            _NoRequestLayout = _ChallengesListViewFooter.FindViewById<LinearLayout>(Resource.Id.no_challenges_layout);
            var infoText = _ChallengesListViewFooter.FindViewById<TextView>(Resource.Id.no_challenges_textview_needtoplay);
            infoText.Text = ChallengesListViewModel.LocalizedReminder;
			infoText.Typeface = _TypeFace;

			var haveNoRecords = _ChallengesListViewFooter.FindViewById<TextView>(Resource.Id.no_challenges_textview);
			haveNoRecords.Text = _ViewModel.LocalizedHaveNoRecordYet;

            return screen;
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

		public override void OnResume()
		{
			// Subscribes before base.OnResume and unsubscribes after base.OnPause, so updates are
			// handled only while the fragment is resumed.
			_ViewModel.Challenges.OnUpdate += OnChallengesUpdated;
			base.OnResume ();
		}

        public override void OnPause()
        {
            base.OnPause();
            _ViewModel.Challenges.OnUpdate -= OnChallengesUpdated;
        }

        public override void OnDestroyView()
        {
            _ChallengesListView.SetOnScrollListener(null);
            base.OnDestroyView();
        }

        private void OnChallengeItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (!DroidUtil.CheckIfNetworkAvailable(Activity))
            {
                return;
            }

            GA.TrackEvent(GA.Category.Challenges, GA.Action.viewinfriendslistbuttonpressed, null, null);

			// The header takes list position 0, so item i is at position i + 1. Taps on the header
			// or on the footer, at position Count + 1, fall outside the range and are ignored.
			if(e.Position-1 < 0 || e.Position-1 >= _ViewModel.Challenges.Items.Count )
                return;

            var history = _ViewModel.Challenges.Items[e.Position - 1];

            var intent = new Android.Content.Intent(Activity, typeof(ChallengeCompletedActivity));
            intent.PutExtra("encodedchallengeid", history.EncodedChallengeId);
            // The score passed on is the user's own, which is the receiver score when the user
            // received the challenge and the sender score otherwise.
            intent.PutExtra("zaldaria.intent.extra.GAME_SCORE", history.IsReceiver ? history.ReceiverScore : history.SenderScore);
            StartActivity(intent);
        }

	
		/// <summary>
		/// Get total height of listview which is fit and has no scroll. We need the total height of listview 
		/// to determine the height of listview footer needed to achieve our required behavior
		/// </summary>
		/// <returns>The total heightof list view.</returns> <param name="listView">List view.</param>
		public int getTotalHeightofListView(ListView listView)
		{
			int totalHeight = 0;
			int itemCount = _ViewModel.Challenges.Items.Count;

			// If we don't have challenges, then we don't have header
            // header contains thumbnail for friend
            if (itemCount != 0)
            {
                // With 3 items the total is 30dp + 3 × 74dp, converted to pixels, plus 4 divider
                // heights. The divider count is one more than the item count.
                totalHeight += PlatformUtils.ConvertDipToPix(30);
            }

			totalHeight += itemCount * PlatformUtils.ConvertDipToPix(74);
            // taking into account the diveders between items + height outside the items
            totalHeight += (itemCount + 1) * listView.DividerHeight;

			return totalHeight;
		}

        private void UpdateListViewFooter()
        {   
            // Posting defers the calculation until the view has been laid out, when screen.Height
            // holds its real value.
            _ChallengesListViewFooter.Post(() =>
            {
				int footerHeight = screen.Height - getTotalHeightofListView (_ChallengesListView) -_HeightOfTabPageIndicator;
                // When the rows and indicator already exceed the screen, the footer keeps its
                // current height.
                if (footerHeight < 0)
                    return;

				var param = _ChallengesListViewFooter.LayoutParameters ?? new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0);

				// Setting the same height again is skipped to avoid an unneeded layout request.
				if (param.Height == footerHeight)
					return;

				param.Height = footerHeight;
                _ChallengesListViewFooter.LayoutParameters = param;
            });
        }

		private void OnChallengesUpdated (object sender, EventArgs e)
		{
			if (_ViewModel.Challenges.Items.Count == 0) {
				_RequestList.Visibility = ViewStates.Gone;
				_NoRequestLayout.Visibility = ViewStates.Visible;
			} else {
				_RequestList.Visibility = ViewStates.Visible;
				// The record label gets the item count appended, such as the label followed by 5
				// for five challenges.
				_RequestList.Text = _ViewModel.LocalizedRecord + _ViewModel.Challenges.Items.Count;
				_NoRequestLayout.Visibility = ViewStates.Gone;
			}

			UpdateListViewFooter ();
		}

		public void StartChallenge(object sender, EventArgs e)
		{
			var footerApp = new ElvoraDroidAppItemFactory ();
			var freshAppItems = footerApp.ListAllGameApps ();
			Random rnd = new Random ();
			// Chooses a uniformly random game from every listed game app and opens the nearby
			// challenge screen for it with a slide-up transition.
			int r = rnd.Next (freshAppItems.Count);

			var appId = freshAppItems [r].AppItem.ItemId;

			Android.Content.Intent intent = new Android.Content.Intent (Activity, typeof(NearbyGameChallengeActivity));
			intent.PutExtra ("ItemId", appId);
			Activity.StartActivity (intent);
			Activity.OverridePendingTransition (Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
		}
    }
}
