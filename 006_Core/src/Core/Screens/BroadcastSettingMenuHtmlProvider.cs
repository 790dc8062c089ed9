/*
 * Backs the HTML screen where the user sets a feed's nearby broadcast to closed, open or
 * PIN-protected. The starting state comes from the latest unexpired settings object in the feed
 * and is mapped to two lock flags, which the page changes through the bridged setters.
 * StartBroadcastSetting turns the flags into a status. It starts or disables a broadcast through
 * GpsBroadcaster only when that status differs from the previous one, and otherwise just finishes
 * the activity. Outcomes are reported through progress, alert and confirmation dialogs, and a
 * failure offers a retry with the same PIN choice.
 */
using System;
using Core.Model;
using Core.Html;
using Core.Nearby;
using System.Threading.Tasks;
using Gartevia;
using Core.Messaging;

namespace Core.Screens
{
	public class BroadcastSettingMenuHtmlProvider : SimpleHtmlProvider<BroadcastSettingMenuHtmlProvider.INativeBinding>
	{
		/// <summary>
		/// Native side of the screen; this class reaches FinishActivity and DismissActivity through
		/// Binding.Dispatch.
		/// </summary>
		public interface INativeBinding : IContextProvider
		{
			void FinishActivity();

			void DismissActivity();
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public string _PIN;
		/// <summary>
		/// Public on means broadcasting, and private on adds a PIN. Private on with public off
		/// still counts as closed in StartBroadcastSetting.
		/// </summary>
		public bool _PublicLocked = false;
		public bool _PrivateLocked = false;

		public int FeedStatus = 0;
		public const int CHATROOM_CLOSE = 1;
		public const int CHATROOM_PRIVATE = 2;
		public const int CHATROOM_PUBLIC = 3;
		/// <summary>
		/// Starts as the feed's stored status and then becomes the last chosen status, so pressing
		/// start again without changes just finishes the activity.
		/// </summary>
		public int preFeedStatus = 0;

		private GpsBroadcaster _Broadcaster;
		private Model.Feed _Feed;
		private Task _ServerCreatedFeed;

		private const int HotspotDuration = 14400; // four hours in seconds.
		/// <summary>
		/// Remembers whether the last attempt asked for a PIN, so a retry from ShareNearbyFailure
		/// repeats the same choice.
		/// </summary>
		private bool IsLastBroadcastClosed = false;

		public BroadcastSettingMenuHtmlProvider(INativeBinding binding, Model.Feed feed) : base("BroadcastSettingMenu")
		{
			Binding = new PlatformBinding<INativeBinding>(binding);

			bool hasPermission = ActionUtility.HasPermissionOfficialNearby ();
			_Broadcaster = new GpsBroadcaster (Binding.NativeBinding, hasPermission);
			// Location fetching starts as soon as the screen is built, before any broadcast is
			// requested.
			_Broadcaster.StartLocationFetch();
			_Feed = feed;

			// Maps the stored state to the flags: public gives (true, false), private gives (true,
			// true), and closed or no settings object gives (false, false).
			preFeedStatus = FeedCurrentStatus;
			if (FeedCurrentStatus == CHATROOM_PUBLIC) {
				_PublicLocked = true;
				_PrivateLocked = false;
			} else if (FeedCurrentStatus == CHATROOM_PRIVATE) {
				_PublicLocked = true;
				_PrivateLocked = true;
			} else {
				_PublicLocked = false;
				_PrivateLocked = false;
			}
		}

		/// <summary>
		/// Sets the flag and pushes it to the page. The bridged PublicSetLock and PrivateSetLock
		/// below work the other way and do not notify the page.
		/// </summary>
		public void SetFeedPublicLock(bool locked)
		{
			_PublicLocked = locked;
			ToUi.Invoke (this, "SetFeedPublicLock", _PublicLocked);
		}

		public void SetFeedPrivateLock(bool locked)
		{
			_PrivateLocked = locked;
			ToUi.Invoke (this, "SetFeedPrivateLock", _PrivateLocked);
		}

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		[DdxBridged]
		protected void PublicSetLock(bool newLocked) {
			_PublicLocked = newLocked;
		}

		[DdxBridged]
		protected void PrivateSetLock(bool newLocked) {
			_PrivateLocked = newLocked;
		}

		/// <summary>
		/// A failed delisting is logged and shown in an alert, but the activity is dismissed either
		/// way.
		/// </summary>
		public async Task CancelHotspotAsync()
		{
			string failureNotice = Vernacular.Catalog.GetString(
				"Error stopping broadcast of the nearby chat. Please try again.", null);
	
			try
			{
				await _Broadcaster.DisableFeedNearbyAsync(_Feed);
			}
			catch(Exception e)
			{
				Logger.WriteLine("error delisting hotspot.");
				Binding.AlertDialog(LocalizedOops, failureNotice).DieOnException();
			}

			this.DismissActivity ();
		}

		/// This is the JS command that tells the hotspot UI to move on down the track
		[DdxBridged]
		protected void DismissActivity() {
			this.Binding.Dispatch( (binding) => { binding.DismissActivity(); } );
		}

		protected void FinishActivity() {
			this.Binding.Dispatch( (binding) => { binding.FinishActivity(); } );
		}

		/// <summary>
		/// Closes any progress dialog showing the starting message, finishes the activity, then
		/// shows a success alert that includes the PIN when the response has one.
		/// </summary>
		public void ShareNearbySuccess(LDBroadcastItemResponse details) {
			string successTitle = Vernacular.Catalog.GetString("Broadcasting your chat nearby!", null);
			string successText = Vernacular.Catalog.GetString("Your chat is now broadcasting nearby.", null);
			this.Binding.ProgressDialog(string.Empty, LocalizedBroadcastStarting)
				?.TrySetResult(true);

			if (details.Pin != null && details.Pin.Length > 0)
			{
				FinishActivity();
				// the HTML will have to make sure this has been attached before showing the screen.
				Binding.AlertDialog(successTitle, successText + " (" + Vernacular.Catalog.GetString("PIN", null) + ": " + details.Pin + ")").IgnoreExceptions();
			}
			else
			{
				FinishActivity();
				// IgnoreExceptions because this may be shown before the alert is visible (due to the JS splashscreen stuffs)
				Binding.AlertDialog(successTitle, successText).IgnoreExceptions();
			}

			//Badge for Face 2 face hancle here
			BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.FaceToFace);
		}

		/// <summary>
		/// Private matters only when public is on. Example: public on and private off give
		/// CHATROOM_PUBLIC, and if the feed was already public nothing is sent.
		/// </summary>
		[DdxBridged]
		protected async Task StartBroadcastSetting() {
			if (this._PublicLocked) {
				if (this._PrivateLocked) {
					this.FeedStatus = CHATROOM_PRIVATE;
					if(FeedStatus != preFeedStatus)
						StartBroadcast (true);
					else
						FinishActivity ();
				} else {
					this.FeedStatus = CHATROOM_PUBLIC;
					if(FeedStatus != preFeedStatus)
						StartBroadcast (false);
					else
						FinishActivity ();
				}
			} else {
				this.FeedStatus = CHATROOM_CLOSE;
				if(FeedStatus != preFeedStatus)
					await CancelHotspotAsync ();
				else
					FinishActivity ();
			}

			// Recorded even though StartBroadcast is not awaited, so the next press compares
			// against the requested status rather than the outcome.
			this.preFeedStatus = this.FeedStatus;
		}

		/// <summary>
		/// Callers cannot await this; its results arrive through ShareNearbySuccess or
		/// ShareNearbyFailure.
		/// </summary>
		async void StartBroadcast(bool closed) {
			IsLastBroadcastClosed = closed;

			var spinner = Binding.ProgressDialog(
				Vernacular.Catalog.GetString("Please wait", null),
				Vernacular.Catalog.GetString("Fetching location...", null),
				true);
			
			try {
				// A feed without a name first gets the default hotspot name; a GarteviaException
				// there closes the spinner and opens the failure dialog.
				if (_Feed.SpecifiedName == null) {
					await ActionUtility.SetFeedNameNoBackgrounding(_Feed.Id, GpsBroadcaster.DefaultHotspotName);
				}
			}
			catch(GarteviaException e) {
				spinner.TrySetResult(true);
				ShareNearbyFailure(e);
				return;
			}

			// A private broadcast sends the stored PIN, or an empty string if none is stored, and
			// a public one sends null; the hotspot lasts HotspotDuration seconds.
			var details = _Broadcaster.BroadcastNearbyFeed (_Feed, closed ? FeedPin ?? string.Empty : null, HotspotDuration);

			// The spinner closes whatever the outcome. Success runs only on completion and failure
			// only on a fault, so a cancelled task just closes the spinner.
			details.ContinueWith(t => { spinner.TrySetResult(true); }).DieOnException();
			details.ContinueWith(t => {
				GA.TrackEvent(GA.Category.Sharing, GA.Action.MakeHotspot, !String.IsNullOrEmpty(t.Result.Pin) ? "Private" : "Public");
				ShareNearbySuccess(t.Result);

			}, TaskContinuationOptions.OnlyOnRanToCompletion).DieOnException();
			details.ContinueWith(t => {
				GA.TrackEvent(GA.Category.Sharing, GA.Action.MakeHotspotFailed, closed ? "Private" : "Public");
				ShareNearbyFailure(t.Exception);
			}, TaskContinuationOptions.OnlyOnFaulted).DieOnException();
		}

		/// <summary>
		/// Choosing Try again restarts with the same PIN choice; any other answer, including a
		/// cancelled dialog, dismisses the activity.
		/// </summary>
		public void ShareNearbyFailure(Exception e) {
			string cancel = Vernacular.Catalog.GetString("Cancel", null);
			// stop the spinner if it's still going.
			this.Binding.ProgressDialog(string.Empty, LocalizedBroadcastStarting)?.TrySetResult(true);
			this.Binding.ConfirmationDialog(
				LocalizedOops,
				LocalizedUnableStartHotspot,
				cancel, LocalizedTryAgain).ContinueWith(failTask => {
					if (!failTask.IsCanceled && failTask.Result)
						StartBroadcast(IsLastBroadcastClosed);
					else {
						this.Binding.Dispatch((binding) => { binding.DismissActivity(); } );
					}
				}).DieOnException();
		}

		// Some content-based labels

		public string LocalizedOn { get { return Vernacular.Catalog.GetString("ON", null); } }
		public string LocalizedOff { get { return Vernacular.Catalog.GetString("OFF", null); } }
		public string LocalizedProtectPIN { get { return Vernacular.Catalog.GetString("Protect with pin", null); } }
		public string LocalizedStartBroadcast { get { return Vernacular.Catalog.GetString("Start Nearby Chat", null); } }
		public string LocalizedPublicBroadcast { get { return Vernacular.Catalog.GetString("Nearby Chats", "Nearby Chats (noun)"); } }
		public string LocalizedPrivateBroadcast { get { return Vernacular.Catalog.GetString("Protect with PIN", null); } }
		public string LocalizedBroadcastStarting { get { return Vernacular.Catalog.GetString("Setting up nearby chat...", "Pop-up while Nearby Chat is being set."); } }

		/// <summary>
		/// Returns the latest settings object in the feed, or null when there is none or it has
		/// expired; storage is read while its lock is held.
		/// </summary>
		public static Core.Model.DbObj FeedSharedObject(Model.Feed feed)
		{
			lock (Core.App.Shared.Storage)
			{
				var obj = Core.App.Shared.Storage.App.GetLatestObjInFeed(feed, "!broadcastsettings");
				if (obj == null)
					return null;

				// Once JavaMilliTime.Now reaches Expiration, the object counts as no broadcast.
				if (JavaMilliTime.Now < obj.Expiration)
					return obj;
			}

			return null;
		}

		/// <summary>
		/// The branch follows FeedCurrentStatus, which reads storage again; the private branch
		/// shows the PIN from the object fetched here.
		/// </summary>
		public string LocalizedDuration { get {
				var obj = FeedSharedObject(_Feed);
				if (FeedCurrentStatus == CHATROOM_CLOSE) {
					return Vernacular.Catalog.GetString("Nearby Chat Closed", null);
				} else if (FeedCurrentStatus == CHATROOM_PUBLIC) {
					return Vernacular.Catalog.GetString ("No PIN (Open Nearby Chat)", null);
				} else {
					return Vernacular.Catalog.GetString ("PIN: ", null) + obj.Pin
						+ Vernacular.Catalog.GetString(" (Private Nearby Chat)", "Nearby Chat; Private means that you a PIN code is required to join.");
				}
			} }
		public string LocalizedTryAgain { get { return Vernacular.Catalog.GetString("Try again", null); } }
		public string LocalizedSave { get { return Vernacular.Catalog.GetString("Save", null); } }
		public string LocalizedCancel { get { return Vernacular.Catalog.GetString("Cancel", null); } }
		public string LocalizedOops { get { return Vernacular.Catalog.GetString("Uh Oh", null); } }
		public string LocalizedUnableStartHotspot { get { return Vernacular.Catalog.GetString("You were unable to broadcast this chat nearby.", null); } }

		/// <summary>
		/// Null when no unexpired settings object exists.
		/// </summary>
		public string FeedPin {
			get {
				var obj = FeedSharedObject(_Feed);
				return obj?.Pin;
			}
		}

		/// <summary>
		/// Taken from the stored object alone: a missing or expired object means closed, a
		/// non-empty PIN means private, and anything else means public. Each read queries storage
		/// again.
		/// </summary>
		public int FeedCurrentStatus {
			get {
				var obj = FeedSharedObject(_Feed);
				if (obj == null)
					return CHATROOM_CLOSE;
			
				if (obj.Pin != null && obj.Pin.Length > 0) {
					return CHATROOM_PRIVATE;
				} else {
					return CHATROOM_PUBLIC;
				}
			}
		}


	}
}
