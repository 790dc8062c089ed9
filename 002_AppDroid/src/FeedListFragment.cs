/*
 * Shows the user's chat feeds as a searchable Android list, with a floating action menu, an
 * empty-state card, a banner and an unread-notifications action in the options menu. The view
 * model's Feeds collection drives the screen. While the fragment is resumed, each OnUpdate
 * switches between the list, the empty card and a "no results" label, and can scroll back to the
 * selected feed. The selected feed id is kept in the adapter and written to saved state, so
 * OnCreateView can restore it. Feed choices go to the hosting activity, which the casts require to
 * implement IFeedListHandler. Child activities report back through OnActivityResult, keyed by the
 * request codes below.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Content.PM;
using Android.Text;
using Android.Text.Style;
using System.Threading.Tasks;
using Core;
using Android.Accounts;
using Vernacular;
using Core.Model;
using static Core.FeedsViewModelList;
using Core.App;
using Core.Util;
using Core.Messaging;
using Fab = Com.Github.Clans.Fab;

namespace App.Droid
{
	/// <summary>
	/// Serves as the view model's native binding and as the listener for both the FAB menu toggle
	/// and the container's touch interception.
	/// </summary>
	public class FeedListFragment : ViewModelFragment
		, FeedListPaneViewModel.INativeBinding, IPanelFragment
		, Fab.FloatingActionMenu.IOnMenuToggleListener , TouchInterceptingFrameLayout.IOnTouchInterceptListener
	{
		/// <summary>
		/// One key with two uses: a bool in Arguments that turns on row highlighting, and a long in
		/// saved state holding the selected feed id.
		/// </summary>
		public const string ExtraShowSelection = "sel";
		/// <summary>
		/// Request codes let OnActivityResult tell apart the activities this fragment starts for a
		/// result.
		/// </summary>
		const int RequestCreateChat = 12;
		const int RequestNotification = 14;
		const int RequestFeedBroadcast = 15;
		const int RequestSayHi = 16;

		FeedListPaneViewModel _ViewModel;
		TouchInterceptingFrameLayout _Container;
		ListView _FeedListView;
		EditText _SearchBox;
		RelativeLayout _NoChatsLayout;
		TextView _SearchNoChats;
		Button _NoChatsStartChatButton;
		Fab.FloatingActionMenu _FabMenu;
		Fab.FloatingActionButton _FabNewChat;
		Fab.FloatingActionButton _FabAddContacts;
		TextView _NotificationsTextView;
		ImageView _NotificationsImageView;
		/// <summary>
		/// Views and the adapter are registered here for disposal, and the fragment's start, stop
		/// and destroy-view calls are forwarded to it.
		/// </summary>
		OmletBitmapTracker _Tracker;
		/// <summary>
		/// Starts true so OnActivityCreated turns the options menu on; PanelDidBecomeMain and
		/// PanelDidLeaveMain flip it.
		/// </summary>
		bool _PanelIsMain = true;
		/// <summary>
		/// When false, clicks mark no row and OnFeedsUpdated never scrolls to a selection.
		/// </summary>
		bool _ShowSelection;
		/// <summary>
		/// Set by any non-empty search text and cleared in OnFeedsUpdated after one scroll-back.
		/// For example, typing "a" sets it; clearing the box then scrolls to the selected feed
		/// once.
		/// </summary>
		bool _UpdateSelection;
		BannerView _Banner;
		/// <summary>
		/// Holds the adapter's selection after OnDestroyView detaches the adapter, so
		/// OnSaveInstanceState can still write it.
		/// </summary>
		long _SavedSelectionId = -1;

		public FeedListFragment()
			: base()
		{
		}



		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			_ViewModel = new FeedListPaneViewModel(false);
			RegisterViewModel(_ViewModel);

			// Arguments may be null, in which case selection highlighting stays off.
			_ShowSelection = Arguments != null && Arguments.GetBoolean(ExtraShowSelection, false);
			_UpdateSelection = false;

			Activity.RequestedOrientation = ScreenOrientation.FullUser;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			if (_PanelIsMain)
			{
				SetHasOptionsMenu(true);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker();

			View ui = inflater.Inflate(Resource.Layout.FeedListPane, null);
			_Container = ui.FindViewById<TouchInterceptingFrameLayout>(Resource.Id.main);
			_Container.Listener = this;
			_Tracker.RegisterDispose(ui);

			_FeedListView = ui.FindViewById<ListView>(Resource.Id.list);
			_Tracker.RegisterDispose(_FeedListView);
			_NoChatsLayout = ui.FindViewById<RelativeLayout>(Resource.Id.white_card);
			_Tracker.RegisterDispose(_NoChatsLayout);

			_FabMenu = ui.FindViewById<Fab.FloatingActionMenu>(Resource.Id.fab_menu);
			_FabMenu.SetOnMenuToggleListener(this);
			_FabNewChat = ui.FindViewById<Fab.FloatingActionButton>(Resource.Id.fab_new_chat);
			_FabNewChat.Click += OnClickNewChat;
			_FabAddContacts = ui.FindViewById<Fab.FloatingActionButton>(Resource.Id.fab_add_contacts);
			_FabAddContacts.Click += OnClickAddContacts;

			_SearchNoChats = ui.FindViewById<TextView>(Resource.Id.search_no_chats);
			_SearchNoChats.Text = Catalog.GetString("No results found.");
			_Tracker.RegisterDispose(_SearchNoChats);
			TextView ready = _NoChatsLayout.FindViewById<TextView>(Resource.Id.ready_title3);
			_Tracker.RegisterDispose(ready);
			ready.Text = _ViewModel.LocalizedREADY;
			TextView start_fun = _NoChatsLayout.FindViewById<TextView>(Resource.Id.start_fun);
			_Tracker.RegisterDispose(start_fun);
			start_fun.Text = _ViewModel.LocalizedStartFun;
			_NoChatsStartChatButton = _NoChatsLayout.FindViewById<Button>(Resource.Id.start_chat);
			_NoChatsStartChatButton.Text = _ViewModel.LocalizedStartChat;
			_Tracker.RegisterDispose(_NoChatsStartChatButton);

			_SearchBox = ui.FindViewById<EditText>(Resource.Id.search_box);
			_Tracker.RegisterDispose(_SearchBox);

			// -1 means no selection; a saved state overrides it with the id written by
			// OnSaveInstanceState.
			long selectedId = -1;		// invalid selection
			if (savedInstanceState != null)
			{
				selectedId = savedInstanceState.GetLong(ExtraShowSelection);
			}

			// The adapter reads the same Feeds collection that the click handlers index by
			// position, so positions line up.
			var feedListItemAdapter = new FeedListItemAdapter(_ViewModel.Feeds, _Tracker, selectedId);
			_Tracker.RegisterDispose(feedListItemAdapter);
			_FeedListView.Adapter = feedListItemAdapter;

			_SearchBox.HintFormatted = DroidUtil.GetItalicText(_ViewModel.LocalizedSearchChats);
			_SearchBox.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_search_chat_icon, 0, 0, 0);
			// 8 dip is converted to pixels for the gap between the search icon and the hint.
			_SearchBox.CompoundDrawablePadding = PlatformUtils.ConvertDipToPix(8);

			_SearchBox.TextChanged += SearchTextChanged;
			_FeedListView.Scroll += OnFeedListScroll;
			_FeedListView.ItemClick += OnFeedListItemClick;
			_FeedListView.ItemLongClick += OnFeedListItemLongClick;
			_FeedListView.FastScrollEnabled = true;
			_NoChatsStartChatButton.Click += OnStartChatClick;
			SetupBanner(ui);

			return ui;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Subscribed only while resumed and removed in OnPause, so feed updates never touch
			// views while the fragment is paused.
			_ViewModel.Feeds.OnUpdate += OnFeedsUpdated;
			// Rebuilding the options menu reruns OnCreateOptionsMenu, which recreates the
			// notifications action and refreshes its counter.
			Activity.InvalidateOptionsMenu();

			AppRate.TryPromptReview(Activity);
		}

		public override void OnPause()
		{
			base.OnPause();

			_ViewModel.Feeds.OnUpdate -= OnFeedsUpdated;
			// Closes the FAB menu without animation so it is not left open on return.
			_FabMenu.Close(false);
		}

		public override void OnStart()
		{
			base.OnStart();

			_Tracker.OnStart();
		}

		public override void OnStop()
		{
			base.OnStop();

			_Tracker.OnStop();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// The adapter is the FeedListItemAdapter set in OnCreateView, or null once the view is
			// destroyed. Its SelectionId, possibly -1, is what OnCreateView restores.
			var feedListItemAdapter = _FeedListView.Adapter as FeedListItemAdapter;
			outState.PutLong(ExtraShowSelection, feedListItemAdapter != null ? feedListItemAdapter.SelectionId : _SavedSelectionId);
		}

		public override void OnDestroyView()
		{
			_SearchBox.TextChanged -= SearchTextChanged;
			_FeedListView.Scroll -= OnFeedListScroll;
			_FeedListView.ItemClick -= OnFeedListItemClick;
			_FeedListView.ItemLongClick -= OnFeedListItemLongClick;
			_NoChatsStartChatButton.Click -= OnStartChatClick;
			_FabNewChat.Click -= OnClickNewChat;

			var adapter = _FeedListView.Adapter;
			// The selection is read before the adapter is detached; the cast expects the adapter
			// set in OnCreateView to still be in place.
			_SavedSelectionId = ((FeedListItemAdapter)adapter).SelectionId;
			_FeedListView.Adapter = null;

			// The notifications button exists only once the options menu has been created.
			if (_NotificationsImageView != null)
				_NotificationsImageView.Click -= NotificationsButtonClicked;

			_Tracker.OnDestroyView();
			base.OnDestroyView();
		}

		#region Fab menu

		public void OnMenuToggle(bool opened)
		{
			if (opened)
			{
				_Container.RequestFocus();
			}
		}

		/// <summary>
		/// While the FAB menu is open, a touch anywhere in the container closes it and is consumed,
		/// so the list underneath does not react. When the menu is closed, touches pass through.
		/// </summary>
		public bool OnInterceptTouchEvent(MotionEvent e)
		{
			if (_FabMenu.IsOpened)
			{
				_FabMenu.Close(true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when the back press only closed the open FAB menu, and false to let normal
		/// back handling run.
		/// </summary>
		public bool OnInterceptBackPress()
		{
			if (_FabMenu.IsOpened)
			{
				_FabMenu.Close(true);
				return true;
			}
			return false;
		}

		#endregion

		#region UI

		/// <summary>
		/// Picks one of three layouts. With no feeds and an empty search it shows the empty card.
		/// With no feeds and search text it shows "No results" but keeps the search box so the user
		/// can edit it. Otherwise it shows the list and lets the banner decide its own visibility.
		/// </summary>
		void OnFeedsUpdated(object sender, EventArgs e)
		{
			if (_ViewModel.Feeds.Items.Count == 0 && string.IsNullOrEmpty(_SearchBox.Text))
			{
				_FabMenu.Visibility = ViewStates.Gone;
				_FeedListView.Visibility = ViewStates.Gone;
				_SearchBox.Visibility = ViewStates.Gone;
				_SearchNoChats.Visibility = ViewStates.Gone;

				_NoChatsLayout.Visibility = ViewStates.Visible;
				_NoChatsLayout.FindViewById<ImageView>(Resource.Id.omlet_icon).SetImageResource(Resource.Drawable.no_chat);
				_Banner.Visibility = ViewStates.Gone;
			}
			else if (_ViewModel.Feeds.Items.Count == 0 && !string.IsNullOrEmpty(_SearchBox.Text))
			{
				_FabMenu.Visibility = ViewStates.Gone;
				_FeedListView.Visibility = ViewStates.Gone;
				_SearchBox.Visibility = ViewStates.Visible;
				_SearchNoChats.Visibility = ViewStates.Visible;
				_NoChatsLayout.Visibility = ViewStates.Gone;
				_Banner.Visibility = ViewStates.Gone;
			}
			else
			{
				_FabMenu.Visibility = ViewStates.Visible;
				_FeedListView.Visibility = ViewStates.Visible;
				_SearchBox.Visibility = ViewStates.Visible;
				_SearchNoChats.Visibility = ViewStates.Gone;
				_NoChatsLayout.Visibility = ViewStates.Gone;
				_Banner.UpdateVisibility();

				// Runs once after a search is cleared, because _UpdateSelection is reset right
				// away; it returns the list to the highlighted feed.
				if (_ShowSelection && string.IsNullOrEmpty(_SearchBox.Text) && _UpdateSelection)
				{
					_UpdateSelection = false;
					var feedListItemAdapter = (FeedListItemAdapter)_FeedListView.Adapter;
					var idToScroll = feedListItemAdapter.SelectionId;
					if (idToScroll != -1)
					{
						var feed_items = _ViewModel.Feeds.Items;
						// Linear search for the selected id. If the id is absent the loop ends
						// with position equal to Count, and the check in the callback skips the
						// scroll.
						int position = 0;
						for (position = 0; position < feed_items.Count; ++position)
						{
							var f = feed_items[position];
							if (f.FeedId == idToScroll)
							{
								break;
							}
						}
						// The scroll is queued through DispatchAdapter; the closure reads position
						// and feed_items when it runs.
						new DispatchAdapter().Invoke(() =>
						{
							if (position < feed_items.Count)
							{
								_FeedListView.SetSelectionFromTop(position, 0);
							}
						});
					}
				}
				else if(_ShowSelection && !string.IsNullOrEmpty(_SearchBox.Text) && _SearchBox.Text.Length > 1)
				{
					new Core.DispatchAdapter().Invoke(() =>
					{
						_FeedListView.SetSelectionFromTop(0, 0);
					});
				}	
			}
		}

		#region Banner
		/// <summary>
		/// Banner content loads on a thread-pool task; the activity is passed both as itself and as
		/// IFeedListHandler.
		/// </summary>
		private void SetupBanner(View parentView)
		{
			_Banner = parentView.FindViewById<BannerView>(Resource.Id.banner);
			Task.Run(() =>
			{
				BannerManager.LoadBannerContent(_Banner, Activity, this, (IFeedListHandler)Activity);
			});
		}
		#endregion

		/// <summary>
		/// Nothing is awaited here. The try/catch discards any exception from starting the
		/// activity, for example when no activity matches the intent.
		/// </summary>
		async void CreateChat()
		{
			try
			{
				var action = new Intent("zaldaria.intent.action.ADD_MEMBERS");
				// The intent is limited to this app's package, and its result comes back as
				// RequestCreateChat.
				action.SetPackage(Activity.PackageName);
				this.StartActivityForResult(action, RequestCreateChat);
			}
			catch
			{
			}
		}

		void AddContacts()
		{
			var intent = new Intent(Activity, typeof(ContactsActivity));
			intent.SetPackage(Activity.PackageName);

			StartActivity(intent);
		}

		/// <summary>
		/// Started for a result so that an OK result can clear IsShowingSayHi in OnActivityResult.
		/// </summary>
		void StartSayHiPage()
		{
			var intent = new Intent(Activity, typeof(SayHiActivity));
			this.StartActivityForResult(intent, RequestSayHi);
		}


		/// <summary>
		/// Marks all notifications seen inside a message-processor action and then refreshes the
		/// counter, ignoring any exception. NotificationsActivity opens at once, without waiting
		/// for that work.
		/// </summary>
		void NotificationsButtonClicked(object sender, EventArgs eventArgs)
		{
			ActionUtility.SyncNotificationReadState();
			ExceptionSupport.IgnoreExceptions(
				Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync(
				new Action<YeouijuStorageContext, Task> (
				(storage, commit) =>
					{
						var appStorage = (Core.AppModel.AppStorageContext)storage;
						appStorage.App.MarkAllNotificationsSeen();
						// The key must match the one used in NotificationsChanged, so the next
						// refresh is not held back by the time limit.
						Core.Util.TimeLimitedActionRunner.Invalidate("Notifications:" + this.GetType().FullName);
					}
				)).ContinueWith(t => { RefreshNotificationCounter(); }), true);

			var intent = new Intent(Activity, typeof(NotificationsActivity));
			StartActivityForResult(intent, RequestNotification);
		}

		/// <summary>
		/// The unread count is read under the storage lock on the calling thread. IsResumed is
		/// checked before dispatching and again inside the callback, because the fragment can pause
		/// in between. A count of 0 makes the badge invisible; any other count shows the number.
		/// </summary>
		protected void RefreshNotificationCounter()
		{
			var unreadCount = Core.Model.StorageContextExtensions.Locked (Core.App.Shared.Storage, (sc) => sc.App.CountLatestNotifications());
			if (!IsResumed)
				return;
			new DispatchAdapter().Invoke(() =>
			{
				if (!IsResumed)
					return;
				if (unreadCount == 0)
				{
					_NotificationsTextView.Visibility = ViewStates.Invisible;
				}
				else
				{
					_NotificationsTextView.Visibility = ViewStates.Visible;
					_NotificationsTextView.Text = unreadCount.ToString();
				}
			});
		}

		/// <summary>
		/// Refreshes are throttled per fragment type with the default limit, so bursts of change
		/// events do not each recount notifications.
		/// </summary>
		void NotificationsChanged(object sender, EventArgs e)
		{
			Core.Util.TimeLimitedActionRunner.Perform(
				"Notifications:" + this.GetType().FullName,
				this,
				Core.Util.TimeLimitedActionRunner.DefaultLimit,
				RefreshNotificationCounter);
		}

		/// <summary>
		/// Each menu creation inflates a new action view and registers its badge and button with
		/// the tracker.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.unreadnotifications_action_menu, menu);

			var notificationsActionView = menu.FindItem(Resource.Id.action_unread_notifications);
			notificationsActionView.SetActionView(Resource.Layout.unread_notifications_action);
			var view = notificationsActionView.ActionView;
			_NotificationsTextView = view.FindViewById<TextView>(Resource.Id.notification_circle);
			_Tracker.RegisterDispose(_NotificationsTextView);
			_NotificationsImageView = view.FindViewById<ImageView>(Resource.Id.feed_notification);
			_Tracker.RegisterDispose(_NotificationsImageView);
			_NotificationsImageView.Click += NotificationsButtonClicked;

			_ViewModel.ShowSayHiPageIfNeeded(this);

			PresentTutorialDialogsIfNeeded();
			// Clearing the throttle lets the NotificationsChanged call below refresh the badge
			// right away.
			Core.Util.TimeLimitedActionRunner.Invalidate("Notifications:" + this.GetType().FullName);
			// This subscription is paired with the removal in OnDestroyOptionsMenu. The menu can
			// be created more than once, so any earlier handler is removed before adding one.
			global::Core.App.AppPipelineProvider.Instance.EventCoordinator.NotificationsChanged -= NotificationsChanged;
			global::Core.App.AppPipelineProvider.Instance.EventCoordinator.NotificationsChanged += NotificationsChanged;
			NotificationsChanged(this.Activity, null);

			base.OnCreateOptionsMenu(menu, inflater);
		}

		public void PresentTutorialDialogsIfNeeded()
		{
		}

		public override void OnDestroyOptionsMenu()
		{
			// Pairs with the subscription in OnCreateOptionsMenu, so the handler does not outlive
			// the menu.
			global::Core.App.AppPipelineProvider.Instance.EventCoordinator.NotificationsChanged -= NotificationsChanged;

			base.OnDestroyOptionsMenu();
		}

		/// <summary>
		/// Only the create-chat item is handled here; every other item goes to the base class.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{

				case Resource.Id.action_create_chat:
					{
						CreateChat();
						return true;
					}
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Dispatches on the request code, and each branch acts only on Result.Ok. Codes this
		/// fragment did not issue go to the base class.
		/// </summary>
		public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			if (requestCode == RequestCreateChat)
			{
				if (resultCode == Result.Ok){
					// The returned URI ends in the feed id, which ContentUris.ParseId reads from
					// the last path segment.
					long feedId = ContentUris.ParseId(data.Data);
					// The feed is looked up under the storage lock. If it is not found, the user
					// sees an error toast instead of the feed opening.
					Core.Model.Feed f = Core.Model.StorageContextExtensions.Locked (Core.App.Shared.Storage, (sc) => sc.GetObjectById<Core.Model.Feed>(feedId));
					if (f!= null) 
					{
						((IFeedListHandler)Activity).FeedSelected(f.Id);
					}
					else 
					{
						Toast.MakeText(Activity, Catalog.GetString("Error creating chat"), ToastLength.Short).Show();
					}
				}
			}
			else if (requestCode == RequestNotification)
			{
				if (resultCode == Result.Ok){
					// The empty catch means any failure in this branch, such as missing data or a
					// missing stored object, ends handling silently.
					try {
						long notificationId = ContentUris.ParseId(data.Data);
						Core.Model.Notification n = Core.Model.StorageContextExtensions.Locked (Core.App.Shared.Storage, (sc) => sc.GetObjectById<Core.Model.Notification>(notificationId));
						// Routes by notification type. Like opens the feed at the liked object,
						// Friend opens the profile, Cloud opens the cloud storage screen, and
						// Challenge opens the games flow.
						if (n.Type == NotificationType.Like) {
							DbObj o = Core.Model.StorageContextExtensions.Locked (Core.App.Shared.Storage, (sc) => sc.GetObjectById<DbObj>(n.ReferenceId));
							if (o == null)
								return;
							long feedId = o.FeedId;
							long objId = o.Id;
							((IFeedListHandler)Activity).FeedSelected(feedId, objId);
						} else if (n.Type == NotificationType.Friend) {
							Intent intent = new Intent(Activity, typeof(UserProfileActivity));
							intent.PutExtra("Contact.Id", n.ReferenceId);
							Activity.StartActivity(intent);
							Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
						} else if (n.Type == NotificationType.Cloud) {
							Intent intent = new Intent(Activity, typeof(CloudStorageActivity));
							intent.PutExtra("IntentExtra_ShowNotificationSettings", true);
							Activity.StartActivity(intent);
							Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
						} else if (n.Type == NotificationType.Challenge) {
							// Users not opted into the games beta are asked to join the arcade,
							// and the challenge is not opened.
							if (!GamesUtil.IsGameBetaOptedIn) {
								DroidGamesUtil.AskUserJoinArcade(this);
								return;
							}
							GameChallenge challenge = Core.Model.StorageContextExtensions.Locked (Core.App.Shared.Storage, (sc) => sc.GetObjectById<GameChallenge>(n.ReferenceId));
							Intent intent;
							// A pending challenge opens the received screen; any other state opens
							// the completed screen.
							if (challenge.State == MatchState.Pending) {
								intent = new Intent(Activity, typeof(ChallengeReceivedActivity));
								intent.PutExtra("challengeid", challenge.EncodedChallengeId);
							
								if (GamesUtil.IsOptedIn)
								{
									Core.GA.TrackEvent(GA.Category.GAMES, GA.Action.ACTION_CHALLENGE_OPENED, null, null);
									Activity.StartActivity(intent);
									Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
								}
								else
								{
									// Asks for the gaming opt-in before opening. The continuation
									// runs on the captured synchronization context because it
									// starts an activity.
									PlatformTasks.ConfirmationDialog(this, GamesListViewModel.LocalizedOptInTitle, GamesListViewModel.LocalizedOptInDescription
										, "Cancel", "OK").ContinueWith(t =>
										{
											if (t.Result)
											{
												Core.GA.TrackEvent(GA.Category.GAMES, GA.Action.ARCADE_ENABLED_FROM_NOTIFICATIONS, null, null);
												ExceptionSupport.IgnoreExceptions(GamesUtil.OptInToGaming(true, true), true);
												Core.GA.TrackEvent(GA.Category.GAMES, GA.Action.ACTION_CHALLENGE_OPENED, null, null);
												Activity.StartActivity(intent);
												Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
											}
										}, TaskScheduler.FromCurrentSynchronizationContext());
								}
								
							} else {
								Core.GA.TrackEvent(GA.Category.GAMES, GA.Action.ACTION_CHALLENGE_COMPLETED_NOTIFICATIONS_OPENED, null, null);
								intent = new Intent(Activity, typeof(ChallengeCompletedActivity));
								intent.PutExtra("encodedchallengeid", challenge.EncodedChallengeId);
								// The score shown is from the user's own side: the receiver's
								// score if the user received the challenge, otherwise the
								// sender's.
								intent.PutExtra("zaldaria.intent.extra.GAME_SCORE", challenge.IsReceiver ? challenge.ReceiverScore : challenge.SenderScore);
								Activity.StartActivity(intent);
								Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
							}
						}
					}catch{
					}
				}
			}
			else if (requestCode == RequestFeedBroadcast)
			{
				// Handled like chat creation: the returned feed opens, or a toast appears if it
				// cannot be found.
				if(resultCode == Result.Ok){
					long feedId = ContentUris.ParseId(data.Data);
					Core.Model.Feed f = Core.Model.StorageContextExtensions.Locked (Core.App.Shared.Storage, (sc) => sc.GetObjectById<Core.Model.Feed>(feedId));
					if (f != null) 
					{
						((IFeedListHandler)Activity).FeedSelected(f.Id);
					}
					else 
					{
						Toast.MakeText(Activity, Catalog.GetString("Error broadcasting the nearby chat"), ToastLength.Short).Show();
					}
				}
			}
			else if (requestCode == RequestSayHi)
			{
				if (resultCode == Result.Ok)
				{
					// An OK result from the SayHi page means it is no longer showing.
					_ViewModel.IsShowingSayHi = false;
					PresentTutorialDialogsIfNeeded();
				}
			}
			else {
				base.OnActivityResult(requestCode, resultCode, data);
			}
		}

		#endregion

		#region Event handlers
		/// <summary>
		/// Only non-empty text sets _UpdateSelection, and clearing the box does not reset it, so
		/// OnFeedsUpdated can scroll back once. The text is then passed on as the feed filter.
		/// </summary>
		private void SearchTextChanged(object sender, TextChangedEventArgs e)
		{
			if (!string.IsNullOrEmpty(_SearchBox.Text))
			{
				_UpdateSelection = true;
			}
			_ViewModel.Feeds.FilterText = _SearchBox.Text;
		}

		private void OnFeedListScroll(object sender, AbsListView.ScrollEventArgs e)
		{
			// Every scroll event reports the last visible row to the view model.
			_ViewModel.ScrolledToPosition(_FeedListView.LastVisiblePosition);
		}

		private void OnClickNewChat(object sender, EventArgs e)
		{
			CreateChat();
			_FabMenu.Close(false);
		}

		private void OnClickAddContacts(object sender, EventArgs e)
		{
			AddContacts();
			_FabMenu.Close(false);
		}

		/// <summary>
		/// Item positions index straight into Feeds.Items. The nearby shortcut and suggested-chat
		/// rows branch off first, and every path ends by clearing the search box.
		/// </summary>
		private async void OnFeedListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			var item = _ViewModel.Feeds.Items[e.Position];
			
			if (item.IsNearbyShortcut)
			{
				var intent = new Intent(Activity, typeof(GroupHotspotsActivity));
				Activity.StartActivity(intent);
				Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
				_SearchBox.Text = string.Empty;
				return;
			}

			if (item.IsSuggestedChat)
			{
				try
				{
					// Failures while creating the suggested chat are discarded, but the search box
					// is still cleared.
					var feed = await _ViewModel.CreateChatFromChatPromp(this, item.SuggestedChatMember);
					((IFeedListHandler)Activity).FeedSelected(feed.Id);
				}
				catch
				{
				}
				_SearchBox.Text = string.Empty;
				return;
			}

			// Resets the previously highlighted row to its selector, colors the clicked row and
			// records its id for saving and scroll-back.
			var feedListItemAdapter = (FeedListItemAdapter)_FeedListView.Adapter;
			if (_ShowSelection)
			{
				feedListItemAdapter.SelectionId = item.FeedId;
				if (feedListItemAdapter.SelectedView != null)
				{
					feedListItemAdapter.SelectedView.SetBackgroundResource(Resource.Drawable.feed_item_selector);
				}
				feedListItemAdapter.SelectedView = e.View;
				feedListItemAdapter.SelectedView.SetBackgroundColor(Activity.Resources.GetColor(Resource.Color.feed_item_selected));
			}
			((IFeedListHandler)Activity).FeedSelected(item.FeedId);
			_SearchBox.Text = string.Empty;
		}

		/// <summary>
		/// Suggested-chat rows have no long-press action. The nearby shortcut asks whether to
		/// remove itself, and any other feed shows the context menu.
		/// </summary>
		private void OnFeedListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			var item = _ViewModel.Feeds.Items[e.Position];
			if (item.IsSuggestedChat)
			{
				return;
			}
			if (item.IsNearbyShortcut)
			{
				string title = Catalog.GetString("Remove shortcut?");
				string message = Catalog.GetString("Do you want to remove this nearby shortcut?\nAfter removing, you can still join the nearby from left sidebar.");
				ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(this, title, message, "Cancel",
					"OK").ContinueWith(t =>
					{
						// IsCanceled is checked first because reading Result on a canceled task
						// throws. Confirming hides the shortcut in preferences and reloads the
						// list.
						if (!t.IsCanceled && t.Result)
						{
							AppPreferences.Load().Edit().Set("showNearbyShortcut", false).Save();
							_ViewModel.Feeds.ReloadFeedList(true);
						}
					}));
				return;
			}
			_ViewModel.ShowFeedContextMenu(this, item);
		}
		private void OnStartChatClick(object sender, EventArgs e)
		{
			CreateChat();
		}
		#endregion

		#region FeedListPaneViewModel.INativeBinding implementation

		/// <summary>
		/// When this panel becomes main again it turns the options menu back on and clears any row
		/// highlight, setting the selection to -1.
		/// </summary>
		public void PanelDidBecomeMain()
		{
			_PanelIsMain = true;
			SetHasOptionsMenu(_PanelIsMain);

			var feedListItemAdapter = (FeedListItemAdapter)_FeedListView.Adapter;
			if (_ShowSelection && feedListItemAdapter.SelectedView != null)
			{
				feedListItemAdapter.SelectedView.SetBackgroundResource(Resource.Drawable.feed_item_selector);
				feedListItemAdapter.SelectedView = null;
				feedListItemAdapter.SelectionId = -1;
			}
		}

		/// <summary>
		/// The options menu is turned off while another panel is main.
		/// </summary>
		public void PanelDidLeaveMain()
		{
			_PanelIsMain = false;
			SetHasOptionsMenu(_PanelIsMain);
			Console.WriteLine("Panel is gone!");
		}

		/// <summary>
		/// Without location, the user is shown a no-location prompt and nothing is started.
		/// Otherwise the hotspot screen opens for the given feed, and its result arrives as
		/// RequestFeedBroadcast.
		/// </summary>
		public void ShowFeedBroadcastPrompt(long feedId)
		{
			if (!PlatformUtils.LocationAvailable ((Core.Html.IContextProvider)this.Activity)) {
				PlatformTasks.PromptNoLocation ((Core.Html.IContextProvider)this.Activity);
				return;
			}
			Intent intent = new Intent(Activity, typeof(CreateHotspotActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
			StartActivityForResult(intent, RequestFeedBroadcast);
		}

		public void ShowFeedSharingPrompt(long feedId)
		{
			ShareChat.Launch(Activity, feedId);
		}

		public void ShowSayHiPage()
		{
			StartSayHiPage();
		}

		public void CreateOmletId()
		{
			var intent = new Intent(Activity, typeof(GroupHotspotsOmletIdActivity));
			StartActivity(intent);
		}

		#endregion

		#region IFeedListHandler
		/// <summary>
		/// The hosting activity must implement this interface. objId defaults to -1 when no
		/// particular object is to be shown.
		/// </summary>
		public interface IFeedListHandler
		{
			void FeedSelected(long feedId, long objId = -1, Bundle bundle = null);
			void ShowMenuTutorial();
		}
		#endregion
	}
}
