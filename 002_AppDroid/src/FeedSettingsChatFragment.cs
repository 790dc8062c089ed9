/*
 * Builds a chat settings screen for one feed as a vertical list of inflated rows, and routes each
 * row's click to a view model. The view model is created in OnCreate from the feed id in the
 * fragment arguments, and OnCreateView then reads its localized strings. OnResume sets each switch
 * from view model state and subscribes to feed changes, and OnPause unsubscribes. The view model
 * receives this fragment as a share context and reports back through methods such as
 * ShareNearbySuccess, ShareNearbyFailure, LeaveChatRoom and CopyTextToClipboard. The broadcast
 * switch decides whether the PIN and duration rows are shown, and CheckPinCodeView keeps the PIN
 * code rows in step with the PIN switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;

using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Core;
using Long = System.Int64;
using String = System.String;
using Uri = System.Uri;
using View = Android.Views.View;

namespace App.Droid
{
	/// <summary>
	/// Every view model action receives `this`, so the view model can call back into the interface
	/// methods further down, such as LaunchSharingScreen and SharePhotosToCloud.
	/// </summary>
	public class FeedSettingsChatFragment : ViewModelFragment, IFeedSettingsShareContext, Core.Html.IContextProvider
	{
		/// <summary>
		/// Created in OnCreate before any view exists; every click handler and lifecycle method
		/// below depends on it.
		/// </summary>
		private FeedSettingsChatViewModel _ViewModel;
		private Long _FeedId;

		private ViewGroup _Notifications;
		private CompoundButton _NotificationsSwitch;
		private ViewGroup _Favorites;
		private CompoundButton _FavoritesSwitch;
		private ViewGroup _ShareThisChat;
		private ViewGroup _ShareAlbum;
		private ViewGroup _NewChatWithMembers;
		private ViewGroup _Broadcast;
		private CompoundButton _BroadcastSwitch;
		private ViewGroup _Pin;
		private CompoundButton _PinSwitch;
		private ViewGroup _PinCode;
		private TextView _PinCodeText;
		private ViewGroup _PinFooter;
		private ViewGroup _Duration;
		private TextView _DurationTimeLeft;
		private ViewGroup _DurationFooter;
		private ViewGroup _LeaveThisChatRoom;

		/// <summary>
		/// Passed to StartActivityForResult in NewChatWithMembers and matched in OnActivityResult.
		/// Any other request code is handed to the base class.
		/// </summary>
		private const int RequestCreateChat = 2;
		/// <summary>
		/// Both flags are recomputed on every OnStart and only decide whether the broadcast
		/// controls are enabled.
		/// </summary>
		private bool _IsOfficialNearbyFeed;
		private bool _HasPermissionOfficialNearby;

		public FeedSettingsChatFragment() : base() {}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Bundle.GetLong returns 0 when the key is missing, so a fragment started without
			// FEED_ID builds its view model for feed 0.
			_FeedId = Arguments.GetLong(Intents.Extra.FEED_ID);
			_ViewModel = new FeedSettingsChatViewModel(_FeedId, this);
			RegisterViewModel(_ViewModel);
			Activity.Title = _ViewModel.LocalizedChatSettings;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Rows are added to settings_items in the order they are created, so the order of
			// blocks below is the order on screen.
			View view = inflater.Inflate(Resource.Layout.feed_settings_chat_fragment, null);
			LinearLayout settings_items = view.FindViewById<LinearLayout>(Resource.Id.settings_items);			
			/*** Notifications ***/
			_Notifications = CreateSettingsItemView(inflater, Resource.Drawable.ic_notification, _ViewModel.LocalizedNotifications, true);
			_NotificationsSwitch = _Notifications.FindViewById<CompoundButton>(Resource.Id.switch_button);
			_NotificationsSwitch.Click += Notifications;
			settings_items.AddView(_Notifications);

			/*** Favorites ***/
			_Favorites = CreateSettingsItemView(inflater, Resource.Drawable.ic_favorite, _ViewModel.LocalizedFavorites, true);
			_FavoritesSwitch = _Favorites.FindViewById<CompoundButton>(Resource.Id.switch_button);
			_FavoritesSwitch.Click += Favorites;
			settings_items.AddView(_Favorites);

			/*** Share This Chat ***/
			_ShareThisChat = CreateSettingsItemView(inflater, Resource.Drawable.ic_share, _ViewModel.LocalizedShareThisChat);
			_ShareThisChat.Click += ShareThisChat;
			settings_items.AddView(_ShareThisChat);

			/*** Share Album ***/
			_ShareAlbum = CreateSettingsItemView(inflater, Resource.Drawable.ic_albums, _ViewModel.LocalizedShareAlbum);
			_ShareAlbum.Click += ShareAlbum;
			settings_items.AddView(_ShareAlbum);

			/************************/
			/*** New Chat Members ***/
			/************************/
			_NewChatWithMembers = CreateSettingsItemView(inflater, Resource.Drawable.ic_chat, _ViewModel.LocalizedNewChatWithMembers);
			_NewChatWithMembers.Click += NewChatWithMembers;
			settings_items.AddView(_NewChatWithMembers);

			// A header with an empty title acts as a spacer that separates the broadcast group
			// from the rows above.
			var broadcast_header = CreateSettingsHeaderView(inflater, String.Empty);
			settings_items.AddView(broadcast_header);

			/*** Nearby Broadcast ***/
			_Broadcast =  CreateSettingsItemView(inflater, Resource.Drawable.ic_radar, _ViewModel.LocalizedBroadcast, true);
			_BroadcastSwitch = _Broadcast.FindViewById<CompoundButton>(Resource.Id.switch_button);
			_BroadcastSwitch.Click += Broadcast;
			settings_items.AddView(_Broadcast);

			/*** PIN ***/
			_Pin = CreateSettingsItemView(inflater, Resource.Drawable.ic_nearby_pin, _ViewModel.LocalizedPIN, true);
			_PinSwitch = _Pin.FindViewById<CompoundButton>(Resource.Id.switch_button);
			_PinSwitch.Click += Pin;
			settings_items.AddView(_Pin);
			// Starts hidden. OnResume, ShareNearbySuccess and the Broadcast handler show or hide
			// it depending on broadcast state.
			_Pin.Visibility = ViewStates.Gone;

			// A header row reused to show the PIN digits in its section_item text. Its divider is
			// set to Invisible rather than Gone, so the divider still takes up space.
			_PinCode =  CreateSettingsHeaderView(inflater, String.Empty);
			_PinCodeText = _PinCode.FindViewById<TextView>(Resource.Id.section_item);
			settings_items.AddView(_PinCode);
			_PinCode.Visibility = ViewStates.Gone;

			View dividerLine = _PinCode.FindViewById<View>(Resource.Id.divider_view);
			dividerLine.Visibility = ViewStates.Invisible;
		
			_PinFooter = CreateSettingsHeaderView(inflater, _ViewModel.LocalizedCorrectFourPINJoinBroadcast);
			settings_items.AddView(_PinFooter);
			_PinFooter.Visibility = ViewStates.Gone;

			/*** Duration ***/
			_Duration = CreateSettingsItemView(inflater, Resource.Drawable.ic_timer, _ViewModel.LocalizedDuration, false, true);
			_Duration.Click += Duration;
			_DurationTimeLeft = _Duration.FindViewById<TextView>(Resource.Id.time_left);
			settings_items.AddView(_Duration);
			_Duration.Visibility = ViewStates.Gone;

			_DurationFooter = CreateSettingsHeaderView(inflater, _ViewModel.LocalizedContinuanceBroadcastInTime);
			settings_items.AddView(_DurationFooter);
			_DurationFooter.Visibility = ViewStates.Gone;

			var leave_header = CreateSettingsHeaderView(inflater, String.Empty);
			settings_items.AddView(leave_header);

			/*** Leave This Chat Room ***/
			_LeaveThisChatRoom = CreateSettingsItemView(inflater, Resource.Drawable.ic_close, _ViewModel.LocalizedLeaveThisChatRoom);
			_LeaveThisChatRoom.Click+= LeaveThisChatRoom;
			settings_items.AddView(_LeaveThisChatRoom);

			// On this platform the row is hidden, but its click handler stays attached.
			if (PlatformUtils.IsChina) {
				_ShareAlbum.Visibility = ViewStates.Gone;
			}

			return view;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			// Removes each handler attached in OnCreateView, one for one. Adding a row handler
			// there needs a matching removal here.
			_NotificationsSwitch.Click -= Notifications;
			_FavoritesSwitch.Click -= Favorites;
			_ShareThisChat.Click -= ShareThisChat;
			_ShareAlbum.Click -= ShareAlbum;
			_NewChatWithMembers.Click -= NewChatWithMembers;
			_BroadcastSwitch.Click -= Broadcast;
			_PinSwitch.Click -= Pin;
			_Duration.Click -= Duration;
			_LeaveThisChatRoom.Click -= LeaveThisChatRoom;
		}

		public override void OnStart()
		{
			base.OnStart();
			// For an official nearby feed without permission, the broadcast and PIN switches and
			// the whole duration row are disabled. In every other case all three are enabled
			// again.
			_IsOfficialNearbyFeed = ActionUtility.IsOfficialNearbyFeed(_ViewModel.Feed.Identifier);
			_HasPermissionOfficialNearby = ActionUtility.HasPermissionOfficialNearby();

			if (_IsOfficialNearbyFeed && !_HasPermissionOfficialNearby) {
				_BroadcastSwitch.Enabled = false;
				_PinSwitch.Enabled = false;
				_Duration.Enabled = false;
			}
			else {
				_BroadcastSwitch.Enabled = true;
				_PinSwitch.Enabled = true;
				_Duration.Enabled = true;
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			// Subscribed here and removed in OnPause, so OnFeedChanged only runs while the
			// fragment is resumed.
			_ViewModel.FeedChanged += OnFeedChanged;

			// The switch shows the inverse of the muted flag: a muted feed shows notifications as
			// off.
			_NotificationsSwitch.Checked = !_ViewModel.IsMuted;
			_FavoritesSwitch.Checked = _ViewModel.IsFavorite;

			// Any status other than CLOSE counts as broadcasting. PUBLIC turns the PIN switch off
			// and PRIVATE turns it on. Any other non-CLOSE status leaves the PIN switch as it was.
			_BroadcastSwitch.Checked = _ViewModel.FeedCurrentStatus == FeedSettingsChatViewModel.FeedStatus.CLOSE ? false : true;
			if (_BroadcastSwitch.Checked) {
				_Pin.Visibility = ViewStates.Visible;
				if (_ViewModel.FeedCurrentStatus == FeedSettingsChatViewModel.FeedStatus.PUBLIC) {
					_PinSwitch.Checked = false;
				}
				else if (_ViewModel.FeedCurrentStatus == FeedSettingsChatViewModel.FeedStatus.PRIVATE) {
					_PinSwitch.Checked = true;
					var s = _ViewModel.FeedPin;
					// Only a PIN of exactly four characters is shown, spaced out: "1234" becomes
					// "1 2 3 4". A null PIN or one of another length leaves the previous text in
					// place.
					if (s != null && s.Length == 4) {
						var chars = s.ToCharArray();
						_PinCodeText.Text = chars[0] + " " + chars[1] + " " + chars[2] + " " + chars[3];
					}
				}
				CheckPinCodeView();
				_DurationTimeLeft.Text = _ViewModel.LocalizedTimeLeft(_ViewModel.Expiration);
				_Duration.Visibility = ViewStates.Visible;
				_DurationFooter.Visibility = ViewStates.Visible;
			}
			else {
				_PinSwitch.Checked = false;
				_Pin.Visibility = ViewStates.Gone;
				_Duration.Visibility = ViewStates.Gone;
				_DurationFooter.Visibility = ViewStates.Gone;
				CheckPinCodeView();
			}
		}

		public override void OnPause()
		{
			base.OnPause();
			_ViewModel.FeedChanged -= OnFeedChanged;
		}

		private ViewGroup CreateSettingsHeaderView(LayoutInflater inflater, String title)
		{
			ViewGroup settingHeader = (ViewGroup)inflater.Inflate(Resource.Layout.feed_settings_chat_header, null);
			TextView settingHeaderTextView = settingHeader.FindViewById<TextView>(Resource.Id.section_header);
			settingHeaderTextView.Text = title;
			return settingHeader;
		}

		/// <summary>
		/// The switch is shown only when switchbutton is true. Otherwise it is made invisible and
		/// its width is set to 0, so it stays in the layout but takes no width. The time text and
		/// arrow are shown only when indicator is true, and otherwise become Gone.
		/// </summary>
		private ViewGroup CreateSettingsItemView(LayoutInflater inflater, int image, String title, bool switchbutton = false, bool indicator =false)
		{
			ViewGroup settingsItem = (ViewGroup)inflater.Inflate(Resource.Layout.feed_settings_chat_item, null);
			TextView settingsItemText = settingsItem.FindViewById<TextView>(Resource.Id.section_header);
			ImageView settingsItemImage = settingsItem.FindViewById<ImageView>(Resource.Id.section_icon);
			CompoundButton settingsItemSwitchButton = settingsItem.FindViewById<CompoundButton>(Resource.Id.switch_button);
			TextView settingsItemIndicator = settingsItem.FindViewById<TextView>(Resource.Id.time_left);
			ImageView settingsItemIndicatorArrow = settingsItem.FindViewById<ImageView>(Resource.Id.arrow);

			settingsItemText.Text = title;
			settingsItemImage.SetImageResource(image);

			// Right padding of 30 pixels is applied whether or not the switch is shown.
			settingsItemSwitchButton.SetPadding(0,0,30,0);
			if (switchbutton) {
				settingsItemSwitchButton.Visibility = ViewStates.Visible;
			}
			else {
				settingsItemSwitchButton.Visibility = ViewStates.Invisible;
				settingsItemSwitchButton.LayoutParameters.Width = 0;
			}

			if (indicator) {
				settingsItemIndicator.Visibility = ViewStates.Visible;
				settingsItemIndicatorArrow.Visibility = ViewStates.Visible;
			}
			else {
				settingsItemIndicator.Visibility = ViewStates.Gone;
				settingsItemIndicatorArrow.Visibility = ViewStates.Gone;
			}

			return settingsItem;
		}

		public void Notifications(object sender, System.EventArgs e)
		{
			_ViewModel.ToggleFeedMuted(this);
		}

		public void Favorites(object sender, System.EventArgs e)
		{
			_ViewModel.ToggleFavorite(this);
		}

		public void ShareThisChat(object sender, System.EventArgs e)
		{
			_ViewModel.ShareOptions(this);
		}

		public void ShareAlbum(object sender, System.EventArgs e)
		{
			_ViewModel.ShareAlbum(this);
		}

		public void NewChatWithMembers(object sender, System.EventArgs e)
		{
			// The intent is limited to this app's package and prefilled with the current member
			// ids. The created chat comes back through OnActivityResult under RequestCreateChat.
			var intent = new Intent(Intents.Action.ADD_MEMBERS);
			intent.SetPackage(Activity.PackageName);
			long[] memberIds = _ViewModel.GetMemberIds().ToArray();
			intent.PutExtra(Intents.Extra.DEFAULT_IDENTITIES, memberIds);
			intent.PutExtra(Intents.Extra.PROMPT_REUSE_EXISTING, false);
			StartActivityForResult(intent, RequestCreateChat);
		}

		public void Broadcast(object sender, System.EventArgs e)
		{
			// A click has already flipped the switch. Without an Omlet id the flip is undone and
			// the id activity opens, so broadcast state is left unchanged.
			if (false == AppSupport.Shared.HasOmletId) {
				_BroadcastSwitch.Checked = !_BroadcastSwitch.Checked;	
				var intent = new Intent(Activity, typeof(GroupHotspotsOmletIdActivity));
				Activity.StartActivity(intent);
				return;
			}

			// When access is denied or location is off, the flip made by the click is undone so
			// the switch keeps its old state.
			if (!PromptNearby(sender, e)) {
				_BroadcastSwitch.Checked = !_BroadcastSwitch.Checked;
				return;
			}

			// The switch already holds the new state. Turning on starts a broadcast with the PIN
			// flag true and the fixed duration value 14400. Turning off cancels the hotspot and
			// hides the PIN and duration rows, and CheckPinCodeView then hides the PIN code rows
			// because the PIN switch is now off.
			if (_BroadcastSwitch.Checked) {
				_ViewModel.StartBroadcast(this, true, 14400);
			}
			else {
				_ViewModel.CancelHotspotAsync(this);
				_PinSwitch.Checked =  false;
				_Pin.Visibility = ViewStates.Gone;
				_Duration.Visibility = ViewStates.Gone;
				_DurationFooter.Visibility = ViewStates.Gone;
				CheckPinCodeView();
			}
		}

		/// <summary>
		/// Unlike Broadcast, a failed nearby check does not block this handler.
		/// </summary>
		public void Pin(object sender, System.EventArgs e)
		{			
			if (false == AppSupport.Shared.HasOmletId) {	
				_PinSwitch.Checked = !_PinSwitch.Checked;
				var intent = new Intent(Activity, typeof(GroupHotspotsOmletIdActivity));
				Activity.StartActivity(intent);
				return;
			}

			// Both branches restart the broadcast with the time left until the current expiration.
			// Only the PIN flag differs, so toggling the PIN keeps the remaining duration.
			if (_PinSwitch.Checked) {
				_ViewModel.StartBroadcast( this, true, _ViewModel.TimeLeft(_ViewModel.Expiration));
			}
			else {
				_ViewModel.StartBroadcast(this, false, _ViewModel.TimeLeft(_ViewModel.Expiration));
			}
		}

		/// <summary>
		/// There is no switch to revert here. Without an Omlet id, the id activity simply opens.
		/// </summary>
		public void Duration(object sender, System.EventArgs e)
		{
			if (false == AppSupport.Shared.HasOmletId) {
				var intent = new Intent(Activity, typeof(GroupHotspotsOmletIdActivity));
				Activity.StartActivity(intent);
				return;
			}

			View durationTimePickerView = Activity.LayoutInflater.Inflate(Resource.Layout.feed_settings_chat_duration_time_picker, null);
			Spinner spinner = durationTimePickerView.FindViewById<Spinner>(Resource.Id.spinner);
			var dataAdapter = new ArrayAdapter<string>(Activity, Resource.Layout.spinner_white_text, new List<string>(_ViewModel.DurationMap.Keys));
			spinner.Adapter = dataAdapter;
			// Preselects the second entry, so DurationMap needs at least two keys or SetSelection
			// has no valid target.
			spinner.SetSelection(1);

			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
			builder.SetTitle(_ViewModel.LocalizedSetDurationTime);
			builder.SetView(durationTimePickerView);

			builder.SetPositiveButton(_ViewModel.LocalizedSet, delegate (object o, DialogClickEventArgs args) {
				// The chosen label is mapped back to its duration value, and the broadcast
				// restarts with the current PIN switch state. The dialog has no negative button,
				// so it is dismissed without a change by backing out.
				var duration = _ViewModel.DurationMap[spinner.SelectedItem.ToString()];
				_ViewModel.StartBroadcast(this, _PinSwitch.Checked, duration);
				((Dialog) o).Dismiss();
			});

			builder.Create().Show();
		}

		public void LeaveThisChatRoom(object sender, System.EventArgs e)
		{
			_ViewModel.PromptFeedLeave(this);
		}

		/// <summary>
		/// The PIN code header, its text and the PIN footer all follow the PIN switch. Call this
		/// after any change to that switch.
		/// </summary>
		private void CheckPinCodeView()
		{
			if (_PinSwitch.Checked) {
				_PinCode.Visibility = ViewStates.Visible;
				_PinCodeText.Visibility = ViewStates.Visible;
				_PinFooter.Visibility = ViewStates.Visible;
			}
			else {
				_PinCode.Visibility = ViewStates.Gone;
				_PinCodeText.Visibility = ViewStates.Gone;
				_PinFooter.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Returns true only when the view model raises no access alert and location is available.
		/// When location is off, it returns false at once without waiting for the dialog. Opening
		/// location settings happens later, only if the dialog task completes uncanceled with a
		/// true result.
		/// </summary>
		public bool PromptNearby(object sender, System.EventArgs e) {
			if (_ViewModel.AlertForNoAccess(this))
				return false;

			// The host activity must implement IContextProvider, or this cast throws
			// InvalidCastException.
			if (!PlatformUtils.LocationAvailable((Core.Html.IContextProvider)Activity)) {
				ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(
					this,
					_ViewModel.LocalizedLocationDisabledTitle,
					_ViewModel.LocalizedLocationDisabledMessage,
					_ViewModel.LocalizedCancel,
					_ViewModel.LocalizedEnable
				).ContinueWith(
					t => {
						if (!t.IsCanceled && t.Result) {
							var intent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
							StartActivity(intent);
						}
					}
				));
				return false;
			}
			return true;
		}

		public void LaunchSharingScreen(long feedId)
		{
			ShareChat.Launch(Activity, feedId);
		}

		public void LeaveChatRoom()
		{
			// Ends the host activity with an Ok result after the view model confirms leaving.
			Activity.SetResult(Result.Ok);
			Activity.Finish();
		}

		/// <summary>
		/// The PIN switch ends up on only when the pincode has exactly four characters. Otherwise
		/// it is switched back off, and CheckPinCodeView hides the PIN code rows while the duration
		/// rows stay visible.
		/// </summary>
		public void ShareNearbySuccess(string pincode)
		{
			new DispatchAdapter().Invoke(() => {
				// Writes the view model's stored PIN to the console, not the pincode argument.
				System.Console.WriteLine(_ViewModel.FeedPin);
				_PinSwitch.Checked = true;
				_Pin.Visibility = ViewStates.Visible;
				_Duration.Visibility = ViewStates.Visible;
				_DurationFooter.Visibility = ViewStates.Visible;

				if(pincode != null && pincode.Length == 4){
					var chars = pincode.ToCharArray();
					_PinCodeText.Text = chars[0] + " " + chars[1] + " " + chars[2] + " " + chars[3];
				}
				else {
					_PinSwitch.Checked = false;
				}

				_DurationTimeLeft.Text = _ViewModel.LocalizedTimeLeft(_ViewModel.Expiration);
				CheckPinCodeView();
			});
		}

		/// <summary>
		/// The hotspot cancel is requested first. The view updates then return every broadcast
		/// control to the off state, the same state that switching broadcast off produces.
		/// </summary>
		public void ShareNearbyFailure()
		{
			_ViewModel.CancelHotspotAsync(this);
			new DispatchAdapter().Invoke(() => {
				_BroadcastSwitch.Checked = false;
				_PinSwitch.Checked =  false;
				_Pin.Visibility = ViewStates.Gone;
				_Duration.Visibility = ViewStates.Gone;
				_DurationFooter.Visibility = ViewStates.Gone;
				CheckPinCodeView();
			});
		}

		public void CopyTextToClipboard(System.String copyText)
		{
			// Below Honeycomb the older text-only clipboard is used. Newer versions set a
			// plain-text ClipData with an empty label. In both branches the copy is skipped if the
			// fragment is destroyed by the time the dispatched action runs.
			if(Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Honeycomb) {
				new DispatchAdapter().Invoke(() => {
					if(IsDestroyed)
						return;

					var clipboard = (Android.Text.ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
					clipboard.Text = copyText;
				});
			}
			else {
				new DispatchAdapter().Invoke(() => {
					if(IsDestroyed)
						return;

					var clipboard = (Android.Content.ClipboardManager) Activity.GetSystemService(Context.ClipboardService);
				    var clip = ClipData.NewPlainText(string.Empty, copyText);
					clipboard.PrimaryClip = clip;
				});
			}
		}

		/// <summary>
		/// When cloud is true, the URL is copied through the view model and a text share chooser
		/// opens with the album name and URL formatted in, so shareuri must not be null there.
		/// Otherwise the cloud storage screen opens.
		/// </summary>
		public void SharePhotosToCloud(bool cloud, String name, Uri shareuri) {
			if (cloud)
			{
				_ViewModel.CopyUrl(this, shareuri.ToString());
					var sendIntent = new Intent(Intent.ActionSend);
					sendIntent.SetType("text/plain");
					sendIntent.PutExtra(Intent.ExtraText, Vernacular.Catalog.Format(_ViewModel.LocalizedViewMyPhotoAlbumUrl, name, shareuri));
					sendIntent.PutExtra(Intent.ExtraSubject, _ViewModel.LocalizedViewMyPhotoAlbum);
					StartActivity(Intent.CreateChooser(sendIntent, _ViewModel.LocalizedShare));
				}
			else {
				Activity.StartActivity(typeof(CloudStorageActivity));
			}
		}

		/// <summary>
		/// Only the time-left text is refreshed. The switch states are set again in the next
		/// OnResume.
		/// </summary>
		private void OnFeedChanged(object sender, System.EventArgs e)
		{
			_DurationTimeLeft.Text = _ViewModel.LocalizedTimeLeft(_ViewModel.Expiration);
		}

		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// A successful create-chat result opens the new chat from the returned data URI and
			// then finishes this activity. A non-Ok result is ignored, and data must be non-null
			// when the result is Ok.
			if (requestCode == RequestCreateChat) {
				if (resultCode == Result.Ok) {
					var intent = new Intent(Intent.ActionView);
					intent.SetDataAndType(data.Data, Intents.Type.CHAT);
					StartActivity(intent);
					Activity.Finish();
				}
			}
			else {
				base.OnActivityResult(requestCode, resultCode, data);
			}
		}

	}
}
