/*
 * Shows a searchable list of feeds from a FeedListPaneViewModel, highlights one selected feed, and
 * reports taps to the hosting activity through IFeedListHandler. OnCreateView builds the views and
 * an adapter over _ViewModel.Feeds; the search box writes the filter text, and while the fragment
 * is resumed OnFeedsUpdated switches between the list, a "no results" label and an empty-state
 * layout. The selected feed id survives recreation through the saved-state bundle under
 * ExtraShowSelection. The nested adapter recycles row views through a ViewHolder and loads
 * thumbnails asynchronously, cancelling a row's pending load when that row is reused for a
 * different feed or thumbnail. Views, holders and the adapter are registered with one
 * OmletBitmapTracker, whose start, stop and view-destruction calls follow the fragment's own.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Com.Github.Clans.Fab;
using Core;
using Core.Model;
using static Core.FeedsViewModelList;

namespace App.Droid
{
	public class BasicFeedListFragment : ViewModelFragment
	{
		/// <summary>
		/// Request code given to StartActivityForResult in OnStartChatClick; OnActivityResult
		/// handles only this code and passes every other code to the base class.
		/// </summary>
		const int RequestCreateChat = 12;

		/// <summary>
		/// Bundle key under which OnSaveInstanceState stores the adapter's SelectionId and
		/// OnCreateView reads it back.
		/// </summary>
		public const string ExtraShowSelection = "sel";
		
		FeedListPaneViewModel _ViewModel;
		ListView _FeedListView;
		EditText _SearchBox;
		RelativeLayout _NoChatsLayout;
		TextView _SearchNoChats;
		Button _NoChatsStartChatButton;

		/// <summary>
		/// A new tracker is created on each OnCreateView and shared with the adapter and every row
		/// holder; OnStart, OnStop and OnDestroyView forward to it.
		/// </summary>
		OmletBitmapTracker _Tracker;

		bool _UpdateSelection;
		
		public BasicFeedListFragment () : base ()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_ViewModel = new FeedListPaneViewModel(false);
			_ViewModel.Feeds.SuggestedChatCount = 0;
			RegisterViewModel (_ViewModel);
			_UpdateSelection = false;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Created here rather than in OnCreate, so each inflated view gets its own tracker and
			// the previous one has already received OnDestroyView.
			_Tracker = new OmletBitmapTracker ();

			View view = inflater.Inflate (Resource.Layout.feedlist_fragment, null);
			_Tracker.RegisterDispose(view);

			_FeedListView = view.FindViewById<ListView> (Resource.Id.list);
			_Tracker.RegisterDispose(_FeedListView);

			_NoChatsLayout = view.FindViewById<RelativeLayout>(Resource.Id.no_chats_wrapper);
			_Tracker.RegisterDispose(_NoChatsLayout);

			_SearchNoChats = view.FindViewById<TextView> (Resource.Id.search_no_chats);
			_SearchNoChats.Text = Vernacular.Catalog.GetString ("No results found.");
			_Tracker.RegisterDispose(_SearchNoChats);

			TextView noChatsMainTextView = _NoChatsLayout.FindViewById<TextView> (Resource.Id.start_elvora);
			_Tracker.RegisterDispose(noChatsMainTextView);
			noChatsMainTextView.Text = _ViewModel.LocalizedREADY;

			TextView noChatsSubTextView = _NoChatsLayout.FindViewById<TextView> (Resource.Id.no_chats_text);
			_Tracker.RegisterDispose(noChatsSubTextView);
			noChatsSubTextView.Text = _ViewModel.LocalizedStartFun;

			_NoChatsStartChatButton = _NoChatsLayout.FindViewById<Button> (Resource.Id.new_chat);
			_NoChatsStartChatButton.Text = _ViewModel.LocalizedStartChat;
			_Tracker.RegisterDispose(_NoChatsStartChatButton);

			_SearchBox = view.FindViewById<EditText> (Resource.Id.search_box);
			_Tracker.RegisterDispose(_SearchBox);

			// -1 is used when there is no saved state; GetView highlights only the row whose
			// FeedId equals this value.
			long selectionId = -1;
			if (savedInstanceState != null) {
				selectionId = savedInstanceState.GetLong(ExtraShowSelection);
			}
			var adapter = new BasicFeedListItemAdapter (_ViewModel.Feeds, _Tracker, selectionId);
			_Tracker.RegisterDispose(adapter);
			_FeedListView.Adapter = adapter;

			_SearchBox.HintFormatted = DroidUtil.GetItalicText(_ViewModel.LocalizedSearchChats);

			_SearchBox.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.search_center_icon, 0, 0, 0);
			_SearchBox.CompoundDrawablePadding = PlatformUtils.ConvertDipToPix(8);
			// Each handler attached here is detached in OnDestroyView, so one view instance never
			// holds two subscriptions to the same event.
			_SearchBox.TextChanged += SearchTextChanged;
			_FeedListView.Scroll += OnFeedListScroll;
			_FeedListView.ItemClick += OnFeedListItemClick;
			_FeedListView.ItemLongClick += OnFeedListItemLongClick;
			_FeedListView.FastScrollEnabled = true;
			_NoChatsStartChatButton.Click += OnStartChatClick;

			FloatingActionMenu actionMenu = view.FindViewById<FloatingActionMenu> (Resource.Id.startchat_fam);
			// The floating start-chat menu from the shared layout stays hidden; in this fragment a
			// new chat can be started only from the empty-state button.
			actionMenu.Visibility = ViewStates.Gone;
			
			return view;
		}

		public override void OnResume ()
		{
			base.OnResume ();
			// Subscribed only between OnResume and OnPause, so updates that arrive while paused
			// change no visibility; the state is refreshed on the next update after resuming.
			_ViewModel.Feeds.OnUpdate += OnFeedsUpdated;
			Activity.InvalidateOptionsMenu ();
		}

		public override void OnPause ()
		{
			base.OnPause ();
			_ViewModel.Feeds.OnUpdate -= OnFeedsUpdated;
		}

		public override void OnStart ()
		{
			base.OnStart ();
			_Tracker.OnStart ();
		}

		public override void OnStop ()
		{
			base.OnStop ();
			_Tracker.OnStop ();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			var adapter = (BasicFeedListItemAdapter)_FeedListView.Adapter;
			// The cast relies on the adapter installed in OnCreateView; the stored id lets a
			// recreated fragment highlight the same feed again.
			outState.PutLong (ExtraShowSelection, adapter.SelectionId);
		}

		public override void OnDestroyView ()
		{
			_SearchBox.TextChanged -= SearchTextChanged;
			_FeedListView.Scroll -= OnFeedListScroll;
			_FeedListView.ItemClick -= OnFeedListItemClick;
			_FeedListView.ItemLongClick -= OnFeedListItemLongClick;
			_NoChatsStartChatButton.Click -= OnStartChatClick;
			// Handlers and the adapter are removed before the tracker's OnDestroyView runs, so the
			// list no longer calls back into this view while it is being torn down.
			_FeedListView.Adapter = null;

			_Tracker.OnDestroyView ();
			base.OnDestroyView ();
		}

		void OnFeedsUpdated(object sender, EventArgs e)
		{
			// Three states are chosen from item count and search text: zero items with an empty
			// box shows the empty-state layout; zero items with text such as "ab" keeps the search
			// box visible with the no-results label so the text can be edited; any items show the
			// list.
			if(_ViewModel.Feeds.Items.Count == 0 && string.IsNullOrEmpty(_SearchBox.Text))
			{
				this._FeedListView.Visibility = ViewStates.Gone;
				this._SearchBox.Visibility = ViewStates.Gone;
				this._SearchNoChats.Visibility = ViewStates.Gone;
				this._NoChatsLayout.Visibility = ViewStates.Visible;
				// The empty-state image is set again each time this branch runs, not once in
				// OnCreateView.
				this._NoChatsLayout.FindViewById<ImageView>(Resource.Id.no_chats_image).SetImageResource (Resource.Drawable.no_chats_updated);
			}
			else if (_ViewModel.Feeds.Items.Count == 0 && !string.IsNullOrEmpty(_SearchBox.Text))
			{
				this._FeedListView.Visibility = ViewStates.Gone;
				this._SearchBox.Visibility = ViewStates.Visible;
				this._SearchNoChats.Visibility = ViewStates.Visible;
				this._NoChatsLayout.Visibility = ViewStates.Gone;
			}
			else
			{
				this._FeedListView.Visibility = ViewStates.Visible;
				this._SearchBox.Visibility = ViewStates.Visible;
				this._SearchNoChats.Visibility = ViewStates.Gone;
				this._NoChatsLayout.Visibility = ViewStates.Gone;
			}
		}

		void SearchTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			if (!string.IsNullOrEmpty (_SearchBox.Text))
				_UpdateSelection = true;

			// Every change, including clearing the box to empty, is passed on as the filter text,
			// so clearing restores the unfiltered list.
			_ViewModel.Feeds.FilterText = _SearchBox.Text;
		}

		void OnFeedListScroll(object sender, AbsListView.ScrollEventArgs e)
		{
			// Reports the last visible row position on every scroll event, not only when scrolling
			// stops.
			_ViewModel.ScrolledToPosition (_FeedListView.LastVisiblePosition);
		}

		void OnFeedListItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{

			// e.Position indexes Feeds.Items directly, which matches because the adapter shows
			// Items in the same order with no header rows.
			FeedListItemParameters feed = _ViewModel.Feeds.Items [e.Position];
			var adapter = (BasicFeedListItemAdapter)_FeedListView.Adapter;

			((IFeedListHandler)Activity).FeedSelected(feed.FeedId);
			// Clearing the box after notifying the activity fires SearchTextChanged with empty
			// text, which resets the filter.
			_SearchBox.Text = string.Empty;
		}

		void OnFeedListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
		}

		void OnStartChatClick(object sender, EventArgs e)
		{
			// SetPackage limits this action to activities in this app's own package.
			var intent = new Intent ("zaldaria.intent.action.ADD_MEMBERS");
			intent.SetPackage(Activity.PackageName);
			StartActivityForResult(intent, RequestCreateChat);
		}

		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (requestCode == RequestCreateChat) {
				if (resultCode == Result.Ok) {
					// ParseId reads the last path segment of the returned URI as the new feed's
					// id.
					long feedId = ContentUris.ParseId(data.Data);
				
					// The feed is looked up under the storage lock; a null result means the
					// returned id is not in storage, so an error toast is shown instead of
					// selecting it.
					Feed feed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
					if (feed != null) {
						((IFeedListHandler)Activity).FeedSelected(feed.Id);
					} else {
						Toast.MakeText(Activity, Vernacular.Catalog.GetString("Error creating chat"), ToastLength.Short).Show();
					}
				}
			} else {
				base.OnActivityResult(requestCode, resultCode, data);
			}
		}

		/// <summary>
		/// The host activity must implement this; the fragment casts Activity to it on a row tap
		/// and after a chat is created, so any other host throws InvalidCastException there.
		/// </summary>
		public interface IFeedListHandler
		{
			void FeedSelected(long feedId);
		}
		
		/// <summary>
		/// Adapter over the view model's feed list that keeps the selected feed id and the row
		/// currently drawn as selected.
		/// </summary>
		private class BasicFeedListItemAdapter : ViewModelListAdapter<FeedListItemParameters>
		{
			readonly OmletBitmapTracker _Tracker;
			public BasicFeedListItemAdapter(ViewModelList<FeedListItemParameters> items, OmletBitmapTracker tracker, long selectedId = -1)
				: base(items)
			{
				_Tracker = tracker;
				SelectionId = selectedId;
			}
			
			public long SelectionId { get; set; }
			/// <summary>
			/// Remembered so that when another row is drawn as selected, the earlier one can be
			/// reset to the normal background.
			/// </summary>
			public View SelectedView { get; set; }

			/// <summary>
			/// Setting a background resource can replace the view's padding with the drawable's own
			/// padding, so the four values are saved first and restored after.
			/// </summary>
			public void SetBackgroundResourcePreservePadding(View view, int resId) {
				int left = view.PaddingLeft;
				int right = view.PaddingRight;
				int top = view.PaddingTop;
				int bottom = view.PaddingBottom;
				
				view.SetBackgroundResource(resId);
				view.SetPadding(left, top, right, bottom);
			}

			/// <summary>
			/// Reuses convertView when given; a new row inflates the layout, builds a holder with a
			/// 90 ms fade-in, and registers both with the tracker. Selection background, texts and
			/// icons are then set for the row's feed, and the thumbnail is reloaded only when the
			/// icon cannot be kept.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				var activity = (Activity)parent.Context;

				View view = convertView;
				ViewHolder holder;
				var feed = Items [position];

				bool sameIcon = false;

				if (view == null) {
					view = activity.LayoutInflater.Inflate (Resource.Layout.FeedListItem, null);

					holder = new ViewHolder ();
					holder.Icon = view.FindViewById<ImageView> (Resource.Id.icon);
					holder.Content = view.FindViewById<TextView>(Resource.Id.content);
					holder.Unread = view.FindViewById<TextView>(Resource.Id.count);
					holder.Favorite = view.FindViewById<View>(Resource.Id.favorite);
					holder.Time = view.FindViewById<TextView>(Resource.Id.time);
					holder.Title = view.FindViewById<TextView> (Resource.Id.title);
					holder.PeopleCount = view.FindViewById<PeopleCountView>(Resource.Id.count_wrapper);
					holder.MuteIcon = view.FindViewById<ImageView>(Resource.Id.mute);
					holder.BroadcastIcon = view.FindViewById<ImageView> (Resource.Id.broadcast);
					holder.IconWrapper = view.FindViewById<RelativeLayout>(Resource.Id.icon_wrapper);
					holder.Fade = new Android.Views.Animations.AlphaAnimation(0.0f, 1.0f);
					holder.Fade.Duration = 90;
					holder.Fade.FillAfter = true;
					view.Tag = holder;

					holder.CancellationTokenSource = new CancellationTokenSource ();
					holder.IconWrapper.StartAnimation (PlatformUtils.ClearAlphaAnimation);

					holder.RegisterDispose (_Tracker);
					_Tracker.RegisterDispose (holder);
					_Tracker.RegisterDispose (view);
				} else {
					holder = (ViewHolder) view.Tag;
					// The icon is kept only when the recycled row showed the same feed with the
					// same thumbnail bytes and its load was not cancelled; otherwise the old load
					// is cancelled and a new token source is used so a late result cannot draw
					// into this row.
					if (holder.Id == feed.FeedId
						&& CommonUtils.ByteArraysEqual(holder.ThumbnailHash, feed.FeedThumbnail)
						&& !holder.CancellationTokenSource.IsCancellationRequested) {
						
						sameIcon = true;
					} else {
						holder.IconWrapper.StartAnimation(PlatformUtils.ClearAlphaAnimation);
                        holder.CancellationTokenSource.Cancel();
						holder.CancellationTokenSource = new CancellationTokenSource ();
					}

				}

				// if this is the selected feed, show it as selected
				if (feed.FeedId == this.SelectionId) {
					// Recycling can move the selected feed to a different row view, so the
					// previously highlighted view is reset before this one takes the highlight.
					if (SelectedView != null) {
						SelectedView.SetBackgroundResource(Resource.Drawable.multi_listitem_state);
					}
					SelectedView = view;
					view.SetBackgroundResource(Resource.Drawable.callout_tan_pressed);
				} else {
					view.SetBackgroundResource(Resource.Drawable.multi_listitem_state);
				}

				holder.Id = feed.FeedId;
				// A null RenderableTime is stored as 0.
				holder.Timestamp = feed.RenderableTime ?? 0;
				holder.Title.Text = feed.SafeFeedName;
				holder.Time.Text = feed.DisplayDate;

				if (!Feed.IsPushEnabledValue(feed.Acceptance)) {
					holder.MuteIcon.Visibility = ViewStates.Visible;
				} else {
					holder.MuteIcon.Visibility = ViewStates.Gone;
				}

				if (feed.Broadcasting) {
					holder.BroadcastIcon.Visibility = ViewStates.Visible;	
				} else {
					holder.BroadcastIcon.Visibility = ViewStates.Gone;
				}

				holder.PeopleCount.PeopleCount = feed.MemberCount;
				holder.PeopleCount.Visibility = ViewStates.Visible;

				holder.Content.Text = string.Empty;

				if (feed.Favorite) {
					holder.Favorite.Visibility = ViewStates.Visible;
				} else {
					holder.Favorite.Visibility = ViewStates.Gone;
				}

				bool showUnread = false;

				if (showUnread && feed.UnreadCount > 0) {
					holder.Unread.Text = feed.UnreadCount.ToString();
					holder.Unread.Visibility = ViewStates.Visible;
				} else {
					holder.Unread.Visibility = ViewStates.Gone;
				}

				// Stored before loading so the next GetView for this row can compare it with the
				// feed's current thumbnail.
				holder.ThumbnailHash = feed.FeedThumbnail;
				if (!sameIcon) {
					LoadFeedThumbnail (view, holder, feed);
				}
				
				return view;
			}

			private void LoadFeedThumbnail (View v, ViewHolder holder, FeedListItemParameters feed)
			{
                long tag = feed.FeedId;

				// Layout widths of zero or less, such as MATCH_PARENT (-1) or WRAP_CONTENT (-2),
				// are not pixel sizes, so 60 dip is used as the request size instead.
				int size = holder.Icon.LayoutParameters.Width;
				if (size <= 0) {
					size = PlatformUtils.ConvertDipToPix (60);
				}
				try {
					// The draw callback returns false without drawing when the row's tag holds
					// another feed id by the time the bitmap arrives; a first-time bitmap fades
					// in, and any other clears the row's alpha animation. The second callback
					// cancels the fade and empties the icon.
					_Tracker.GetFeedIconBitmapFromHash(feed.Identifier, feed.FeedThumbnail, size, BlobFilter.None, holder.CancellationTokenSource.Token, delegate(Android.Graphics.Bitmap b, bool initial) {
						if (((ViewHolder) v.Tag).Id != tag) {
							// the view was recycled by the time we were finished; skip this draw
							return false;
						}
						holder.Icon.SetImageBitmap(b);
						if (initial) {
							holder.IconWrapper.StartAnimation(holder.Fade);
						} else {
							holder.IconWrapper.StartAnimation(PlatformUtils.ClearAlphaAnimationOn);
						}
						return true;
					}, delegate () {
						holder.Fade.Cancel();
						holder.Icon.SetImageBitmap(null);
					});
				} catch (Exception) {
				}

			}

			/// <summary>
			/// Derives from Java.Lang.Object so it can be stored in View.Tag and found again when
			/// the row is recycled.
			/// </summary>
			private class ViewHolder : Java.Lang.Object
			{
				public PeopleCountView PeopleCount { get; set; }
				public long Id;
				public long Timestamp;
				public ImageView Icon;
				public byte[] ThumbnailHash;
				public TextView Title;
				public TextView Time;
				public ImageView MuteIcon;
				public ImageView BroadcastIcon;
				public TextView Content;
				public TextView Unread;
				public View Favorite;
				public CancellationTokenSource CancellationTokenSource;
				public bool? IsFavorite;
				public Android.Views.Animations.AlphaAnimation Fade;
				public RelativeLayout IconWrapper;

				/// <summary>
				/// Drops the references to child views and the animation before the base dispose.
				/// </summary>
				protected override void Dispose (bool disposing)
				{
					Icon = null;
					Title = null;
					Time = null;
					Content = null;
					Unread = null;
					Favorite = null;
					Fade = null;
					IconWrapper = null;

					base.Dispose (disposing);
				}
				/// <summary>
				/// Hands the row's child views and fade animation to the tracker; GetView also
				/// registers the holder and the row view itself.
				/// </summary>
				public void RegisterDispose (OmletBitmapTracker tracker)
				{
					tracker.RegisterDispose (Icon);
					tracker.RegisterDispose (Title);
					tracker.RegisterDispose (Content);
					tracker.RegisterDispose (Unread);
					tracker.RegisterDispose (Favorite);
					tracker.RegisterDispose (Fade);
					tracker.RegisterDispose (IconWrapper);
				}

			}

		}
	}
}
