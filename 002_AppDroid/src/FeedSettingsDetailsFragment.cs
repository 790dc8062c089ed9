/*
 * Runs the feed settings screen: a header with the feed picture and title, album and chat-setting
 * entries, an add-members row and the list of feed members. OnCreate builds the view model from
 * the feed id in the arguments. OnCreateView inflates the layout, registers each view with a
 * bitmap tracker for disposal and hooks click and scroll handlers, which OnDestroyView removes
 * again. The view model's FeedChanged event is observed only between OnResume and OnPause, and
 * each reload refreshes the picture and title. FeedMembersItemAdapter draws the member rows,
 * reusing recycled rows and skipping the avatar reload when a row still shows the same member and
 * picture.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core;
using Core.Model;
using Java.Lang;
using Xamarin.Media;
using Activity = Android.App.Activity;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace App.Droid
{
	public class FeedSettingsDetailsFragment : ViewModelFragment, IFeedSettingsNativeBinding
	{
		FeedSettingsDetailsViewModel _ViewModel;
		OmletBitmapTracker _Tracker;
		ImageView _FeedPictureView;
		TextView _FeedTitleView;
		LinearLayout _FeedTitleContainer;
		LinearLayout _StartAlbumContainer;
		LinearLayout _StartSettingContainer;
		TextView _StartAlbumTextView;
		TextView _StartSettingTextView;
		ImageView _ChangePictureIcon;
		ImageView _ChangeTitleIcon;
		ListView _MembersListView;
		/// <summary>
		/// Hash of the thumbnail last requested for the feed picture. Together with the
		/// cancellation source, it decides whether LoadFeedPicture needs to make a new request.
		/// </summary>
		byte[] _ActiveThumbnailHash;
		CancellationTokenSource _ThumbnailLoadCancellationSource;
		/// <summary>
		/// How the screen was opened, read from the arguments. It is -1 when absent and
		/// _PredecessorTablet when the tablet home activity is the host.
		/// </summary>
		int _Predecessor;		
		const string ExtraPredecessorType = "PredecessorType";
		/// <summary>
		/// The list carries two header rows: the feed header at position 0 and the add-members row
		/// at position 1. A member's index is therefore position minus 2.
		/// </summary>
		const int _MembersHeaderCount = 2;
		public const int RequestFeedBroadcast = 15;
		public const int RequestSetFeedPicture = 19;
		public const int RequestChatSetting = 20;
		public const int _PredecessorTablet = 1;
		/// <summary>
		/// Both flags are set in OnStart. When the feed is an official nearby feed and the user
		/// lacks that permission, editing the picture and title is turned off.
		/// </summary>
		bool _IsOfficialNearbyFeed;
		bool _HasPermissionOfficialNearby;
		TranslateAnimation _Parallax;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			var feedId = Arguments.GetLong("zaldaria.intent.extra.FEED_ID");
			_Predecessor = Arguments.GetInt(ExtraPredecessorType, -1);
			_ViewModel = new FeedSettingsDetailsViewModel(feedId);
			RegisterViewModel(_ViewModel);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker();
			_ThumbnailLoadCancellationSource = new CancellationTokenSource();
			// The source starts out already cancelled, so the first LoadFeedPicture call fails its
			// "already loaded" test and always sends a request.
			_ThumbnailLoadCancellationSource.Cancel();

			// Inflate the body view
			var root = inflater.Inflate(Resource.Layout.feed_settings_details, null);
			// Each inflated view is handed to the tracker; the tracker's OnDestroyView is called
			// when the fragment's view is torn down.
			_Tracker.RegisterDispose(root);
			_MembersListView = root.FindViewById<ListView>(Resource.Id.list);
			_Tracker.RegisterDispose(_MembersListView);

			// Inflate the header view
			var headerView = inflater.Inflate(Resource.Layout.feed_settings_details_header, null);
			_Tracker.RegisterDispose(headerView);
			_ChangePictureIcon = headerView.FindViewById<ImageView>(Resource.Id.change_picture_icon);
			_Tracker.RegisterDispose(_ChangePictureIcon);
			_ChangeTitleIcon = headerView.FindViewById<ImageView>(Resource.Id.change_title_icon);
			_Tracker.RegisterDispose(_ChangeTitleIcon);
			_FeedPictureView = headerView.FindViewById<ImageView>(Resource.Id.feed_picture);
			_Tracker.RegisterDispose(_FeedPictureView);
			_FeedTitleView = headerView.FindViewById<TextView>(Resource.Id.feed_title);
			_Tracker.RegisterDispose(_FeedTitleView);
			_FeedTitleContainer = headerView.FindViewById<LinearLayout>(Resource.Id.feed_title_container);
			_Tracker.RegisterDispose(_FeedTitleContainer);
			_StartAlbumContainer = root.FindViewById<LinearLayout>(Resource.Id.start_album_container);
			_Tracker.RegisterDispose(_StartAlbumContainer);
			_StartSettingContainer = root.FindViewById<LinearLayout>(Resource.Id.start_setting_container);
			_Tracker.RegisterDispose(_StartSettingContainer);
			_StartAlbumTextView = root.FindViewById<TextView>(Resource.Id.start_album_textview);
			_StartAlbumTextView.Text = _ViewModel.LocalizedAlbum;
			_Tracker.RegisterDispose(_StartAlbumTextView);
			_StartSettingTextView = root.FindViewById<TextView>(Resource.Id.start_setting_textview);
			_StartSettingTextView.Text = _ViewModel.LocalizedSetting;
			_Tracker.RegisterDispose(_StartSettingTextView);

			// Inflate the footer view
			var footerView = inflater.Inflate(Resource.Layout.feed_members_header, null);
			_Tracker.RegisterDispose(footerView);
			footerView.FindViewById<TextView>(Resource.Id.feed_members_header_name).Text = _ViewModel.LocalizedAddFeedMembersName;
			footerView.FindViewById<TextView>(Resource.Id.feed_members_header_detail).Text = _ViewModel.LocalizedAddFeedMembersDetail;

			// The order of the headers fixes the list positions the click handlers rely on:
			// headerView is 0 and the add-members row is 1.
			_MembersListView.AddHeaderView(headerView);
			_MembersListView.AddHeaderView(footerView);
			_MembersListView.SetHeaderDividersEnabled(false);
			_MembersListView.Adapter = new FeedMembersItemAdapter(_ViewModel.FeedMembers, _Tracker);
			_MembersListView.ItemClick += OnMemberListItemClick;
			_MembersListView.ItemLongClick += OnMemberListItemLongClick;
			_FeedPictureView.Click += SetFeedPicture;
			_FeedTitleContainer.Click += PromptFeedName;
			_StartAlbumContainer.Click += StartFeedSettingsAlbum;
			_StartSettingContainer.Click += StartFeedSettingsChatSetting;
			_MembersListView.Scroll += OnScroll;

			return root;
		}

		public override void OnDestroyView()
		{
			// Unhooks every handler added in OnCreateView before the tracker is told the views are
			// gone.
			_MembersListView.ItemClick -= OnMemberListItemClick;
			_MembersListView.ItemLongClick -= OnMemberListItemLongClick;
			_FeedPictureView.Click -= SetFeedPicture;
			_FeedTitleContainer.Click -= PromptFeedName;
			_StartAlbumContainer.Click -= StartFeedSettingsAlbum;
			_StartSettingContainer.Click -= StartFeedSettingsChatSetting;
			_MembersListView.Scroll -= OnScroll;
			_Tracker.OnDestroyView();
			base.OnDestroyView();
		}

		public override void OnStart()
		{
			base.OnStart();
			_IsOfficialNearbyFeed = ActionUtility.IsOfficialNearbyFeed(_ViewModel.Feed.Identifier);
			_HasPermissionOfficialNearby = ActionUtility.HasPermissionOfficialNearby();
			_Tracker.OnStart();
			// The edit icons are hidden for an official nearby feed without permission;
			// PromptFeedName and SetFeedPicture check the same two flags.
			if(_IsOfficialNearbyFeed && !_HasPermissionOfficialNearby)
			{
				_ChangePictureIcon.Visibility = ViewStates.Gone;
				_ChangeTitleIcon.Visibility = ViewStates.Gone;
			}
			else
			{
				_ChangePictureIcon.Visibility = ViewStates.Visible;
				_ChangeTitleIcon.Visibility = ViewStates.Visible;
			}
		}

		public override void OnStop()
		{
			base.OnStop();
			_Tracker.OnStop();
		}

		public override void OnResume()
		{
			base.OnResume();
			// Reloads before subscribing, so the screen matches the feed as it is now. Changes
			// made while paused are picked up by this reload on the next resume.
			ReloadFeedSettings();
			_ViewModel.FeedChanged += OnFeedChanged;
		}
			
		public override void OnPause()
		{
			base.OnPause();
			_ViewModel.FeedChanged -= OnFeedChanged;
		}

		void OnScroll(object sender, AbsListView.ScrollEventArgs e)
		{
			// Allows for parallax scrolling of header
			var firstView = _MembersListView.GetChildAt(0);
			var top = firstView == null ? 0 : firstView.Top;
			// The offset is half of how far the first visible child has scrolled up, using integer
			// division. A top of -120 gives 60, so the picture moves at half the list's speed.
			// Before Honeycomb, SetY is not available, so a translate animation from and to that
			// offset is started instead.
			var offset = -top / 2;
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb) {
				_FeedPictureView.SetY (offset);
			} else {				
				var offsetAnimation = new TranslateAnimation (0, 0, offset, offset);
				_FeedPictureView.StartAnimation (offsetAnimation);
			}
		}

		void OnFeedChanged(object sender, EventArgs e)
		{
			ReloadFeedSettings();
		}

		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			switch (requestCode)
			{
				case RequestSetFeedPicture:
					if (resultCode != Result.Ok)
						return;
					
					// The picked media is read on the UI synchronisation context and resized by
					// ProcessMediaFile, with 640 and true passed through. The result is then set
					// as the feed picture. A cancelled or faulted step ends the chain without a
					// message.
					ExceptionSupport.IgnoreExceptions(MediaFileExtensions.GetMediaFileExtraAsync(data, Activity).ContinueWith(t =>
						{
							if (t.IsCanceled || t.IsFaulted)
								return;
							
							ExceptionSupport.IgnoreExceptions(PhotoSelectionUtil.ProcessMediaFile(t.Result, 640, true).ContinueWith(t2 =>
								{
									if (t2.IsCanceled || t2.IsFaulted)
										return;
									ActionUtility.SetFeedPictureNoBackgrounding(_ViewModel.Feed.Id, t2.Result).IgnoreExceptions();
								}), true);
						}, TaskScheduler.FromCurrentSynchronizationContext()), true);
					return;
				
				// Request to start chat setting activity result
				case RequestChatSetting:
					if (resultCode != Result.Ok)
						return;
				
					// Leaves the chat for the feed list through the host activity that matches
					// _Predecessor; the cast assumes the host really is that type.
					if (_Predecessor == _PredecessorTablet)
					{
                        var homeA = (HomeActivityTablet)Activity;
                        homeA.LeaveChatToFeedList();
                    }
					else
					{
                        var way = (FeedActivity)Activity;
                        way.LeaveChatToFeedList();
                    }
					return;
			}
		}
		
		void LoadFeedPicture()
		{
			// The request is skipped only when the hash is unchanged and the earlier load was not
			// cancelled.
			if (CommonUtils.ByteArraysEqual(_ViewModel.Feed.ThumbnailHash, _ActiveThumbnailHash) &&
			    !_ThumbnailLoadCancellationSource.Token.IsCancellationRequested)
			{
				// Thumbnail is already loaded
				return;
			}
			
			// Cancels any load still running for an older hash before starting the new one, so a
			// stale bitmap cannot be applied after the new one.
			_ThumbnailLoadCancellationSource.Cancel();
			_ThumbnailLoadCancellationSource = new CancellationTokenSource();
			_ActiveThumbnailHash = _ViewModel.Feed.ThumbnailHash;

			_Tracker.GetFeedIconBitmapFromHash(_ViewModel.Feed.Identifier, _ViewModel.Feed.ThumbnailHash, 0, 0, _ThumbnailLoadCancellationSource.Token, (b, initial) =>
				{
					_FeedPictureView.SetImageBitmap(b);
					return true;
				}, () =>
				{
					_FeedPictureView.SetImageBitmap(null);
				});
		}
		
		public void ReloadFeedSettings()
		{
			// With no feed loaded, the header is left as it is.
			if (_ViewModel.Feed == null)
				return;
			LoadFeedPicture();
			_FeedTitleView.Text = _ViewModel.Feed.Name;
		}
		
		/// <summary>
		/// Position 0 is the feed header and does nothing, and position 1 opens add members. Any
		/// other position maps to Items[position - 2]; for example, position 4 gives Items[2]. Only
		/// members flagged IsAppropriateForContactList open a profile.
		/// </summary>
		void OnMemberListItemClick(object sender, AdapterView.ItemClickEventArgs e) {
			
			// Headers at 0 and 1, so adjust position
			if (e.Position == 0)
				return;
			
			if (e.Position == 1) {
				// Add members
				AddMembers ();
			} else {
				var item = _ViewModel.FeedMembers.Items[e.Position - _MembersHeaderCount];
				if (item.IsAppropriateForContactList) {
					MemberSelected(item.MemberId);
				}
			}
		}
		
		void MemberSelected(long memberId)
		{
			// The identity is read under the storage lock. An owned identity opens the user's own
			// profile; any other opens the contact profile with the member id and a flag marking
			// that it came from a feed.
			var member = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(memberId));
			if (member.Owned)
			{
				var intent = new Intent(Activity, typeof(PersonalProfileActivity));
				StartActivity(intent);
			}
			else
			{
				var intent = new Intent(Activity, typeof(UserProfileActivity));
				intent.PutExtra("Contact.Id", memberId);
				intent.PutExtra("From.Feed", true);
				StartActivity(intent);
			}
			
			// Disable default Android feedback
			Activity.OverridePendingTransition(Resource.Animation.OmhSlideInRight, Resource.Animation.OmhSlideOutLeft);
		}
		
		void StartFeedSettingsAlbum(object sender, EventArgs e)
		{
			// When AlertForNoAccess returns true, the action stops here; the same check guards the
			// other feed-changing actions.
			if (_ViewModel.AlertForNoAccess(this))
				return;
			var intent = new Intent(Activity, typeof(FeedSettingsAlbumActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", _ViewModel.Feed.Id);
			StartActivity(intent);
		}
		
		void StartFeedSettingsChatSetting(object sender, EventArgs e)
		{
			if (_ViewModel.AlertForNoAccess(this))
				return;
			var intent = new Intent(Activity, typeof(FeedSettingsChatSettingActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", _ViewModel.Feed.Id);
			// Started for a result, so OnActivityResult can leave the chat when the setting screen
			// returns Ok.
			StartActivityForResult(intent, RequestChatSetting);
		}
		
		void AddMembers()
		{
			if (_ViewModel.AlertForNoAccess (this)) {
				return;
			}
			
			var intent = new Intent ("zaldaria.intent.action.ADD_MEMBERS");
			// The add-members action is limited to this app's package and carries the feed's
			// content URI.
			intent.SetPackage (Activity.PackageName);
			intent.PutExtra ("zaldaria.intent.extra.FEED_URI", OSMContentProvider.UriForFeed (_ViewModel.Feed));
			StartActivity (intent);
		}
		
		void OnMemberListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e) {
			// Long presses on the two header rows give a negative index and are ignored. A long
			// press on a member row asks the view model to remove that member.
			var index = e.Position - _MembersHeaderCount;
			if (index < 0)
				return;
			
			if (_ViewModel.AlertForNoAccess (this))
				return;
			
			var memberId = _ViewModel.FeedMembers.Items[index].MemberId;
			_ViewModel.RemoveMemberFromChat (this, memberId);
		}
		
		public void PromptFeedName(object sender, EventArgs e)
		{
			if(_IsOfficialNearbyFeed && !_HasPermissionOfficialNearby)
				return;
			
			_ViewModel.PromptFeedName(this);
		}
		
		public void SetFeedPicture(object sender, EventArgs e)
		{
			if(_IsOfficialNearbyFeed && !_HasPermissionOfficialNearby)
				return;
			
			if(_ViewModel.AlertForNoAccess(this))
				return;

			// RequestSetFeedPicture sends the picked image back to OnActivityResult.
			PhotoSelectionUtil.GetPicture(this, RequestSetFeedPicture, false, _ViewModel.SetFeedPictureString, true);
		}
	}

	class FeedMembersItemAdapter : ViewModelListAdapter<FeedMemberItem>
	{
		/// <summary>
		/// Held in each row's Tag. It keeps the member id and avatar hash the row last showed, plus
		/// the source that cancels its avatar load. It derives from the Java Object type so it can
		/// be stored as a view tag.
		/// </summary>
		class ViewHolder : Object
		{
			public long Id;
			public ImageView Icon;
			public TextView MemberName;
			public TextView MemberPrinciple;
			public CancellationTokenSource CancellationTokenSource;
			public byte[] MemberHash;
			
			protected override void Dispose(bool disposing)
			{
				// Drops the view references on disposal; the views themselves are registered with
				// the tracker separately.
				Icon = null;
				MemberName = null;
				MemberPrinciple = null;
				base.Dispose(disposing);
			}
			
			public void RegisterDispose(OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose(Icon);
				tracker.RegisterDispose(MemberName);
				tracker.RegisterDispose(MemberPrinciple);
			}
		}
		
		OmletBitmapTracker _Tracker;
		Color _MemberNameColor;
		Color _MemberPrincipleColor;
		Color _SelfMemberNameColor;
		Color _SelfMemberPrincipleColor;

		public FeedMembersItemAdapter (ViewModelList<FeedMemberItem> items, OmletBitmapTracker tracker) : base(items)
		{
			_Tracker = tracker;
			_MemberNameColor = Color.White;
			// Other members get white names and light grey principals; rows matched as self below
			// get two shades of blue.
			_MemberPrincipleColor = new Color(191, 191, 191);
			_SelfMemberNameColor = new Color(46, 172, 212);
			_SelfMemberPrincipleColor = new Color(40, 152, 178);
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView;
			ViewHolder holder;
			var item = Items[position];

			var loadBitmapFromHash = false;

			if (view == null)
			{
				// A new row gets a fresh holder and cancellation source, and the row, its child
				// views and the holder are all registered with the tracker.
				view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.feed_settings_member_info, null);
				holder = new ViewHolder();
				holder.Icon = view.FindViewById<ImageView>(Resource.Id.feed_settings_member_display_picture);
				holder.MemberName = view.FindViewById<TextView>(Resource.Id.feed_settings_member_name);
				holder.MemberPrinciple = view.FindViewById<TextView>(Resource.Id.feed_settings_member_principal);
				holder.CancellationTokenSource = new CancellationTokenSource();
				view.Tag = holder;
				_Tracker.RegisterDispose(view);
				holder.RegisterDispose(_Tracker);
				_Tracker.RegisterDispose(holder);
			}
			else
			{
				holder = (ViewHolder)view.Tag;
				// A recycled row keeps its avatar only if it already shows this member with the
				// same hash and its load was not cancelled.
				if (holder.Id == item.MemberId && 
				    CommonUtils.ByteArraysEqual(holder.MemberHash, item.MemberHash) &&
				    !holder.CancellationTokenSource.IsCancellationRequested)
				{
					loadBitmapFromHash = true;
				}
				else
				{
					// Otherwise, the pending load for the row's previous member is cancelled and a
					// new source is made for this one.
					holder.CancellationTokenSource.Cancel();
					holder.CancellationTokenSource = new CancellationTokenSource();
				}
			}
			holder.Id = item.MemberId;
			holder.MemberName.Text = item.MemberName;
			holder.MemberPrinciple.Text = item.MemberPrincipal;

			// Rows whose MemberOwned is the string "none" get the blue self colours; all others
			// get white and grey.
			if (item.MemberOwned == "none") {
				holder.MemberName.SetTextColor (_SelfMemberNameColor);
				holder.MemberPrinciple.SetTextColor (_SelfMemberPrincipleColor);
			} else {
				holder.MemberName.SetTextColor (_MemberNameColor);
				holder.MemberPrinciple.SetTextColor (_MemberPrincipleColor);
			}
			
			if (!loadBitmapFromHash)
			{
				LoadMemberThumbnail(view, item, holder);
			}
			return view;
		}
				
		void LoadMemberThumbnail(View view, FeedMemberItem member, ViewHolder holder)
		{			
			// Captures the id just written to the holder. The row's current tag is compared with
			// it here and in the callback, and a mismatch means the row now shows another member,
			// so the bitmap is refused.
			var tag = holder.Id;
			if (tag != ((ViewHolder)view.Tag).Id)
				return;

			// A layout width of zero or a negative constant such as MatchParent or WrapContent
			// falls back to 60 dip.
			var iconWidth = holder.Icon.LayoutParameters.Width;
			if (iconWidth <= 0)
				iconWidth = PlatformUtils.ConvertDipToPix(60);
			_Tracker.GetProfileBitmapFromHash(member.MemberHash, iconWidth, BlobFilter.Circle, holder.CancellationTokenSource.Token,
				(b, initial) =>
				{
					if (tag != ((ViewHolder)view.Tag).Id)
						return false;
					
					holder.Icon.SetImageBitmap(b);
					// The hash is recorded only after a bitmap is applied, so a later GetView for
					// this member compares against the avatar actually shown.
					holder.MemberHash = member.MemberHash;
					return true;
				}, 
				() =>
				{
					// The release callback clears both the image and the recorded hash, so the row
					// no longer claims to show that avatar.
					holder.Icon.SetImageBitmap(null);
					holder.MemberHash = null;
				}, false);
		}
	}
}
