/*
 * Backs the pane that lists the user's chats. It owns a FeedsViewModelList whose size limit grows
 * as the user scrolls, and it runs the long-press menu for a chat. ShowFeedContextMenu shows four
 * options and, on the captured synchronization context, hands the chosen index to favoriting, the
 * nearby-broadcast prompts, sharing or leaving. Every handler except leaving first calls
 * AlertForNoAccess, which reads the chat from storage and shows a dialog when the account can't
 * write to it. The class also offers a one-to-one chat prompt and a greeting page shown once,
 * driven by a saved preference.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C5;
using Core;
using Core.Html;
using Core.Model;


namespace Core
{
	public class FeedListPaneViewModel : ViewModel
	{
		/// <summary>
		/// Highest position reported while the list was full. It only grows, so scrolling back up
		/// never enlarges the list again.
		/// </summary>
		private int _MaxScrolledPosition;

		public FeedListPaneViewModel (bool showNearbyShortcut = false)
		{
			Feeds = new FeedsViewModelList (showNearbyShortcut);
			RegisterViewModel (this.Feeds);
			// The list starts at 40 chats; ScrolledToPosition raises this limit in steps of 40.
			Feeds.MaxFeeds = 40;
		}

		public FeedsViewModelList Feeds { get; private set; }

		public interface INativeBinding : IContextProvider
		{
			void ShowFeedBroadcastPrompt (long feedId);
			void ShowFeedSharingPrompt (long feedId);
			void ShowSayHiPage ();
			void CreateOmletId ();
		}

		protected override void OnAttach ()
		{
			base.OnAttach ();
		}

		bool _IsShowingSayHi;
		public bool IsShowingSayHi { set { _IsShowingSayHi = value; } }
		/// <summary>
		/// Acts only when the list is full, meaning shown items plus removed control feeds equal
		/// MaxFeeds, and the position is a new maximum. It then grows the limit once the position
		/// plus removed feeds comes within 20 of it. Example: MaxFeeds 40 is filled by 38 items and
		/// 2 removed feeds; scrolling to 19 gives 19 + 2 = 21, which is more than 20, so MaxFeeds
		/// becomes 80. A list that isn't full never grows.
		/// </summary>
		public void ScrolledToPosition(int position)
		{
			if (Feeds.MaxFeeds == Feeds.Items.Count + Feeds.RemovedControlFeeds && position > _MaxScrolledPosition)
			{
				_MaxScrolledPosition = position;
				if (_MaxScrolledPosition + Feeds.RemovedControlFeeds > Feeds.MaxFeeds - 20)
					Feeds.MaxFeeds += 40;
			}
		}

		/// <summary>
		/// Must run on a thread with a synchronization context, because
		/// TaskScheduler.FromCurrentSynchronizationContext throws without one. The continuation
		/// runs only if the dialog completes normally, so a faulted or cancelled menu does nothing.
		/// </summary>
		public void ShowFeedContextMenu (INativeBinding ctx, FeedsViewModelList.FeedListItemParameters feed)
		{
			GA.TrackEvent (GA.Category.UI, GA.Action.FeedListOptionsOpened);

			var feedId = feed.FeedId;
			var imgPath = "Shared/Dialog/question.png";

			// The labels come from the Favorite and Broadcasting values captured in the parameters
			// when the menu opened. The switch below relies on this order, and imgs runs parallel
			// to it.
			var options = new string [] {
				(!feed.Favorite ? Vernacular.Catalog.GetString("Favorite", "Option offered to a user when they long press a chat room.  It allows them to add it from their list of favorites") : Vernacular.Catalog.GetString("Unfavorite", "Option offered to a user when they long press a chat room.  It allows them to remove it from their list of favorites")),
				(!feed.Broadcasting ? Vernacular.Catalog.GetString("Nearby chat", "Option offered to a user when they long press a chat room.  It allows them make the chat room nearby so that others can join it") : Vernacular.Catalog.GetString("Stop nearby chat")),
				Vernacular.Catalog.GetString("Share", "Option offered to a user when they long press a chat room.  It allows them to send a hyperlink to others over email/SMS.   When people receive this link, they can click it to join the chat room."),
				Vernacular.Catalog.GetString("Leave", "Option offered to a user when they long press a chat room.  It allows them to leave the room.  It removes the chat from their list of chat rooms")
			};
			var imgs = new string[] { "Shared/FeedList/Favorite.png", "Shared/FeedList/Hotspot.png", "Shared/FeedList/ShareIcon.png", "Shared/FeedList/Leave.png" };

			var confirmTask = PlatformTasks.OptionsSelection (ctx, feed.SafeFeedName, options, imgPath, imgs);
			confirmTask.ContinueWith (t => {
				var selection = t.Result;
				switch (selection) {
				case 0:
					ToggleFavorite (ctx, feedId);
					return;
				case 1:
					// An official nearby chat can be switched only with the matching permission;
					// anyone else gets an alert and nothing changes.
					var hasPermissionOfficialNearby = ActionUtility.HasPermissionOfficialNearby();
					var isOfficialNearbyFeed = ActionUtility.IsOfficialNearbyFeed(feed.Identifier);
					if (isOfficialNearbyFeed && !hasPermissionOfficialNearby)
					{
						var message = Vernacular.Catalog.GetString("You don't have permission to change this setting.");
						PlatformTasks.AlertDialog(ctx, string.Empty, message);
						return;							
					}
					// If they don't have a communityId assigned, start the process first.
					if (!AppSupport.Shared.HasOmletId) {
						ctx.CreateOmletId();
						return;
					}
					// Update the menu option according to the last known broadcast status

					if (feed.Broadcasting) {
						PromptFeedCancelNearby (ctx, feedId);
					} else {
						PromptFeedNearby (ctx, feedId);
					}
					break;
				case 2:
					ShareGroup (ctx, feedId);
					return;
				case 3:
					PromptFeedLeave (ctx, feedId);
					return;
				}
			}, 
			CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Sets Favorite to the opposite of the stored value. Failures of that task are ignored, so
		/// a failed toggle shows no error.
		/// </summary>
		void ToggleFavorite(INativeBinding ctx, long feedId)
		{
			GA.TrackEvent(GA.Category.UI, GA.Action.FeedListOptionsSelected, "Favorite");
			if (AlertForNoAccess(ctx, feedId))
				return;
				
			var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));

			ExceptionSupport.IgnoreExceptions(
				ActionUtility.SetFavoriteFeed(feed.Identifier, !feed.Favorite),
				true
			);

		}

		protected void ShareGroup (INativeBinding ctx, long feedId)
		{
			GA.TrackEvent(GA.Category.UI, GA.Action.FeedListOptionsSelected, "Share");
			if (AlertForNoAccess(ctx, feedId))
				return;
			ctx.ShowFeedSharingPrompt (feedId);
		}

		protected void PromptFeedNearby (INativeBinding ctx, long feedId)
		{
			if (AlertForNoAccess(ctx, feedId))
				return;
			// Reaching this lookup means AlertForNoAccess found the chat, so the toast covers a
			// chat removed between the two storage reads.
			var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
			if (feed == null) 
			{
				PlatformTasks.Toast (ctx, Vernacular.Catalog.GetString ("Chat not found!", "This chat cannot be found in our system... maybe it doesn't exist anymore"), false);
				return;
			}
			ctx.ShowFeedBroadcastPrompt (feedId);
			GA.TrackEvent(GA.Category.UI, GA.Action.FeedListOptionsSelected, "Broadcast");
		}
	
		/// <summary>
		/// Asks for confirmation with "Cancel" as the cancel label and "OK" as the confirm label;
		/// only a true result builds a broadcaster that doesn't create an official nearby chat and
		/// turns off broadcasting for the feed. The catch only sees exceptions thrown while opening
		/// the dialog or attaching the continuation, which runs later outside it.
		/// </summary>
		private void CancelHotspotAsync (INativeBinding ctx, Feed feed)
		{
			string String_ErrorCancellingNearby = Vernacular.Catalog.GetString("Error stopping broadcast of the nearby chat. Please try again.");

			try {
				var confirmTask = PlatformTasks.ConfirmationDialog (
					ctx,
					Vernacular.Catalog.GetString("Stop broadcasting nearby chat?"),
					null,
					"Cancel", "OK", false);

				confirmTask.ContinueWith (task => {
					if (task.Result) {
						var gpsBroadcaster = new Core.Nearby.GpsBroadcaster (ctx, createOfficialNearby: false);
						gpsBroadcaster.DisableFeedNearbyAsync (feed);
					}});

			} catch (Exception) {
				Logger.WriteLine ("error delisting hotspot.");
				ExceptionSupport.DieOnException (PlatformTasks.AlertDialog (ctx, LocalizedOops, String_ErrorCancellingNearby));
				return;
			}
		}

		void PromptFeedCancelNearby(INativeBinding ctx, long feedId)
		{
			if (AlertForNoAccess(ctx, feedId))
				return;
			var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
			if (feed == null) {
				PlatformTasks.Toast (ctx, Vernacular.Catalog.GetString ("Chat not found!", "This chat cannot be found in our system... maybe it doesn't exist anymore"), false);
				return;
			}
			CancelHotspotAsync (ctx, feed);
		}

		/// <summary>
		/// Propts the feed leave.
		/// </summary>
		/// <param name="ctx">Context.</param>
		/// <param name="feedId">Feed identifier.</param>
		protected async void PromptFeedLeave(INativeBinding ctx, long feedId)
		{
			// A declined or cancelled dialog leaves the chat untouched. On confirmation a spinner
			// is shown and the account's default identity is removed from the chat. The
			// continuation runs however the removal ends, and it goes back through DispatchAdapter
			// to close the spinner and force a reload of the list.
			var confirmDialogTitle = Vernacular.Catalog.GetString("Leave {0}?", "{0} is the name of a chat.");
			// A chat that has since been deleted is reported instead of having its name read.
			var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
			if (feed == null) {
				PlatformTasks.Toast (ctx, Vernacular.Catalog.GetString ("Chat not found!", "This chat cannot be found in our system... maybe it doesn't exist anymore"), false);
				return;
			}
			var confirmDialogTitleString = Vernacular.Catalog.Format(confirmDialogTitle, feed.Name);
			var confirmDialogBody = Vernacular.Catalog.Format(
				Vernacular.Catalog.GetString("Are you sure you want to leave the chat '{0}'?  You will not receive future messages for this chat.",
					"{0}' is the name of the chat you want to leave.; https://translation-screens.example/translation/2014_June_V1/FeedListHtmlProvider_186.jpg"),
				feed.Name);
			
			bool result;
			try {
				result = await PlatformTasks.ConfirmationDialog (
					ctx, confirmDialogTitleString, confirmDialogBody, cancelTitle: "Cancel", confirmTitle: "OK");

				if (result) {

					GA.TrackEvent (GA.Category.UI, GA.Action.FeedListOptionsSelected, "Leave");
					var spinner = PlatformTasks.ProgressDialog (ctx, string.Empty, Vernacular.Catalog.GetString("Just a moment..."));
					ExceptionSupport.IgnoreExceptions (
						FeedUtils.RemoveMemberFromFeed (feed, App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity).Id).ContinueWith (t => {
							new DispatchAdapter ().Invoke (() => {
								spinner.TrySetResult (true);
								Feeds.ReloadFeedList (true);
							});
						}),
						true);
				}
			} catch (OperationCanceledException) {
				result = false;
			}
		}

		/// <summary>
		/// Returns true when it has shown the alert, and callers then stop at once. A chat missing
		/// from storage counts as no access.
		/// </summary>
		public bool AlertForNoAccess (IContextProvider ctx, long feedId)
		{
			if (!HasOwnedIdentity (feedId)) {
				ExceptionSupport.DieOnException (
					PlatformTasks.AlertDialog (ctx, Vernacular.Catalog.GetString ("Chat not available"), Vernacular.Catalog.GetString ("Sorry, you are no longer in this chat and can't send messages. Ask one of the members of the chat room to re-add you"), "Shared/Dialog/chat_not_available.png"));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Holds the storage lock directly for the read. Write access is what decides membership
		/// here; a missing chat yields false.
		/// </summary>
		bool HasOwnedIdentity (long feedId)
		{
			lock(App.Shared.Storage)
			{
				var feed = App.Shared.Storage.GetObjectById<Feed>(feedId);
				if (feed == null)
				{
					return false;
				}

				return feed.HasWriteAccess;
			}
		}

		/// <summary>
		/// Declining throws OperationCanceledException, so a caller never gets a null chat.
		/// </summary>
		public async Task<Feed> CreateChatFromChatPromp(IContextProvider ctx, AppModel.AppStorageContext.ContactItemParameters identity)
		{
			var TextTitle_CreateChat = Vernacular.Catalog.GetString("Start chat?");
			var TextMessage_CreateChat = String.Format(Vernacular.Catalog.GetString("Start chatting with {0}?"), identity.Name);
			var TextOK_CreateChat = Vernacular.Catalog.GetString("Cancel");
			var TextCancel_CreateChat = Vernacular.Catalog.GetString("Start chat");

			// The fourth argument is the cancel label and the fifth the confirm label, matching
			// the named arguments in PromptFeedLeave. So "Cancel" declines and "Start chat"
			// creates the chat, whatever the variables are called.
			var create = await PlatformTasks.ConfirmationDialog(ctx, TextTitle_CreateChat,
				TextMessage_CreateChat,
				TextOK_CreateChat, TextCancel_CreateChat);

			if (create)
			{
				Core.GA.TrackEvent(GA.Category.Onboarding, GA.Action.FriendChatPromptAccepted);
				var feed = await Core.ActionUtility.CreateDirectFeedAsync(identity);
				return feed;
			}
			else
			{
				Core.GA.TrackEvent(GA.Category.Onboarding, GA.Action.FriendChatPromptDeclined);
				throw new OperationCanceledException();
				
			}
		}

		/// <summary>
		/// Clears the preference before checking contacts, so each time the flag is set it yields
		/// at most one greeting page or toast. The context is cast to INativeBinding only when
		/// contacts exist; a context that doesn't implement it throws InvalidCastException there.
		/// </summary>
		public void ShowSayHiPageIfNeeded(IContextProvider ctx)
		{
			var prefs = AppPreferences.Load();
			var debugShowSayHi = false;
			if (prefs.Get ("showSayhiScreen", false) || debugShowSayHi) {
				prefs.Edit ().Set ("showSayhiScreen", false).Save ();
				// The list is copied while the storage lock is held, and counted after the lock is
				// released.
				var adrContacts = App.Shared.Storage.Locked (sc => sc.App.ListHasAppAddressBookContacts<Identity> ().ToList ()); 
				if (adrContacts.Count () > 0) 
				{
					IsShowingSayHi = true;
					((INativeBinding)ctx).ShowSayHiPage ();
				} else {
					PlatformTasks.Toast (ctx, Vernacular.Catalog.GetString("We didn't find anyone from your address book on Omlet yet. Invite more friends to share the love!"), true);
				}
			}
		}

		/// <summary>
		/// Each of these properties calls the catalog again on every read. LocalizedOops also
		/// serves as the title of the error alert when stopping a broadcast fails.
		/// </summary>
		public String LocalizedREADY { get { return Vernacular.Catalog.GetString ("Let's start chatting!"); } }

		public String LocalizedStartFun { get { return Vernacular.Catalog.GetString ("Start your FUN, free messaging now!"); } }

		public String LocalizedStartChat { get { return Vernacular.Catalog.GetString ("START CHAT"); } }

		public String LocalizedOops { get { return Vernacular.Catalog.GetString ("Uh Oh"); } }

		public String LocalizedSearchChats { get { return Vernacular.Catalog.GetString ("Search chats..."); } }
	}

}
