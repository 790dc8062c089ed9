/*
 * A view model for one chat's settings screen. It loads a Feed from shared storage by id, reloads
 * it whenever the app's event coordinator reports a change to that feed, and then raises its own
 * FeedChanged through the Dispatcher. User actions (favorite, mute, leave, nearby broadcast, album
 * sharing) call action utilities and report back through PlatformTasks toasts and dialogs;
 * favorite and mute first check write access. Nearby-broadcast state comes from the newest
 * "!broadcastsettings" object in the feed and counts only while it is unexpired. The constructor
 * subscribes to the coordinator and OnDestroy unsubscribes, so OnDestroy must run for the handler
 * to be released.
 */
using System;
using System.Collections.Generic;
using C5;
using Core.Model;
using Core.Nearby;
using Xamarin;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Core.App;
using Core.Html;
using Gartevia;
using Core.Messaging;
using Vernacular;


namespace Core
{
	public class FeedSettingsChatViewModel : ViewModel
	{
		/// <summary>
		/// FeedCurrentStatus picks a value. CLOSE means there is no unexpired broadcast-settings
		/// object, PRIVATE means that object has a non-empty Pin, and PUBLIC covers everything
		/// else. The values start at 1, so default(FeedStatus) is not a named member.
		/// </summary>
		public enum FeedStatus
		{
			CLOSE = 1,
			PRIVATE = 2,
			PUBLIC = 3
		}

		/// <summary>
		/// Set once in the constructor. It is used to reload _Feed and to pick this chat's events
		/// out of every coordinator notification.
		/// </summary>
		private readonly long _FeedId;

		/// <summary>
		/// Replaced as a whole by reloads in ToggleFeedMuted and FeedChangedInternal. Only
		/// ToggleFavorite changes a field on it in place.
		/// </summary>
		private Feed _Feed;

		private GpsBroadcaster _Broadcaster;
		/// <summary>
		/// Maps localized labels to seconds, e.g. "4 hours" gives 4 × 3600 = 14400, the same as
		/// StartBroadcast's default duration. The keys are translated once, when the object is
		/// built, so lookups must use the same localized text.
		/// </summary>
		public Dictionary<string, int> DurationMap = new Dictionary<string, int> { { Catalog.GetString("1 hour"), 3600 }, 
							{ Catalog.GetString("4 hours"), 14400 }, 
							{ Catalog.GetString("12 hours"), 43200 },
							{ Catalog.GetString("1 day"), 86400},
							{ Catalog.GetString("1 week"), 604800} 
						};

		public FeedSettingsChatViewModel (long feedId, IContextProvider context)
		{
			// Paired with the removal in OnDestroy. Until then the coordinator holds a reference
			// to this view model.
			AppPipelineProvider.Instance.EventCoordinator.FeedChanged += FeedChangedInternal;
			_FeedId = feedId;
			_Feed = Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (_FeedId));
			// Whether shared feeds may be broadcast is checked once here and fixed for this
			// broadcaster's lifetime.
			bool canBroadcastSharedFeed = ActionUtility.HasPermissionOfficialNearby ();
			_Broadcaster = new GpsBroadcaster (context, canBroadcastSharedFeed); 
		}


		public Feed Feed {
			get
			{
				return _Feed;
			}

		}

		public delegate void FeedChangedHandler (object sender, EventArgs e);

		public event FeedChangedHandler FeedChanged; 

		protected override void OnDestroy ()
		{
			AppPipelineProvider.Instance.EventCoordinator.FeedChanged -= FeedChangedInternal;
		}


		public bool IsFavorite
		{
			get { return _Feed.Favorite; }
		}

		/// <summary>
		/// Muted is simply the inverse of push being enabled on the cached feed.
		/// </summary>
		public bool IsMuted { get { return !_Feed.IsPushEnabled; } }

		public void ToggleFavorite(IContextProvider ctx)
		{
			// AlertForNoAccess has already shown its dialog when it returns true, so the toggle
			// just stops.
			if (AlertForNoAccess (ctx)) return;
			GA.TrackEvent (GA.Category.UI, GA.Action.FeedSettingsOptions, "ToggleFeedFavorite");
			// Sends the flipped value first, then flips the local copy to match instead of
			// reloading from storage.
			ActionUtility.SetFavoriteFeed (_Feed.Identifier, !_Feed.Favorite);
			_Feed.Favorite = !_Feed.Favorite;
		}

		public void ToggleFeedMuted(IContextProvider ctx)
		{
			if (AlertForNoAccess (ctx)) return;
			// Captured before the call. If push was enabled, this toggle mutes the chat, which is
			// why that branch shows the disable toast and sets the badge.
			var isPushEnabled = _Feed.IsPushEnabled;
			GA.TrackEvent (GA.Category.UI, GA.Action.FeedSettingsOptions, "MuteFeed");
			ActionUtility.SetFeedMuted (_FeedId, isPushEnabled);
			if (isPushEnabled) {
				PlatformTasks.Toast (ctx, Catalog.GetString ("Disabled notifications for this chat.", "Message displayed briefly on the screen when a user chooses to turn off push notifications for a specific chat room"));
				BadgeManager.Instance.TrySetBadgeAccomplished (BadgeManager.BadgeType.AntiSocial);
			} else {
				PlatformTasks.Toast (ctx, Catalog.GetString ("Enabled notifications for this chat.", "Message displayed briefly on the screen when a user chooses to turn on push notifications for a specific chat room"));
			}
			// Reloads by Id so IsMuted reflects the state stored after SetFeedMuted.
			_Feed = Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (_Feed.Id));
		}

		public FeedStatus FeedCurrentStatus
		{
			get
			{
				// Each read runs FeedSharedObject again, so the status follows expiry without any
				// event.
				var sharedObject = FeedSharedObject (_Feed);
				if (sharedObject == null) {
					return FeedStatus.CLOSE;
				}

				if (sharedObject.Pin != null && sharedObject.Pin.Length > 0) {
					return FeedStatus.PRIVATE;
				} else {
					return FeedStatus.PUBLIC;
				}
			}

		}

		// Pin visible to the user
		public string FeedPin
		{
			get
			{
				// Null when no broadcast is active. For a public broadcast it can be null or
				// empty, which FeedCurrentStatus treats alike.
				var sharedObject = FeedSharedObject (_Feed);
				if (sharedObject == null) {
					return null;
				}
				return sharedObject.Pin;
			}
		}

		public long Expiration {
			get {
				// Milliseconds on the same clock as JavaMilliTime.Now, or 0 when no unexpired
				// broadcast exists.
				return FeedSharedObject (_Feed) != null ? FeedSharedObject (_Feed).Expiration : 0;
			}
		}


		/// <summary>
		/// Holds the storage lock while reading the newest "!broadcastsettings" object. It returns
		/// that object only if the current time is strictly before its Expiration: with Expiration
		/// = Now + 1000 it is returned, and with Expiration == Now it gives null.
		/// </summary>
		public static DbObj FeedSharedObject (Feed feed)
		{
			lock (Shared.Storage) {
				var broadcastsettings = Shared.Storage.App.GetLatestObjInFeed (feed, "!broadcastsettings");
				if (broadcastsettings == null) {
					return null;
				}
				if (JavaMilliTime.Now < broadcastsettings.Expiration) {
					return broadcastsettings;
				}
			}
			return null;
			
		}

		public async void PromptFeedLeave (IFeedSettingsShareContext ctx)
		{
			try {
				var titleFormat = Catalog.GetString ("Leave {0}?", "{0} is the name of a chat.");
				// Reloads the feed fresh by id so the dialog shows the current name.
				Feed feed = Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (_FeedId));
				var title = Catalog.Format (titleFormat, feed.Name);
				var message = Catalog.Format (Catalog.GetString ("Are you sure you want to leave the chat '{0}'?  You will not receive future messages for this chat.", "{0}' is the name of the chat you want to leave.; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_186.jpg"), feed.Name);
				// A true result means the user confirmed leaving.
				if (await PlatformTasks.ConfirmationDialog (ctx, title, message, "Cancel", "OK", false, null)) {
					GA.TrackEvent (GA.Category.UI, GA.Action.FeedListOptionsSelected, "Leave");
					// The progress dialog is completed only after this account's removal from the chat succeeds.
					var completionSource = PlatformTasks.ProgressDialog (ctx, String.Empty, Catalog.GetString ("Just a moment..."), false);

					// Removes the default identity. The progress dialog's completion is set only
					// after this await returns, and the screen is left only after that.
					await FeedUtils.RemoveMemberFromFeed (feed, Shared.Storage.Locked (sc => sc.App.DefaultIdentity).Id);
					completionSource.TrySetResult (true);
					ctx.LeaveChatRoom (); 

				}
			} catch (OperationCanceledException e) {
				Console.WriteLine (e);
			}

		}

		/// <summary>
		/// Returns true after showing the "chat not available" alert. Callers treat true as "stop
		/// here".
		/// </summary>
		public bool AlertForNoAccess (IContextProvider ctx)
		{
			if (!HasOwnedIdentity) {
				PlatformTasks.AlertDialog (ctx, Catalog.GetString ("Chat not available"), 
					Catalog.GetString ("Sorry, you are no longer in this chat and can't send messages. Ask one of the members of the chat room to re-add you"), "Shared/Dialog/chat_not_available.png");
				return true;
			}
			return false;
		}

		public Boolean HasOwnedIdentity
		{
			get
			{
				// Looks the feed up by its Identifier key on every read instead of trusting the
				// cached _Feed, so write access is current. A missing feed counts as no access.
				var actualFeed = Shared.Storage.Locked (sc => sc.GetObjectByKey<Feed> (_Feed.Identifier));
				if (actualFeed == null) {
					return false;
				}
				return actualFeed.HasWriteAccess;
			}
		}

		public async Task CancelHotspotAsync (IContextProvider ctx)
		{
			var message = Catalog.GetString ("Error stopping broadcast of the nearby chat. Please try again.");

			try {
				// Any exception from disabling is logged and shown as an alert. The returned task
				// still completes normally.
				await _Broadcaster.DisableFeedNearbyAsync (_Feed);
			} catch (Exception) {
				Logger.WriteLine ("error delisting hotspot.");
				ExceptionSupport.DieOnException (PlatformTasks.AlertDialog (ctx, LocalizedOops, message));
			}

		}

		private void FeedChangedInternal (object s, EventCoordinator.FeedChangedEventArgs e)
		{
			// Events for other feeds are ignored.
			if (_FeedId == e.Feed.Id) {
				_Feed = Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (_FeedId));

				if (FeedChanged != null && _Feed != null) {
					Dispatcher.Invoke (() => {
						// The handler is read again inside the dispatched action, because
						// subscribers may detach between the outer check and the dispatch.
						var handler = FeedChanged;
						if (handler != null) {
							handler (this, EventArgs.Empty);
						}
					});
				}
			}
		}

		public void ShareNearbySuccess (IContextProvider ctx, LDBroadcastItemResponse details)
		{
			var format = Catalog.GetString ("Your chat is now broadcasting nearby.");
			// With a PIN the toast reads, for example, "Your chat is now broadcasting nearby.
			// (PIN: 1234)".
			if (details.Pin != null && details.Pin.Length > 0) {
				PlatformTasks.Toast (ctx, format + " (" + Catalog.GetString ("PIN") + ": " + details.Pin + ")");
			} else {
				PlatformTasks.Toast (ctx, format);
			}
		}

		public void ShareNearbyFailure (IContextProvider ctx, Exception e)
		{
			PlatformTasks.Toast (ctx, LocalizedUnableStartHotspot, false);
		}


		public async void StartBroadcast (IFeedSettingsShareContext ctx, bool closed, int duration = 14400)
		{
			// The spinner is closed on every path: when naming fails, and by the first
			// continuation below.
			var spinner = PlatformTasks.ProgressDialog (ctx, Catalog.GetString ("Please wait"), Catalog.GetString ("Fetching location..."));
			try {
				// A feed without a user-given name is named before it is broadcast. If naming
				// throws GarteviaException, the broadcast is not attempted at all.
				if (_Feed.SpecifiedName == null) { 
					// A feed with no user-given name is named GpsBroadcaster.DefaultHotspotName
					// before broadcasting. Other exception types thrown here are not caught.
					await ActionUtility.SetFeedNameNoBackgrounding 
                            (_Feed.Id, GpsBroadcaster.DefaultHotspotName);
				}
			} catch (GarteviaException e) {
				spinner.TrySetResult (true);
				ShareNearbyFailure (ctx, e);
				return;
			}
			// A closed broadcast reuses the current FeedPin, or an empty string when none exists.
			// An open broadcast passes null. The duration is in seconds.
			var task = _Broadcaster.BroadcastNearbyFeed (_Feed, closed ? FeedPin ?? String.Empty : null, duration);
			// Three continuations hang on the same task. This one always closes the spinner, the
			// next runs only on success, and the last only on fault or cancellation. They have no
			// set order among themselves.
			ExceptionSupport.DieOnException (task.ContinueWith ((t) => 
						spinner.TrySetResult (true)
						));
			ExceptionSupport.DieOnException (task.ContinueWith ((t) => {
				// A null or empty Pin in the response is recorded as "Public".
				GA.TrackEvent (GA.Category.Sharing, GA.Action.MakeHotspot, String.IsNullOrEmpty (t.Result.Pin) ? "Public" : "Private");
				ShareNearbySuccess (ctx, t.Result);
				ctx.ShareNearbySuccess (t.Result.Pin);
			}, TaskContinuationOptions.OnlyOnRanToCompletion));
			ExceptionSupport.DieOnException (task.ContinueWith ((t) => {
				GA.TrackEvent (GA.Category.Sharing, GA.Action.MakeHotspotFailed, closed ? "Private" : "Public");
				ShareNearbyFailure (ctx, t.Exception);
				ctx.ShareNearbyFailure ();
			}, TaskContinuationOptions.NotOnRanToCompletion));
		}





		public void ShareOptions (IFeedSettingsShareContext ctx)
		{
			ctx.LaunchSharingScreen (_FeedId);
		}


		public void CopyUrl (IFeedSettingsShareContext ctx, string copyUrl)
		{
			ctx.CopyTextToClipboard (copyUrl);
			PlatformTasks.Toast (ctx, Catalog.GetString ("Copy link to clipboard"));
		}



		public void ShareAlbum (IFeedSettingsShareContext ctx)
		{

			// SharePhotosToCloud runs through a new DispatchAdapter, which also sets the
			// synchronization context its success continuation captures.
			new DispatchAdapter ().Invoke (() => SharePhotosToCloud(ctx));
		}

		private void SharePhotosToCloud (IFeedSettingsShareContext ctx)
		{
			
			// Three cases: no cloud account offers to connect one; an account without shareable
			// URLs gets an alert; otherwise the album URL is fetched.
			var cloud = CloudProvider.GetCloudRestore ();
			if (cloud == null) {
				var task = PlatformTasks.ConfirmationDialog (ctx, Catalog.GetString ("Share Album"), 
                                                                     Catalog.GetString ("Please connect a cloud storage account to enable sharing albums.", "https://translations.example/translation/2014_June_V1/FeedActivity_1087_2.jpg"), 
                                                                     Catalog.GetString ("Cancel"), Catalog.GetString ("Connect", "User clicks this to jump to configure a cloud storage account when they try to share an album ; https://translations.example/translation/2014_June_V1/FeedActivity_1087.jpg"));
				task.ContinueWith (t => {
					// True means the user chose "Connect". The context is then asked to share with
					// false and no URL.
					if (t.Result) {
						ctx.SharePhotosToCloud (false, Feed.Name, null);
					}
				}, TaskContinuationOptions.OnlyOnRanToCompletion);
				
			} else if (!cloud.SupportsShareableUrlForPath ()) {
				var message = Catalog.Format (Catalog.GetString ("{0} doesn't support album sharing.", "https://translations.example/translation/2014_June_V1/FeedActivity_1094.jpg"), cloud.Configuration.Provider);
				PlatformTasks.AlertDialog (ctx, Catalog.GetString ("Share Album"), message);
				
			} else {
				
				var spinner = PlatformTasks.ProgressDialog (ctx, String.Empty, Catalog.GetString ("Just a moment..."));
				var task = cloud.GetFeedAlbumUrl (_Feed.Identifier);
				// Runs whatever the outcome. It closes the spinner, and reading t.Exception marks
				// any fault as observed.
				task.ContinueWith (t => {
					var e = t.Exception;
					spinner.TrySetResult (true);
				});
				
				ExceptionSupport.IgnoreExceptions (task.ContinueWith (t => {
					// If the spinner's task was cancelled, the URL is dropped and nothing is
					// shared.
					if (spinner.Task.IsCanceled) {
						return;
					}
					Uri uri = t.Result;
					GA.TrackEvent (GA.Category.Sharing, GA.Action.ShareFeed);
					ctx.SharePhotosToCloud (true, Feed.Name, uri);
				}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext ()), true);
				
				ExceptionSupport.IgnoreExceptions (task.ContinueWith (t => {
					if (spinner.Task.IsCanceled) {
						return;
					}
					// The failure is logged before the retry alert is shown.
					ExceptionSupport.LogAndIgnore (t);
					var message = Catalog.GetString ("There was a problem getting the sharing URL. Please try again.", "https://translations.example/translation/2014_June_V1/FeedActivity_1128.jpg"); 
					PlatformTasks.AlertDialog (ctx, Catalog.GetString ("Error"), message);
				}, TaskContinuationOptions.NotOnRanToCompletion), true);
				
			}	
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", 
			Justification = "The heap has to live, so that we have access to the enumeration")]
        public List<long> GetMemberIds()
        {
            var users = new List<long>();
            // Storage stays locked while the member enumeration runs. Only identities with Owned
            // false are kept, so the list is empty if every member is owned.
            lock (Shared.Storage) {
                var contacts = Shared.Storage.App.MasterIdentitiesForFeed<FeedMemberItem>(Feed);
                foreach (var contact in contacts) {
                    if (!contact.Owned) {
                        users.Add(contact.Id);
                    }
                }
            }
            
            return users;
        }
		public string LocalizedChatSettings {
			get {
				// Each localized property calls the catalog again on every read.
				return Catalog.GetString ("Chat Settings");
			}
		}

		public string LocalizedNotifications {
			get {
				return Catalog.GetString ("Notifications");
			}
		}

		public string LocalizedFavorites {
			get {
				return Catalog.GetString ("Favorites");
			}
		}

		public string LocalizedShareAlbum {
			get {
				return Catalog.GetString ("Share Album");
			}
		}

		public string LocalizedBroadcast {
			get {
				return Catalog.GetString ("Nearby Chat");
			}
		}

		public string LocalizedNewChatWithMembers {
			get {
				return Catalog.GetString ("New chat with members...");
			}
		}

		public string LocalizedPIN {
			get {
				return Catalog.GetString ("PIN");
			}
		}

		public string LocalizedDuration {
			get {
				return Catalog.GetString ("Duration");
			}
		}


		public string LocalizedLeaveThisChatRoom {
			get {
				return Catalog.GetString ("Leave this chat room");
			}
		}


		public string LocalizedContinuanceBroadcastInTime {
			get {
				return Catalog.GetString ("Set how long your nearby chat will be broadcasted");
			}
		}

		public string LocalizedCorrectFourPINJoinBroadcast {
			get {
				return Catalog.GetString ("Only people with the correct 4 digit PIN can join this nearby chat");
			}
		}


		public string LocalizedSetDurationTime {
			get {
				return Catalog.GetString ("Set duration time");
			}
		}

		public string LocalizedShare {
			get {
				return Catalog.GetString ("Share", "Share a photo album dialog title");
			}
		}

		public string LocalizedSet {
			get {
				return Catalog.GetString ("Set");
			}
		}

		public string LocalizedViewMyPhotoAlbumUrl {
			get {
				// Returns the template unformatted; callers fill {0} with the album name and {1}
				// with the URL.
				return Catalog.GetString ("View my photo album ({0}): {1}", 
					"{0} is the name of the photo album, {1} is the url of that album");
			}
		}

		public string LocalizedViewMyPhotoAlbum {
			get {
				// Formatted now with the cached feed's name.
				return Catalog.Format (Catalog.GetString ("View my photo album: {0}", 
					"{0} is the name of the photo album"), _Feed.Name);
			}
		}

		public string LocalizedShareThisChat {
			get {
				return Catalog.GetString ("Share this chat", "Button to let the user share an invitation link to a chat room via email, SMS, etc ; https://translations.example/translation/2014_June_V1.1/FeedSettingsHtmlProvider_291.jpg");
			}
		}


		public string LocalizedOops {
			get {
				return Catalog.GetString ("Uh Oh");
			}
		}


		public string LocalizedUnableStartHotspot {
			get {
				return Catalog.GetString ("You were unable to broadcast this chat nearby.");
			}
		}

		public string LocalizedLocationDisabledTitle {
			get {
				return Catalog.GetString ("Location services disabled");
			}
		}

		public string LocalizedLocationDisabledMessage {
			get {
				return Catalog.GetString ("Omlet needs access to your location. Please turn on Location Services.");
			}
		}

		public string LocalizedCancel {
			get {
				return Catalog.GetString ("Cancel");
			}
		}

		public string LocalizedEnable {
			get {
				return Catalog.GetString ("Enable");
			}
		}

		public string LocalizedTimeLeft (long expiration)
		{
			// The expiration is milliseconds since the Unix epoch, compared against the current
			// UTC time.
			var epoch = new DateTime (1970, 1, 1, 0, 0, 0, 0);
			var t = epoch.AddMilliseconds (expiration);
			var left = t - DateTime.UtcNow;

            string timeLeft;

            // At most two units are shown. For 1 day 1 hour 1 minute left it gives "1 day 1 hour"
            // and drops the minutes; for 2 hours 30 minutes left it gives "2 hours 30 minutes".
            if (left.Days >= 1) {
                var dayFormat = Catalog.GetPluralString ("{0} day", "{0} days", left.Days, "The remaining days of nearby chat");
                if (left.Hours >= 1) {
                    var hourFormat = Catalog.GetPluralString ("{0} hour", "{0} hours", left.Hours, "The remaining hours of nearby chat");
                    timeLeft = Catalog.Format (dayFormat, left.Days) + " " +
                        Catalog.Format (hourFormat, left.Hours);
                } else {
                    timeLeft = Catalog.Format (dayFormat, left.Days);
                }
            } else if (left.Hours >= 1) {
                var hourFormat = Catalog.GetPluralString ("{0} hour", "{0} hours", left.Hours, "The remaining hours of nearby chat");
                if (left.Minutes >= 1) {
                    var minuteFormat = Catalog.GetPluralString ("{0} minute", "{0} minutes", left.Minutes, "The remaining minutes of nearby chat");
                    timeLeft = Catalog.Format (hourFormat, left.Hours) + " " + 
                        Catalog.Format (minuteFormat, left.Minutes);
                } else {
                    timeLeft = Catalog.Format (hourFormat, left.Hours);
                }
            } else {
                // Under one hour only minutes are shown. After expiry this can be 0 or negative.
                var minuteFormat = Catalog.GetPluralString ("{0} minute", "{0} minutes", left.Minutes, "The remaining minutes of nearby chat");
                timeLeft = Catalog.Format (minuteFormat, left.Minutes);
            }
            return Catalog.Format (Catalog.GetString ("Time left: {0}", "An indicator shown on each geolocation based chat room telling the user how much longer the chat room can be joined by people near that location.  {0} will be a string like '10 minutes' or '3 days'"), timeLeft);
        }
        /// <summary>
        /// Whole seconds until expiration, truncated toward zero by the cast: 90,500 ms left gives
        /// 90. The result turns negative once the time has passed.
        /// </summary>
        public int TimeLeft(long expiration)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var t = epoch.AddMilliseconds(expiration);
            var left = t - DateTime.UtcNow;
            return (int)left.TotalSeconds;
        }
    }
}
