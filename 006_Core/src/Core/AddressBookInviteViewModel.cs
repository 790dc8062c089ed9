/*
 * Builds a filterable list of address-book contacts that can be invited, and sends invites to them
 * by SMS or email. AllItems builds the list once under _SyncLock and caches it in _AllContacts.
 * InvalidateData, called at construction and on each identity change, clears that cache.
 * ProcessContacts splits contacts into suggested ones and the rest, and puts a header item before
 * each group. InviteIdentity asks for confirmation and then calls SendInviteToIdentity, which
 * fetches a share link and opens the SMS or email composer. After a successful send it flags the
 * stored identity as having a pending invite. A progress spinner can be shown; it is completed
 * when the list finishes building, or at once if the list is already built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Core.App;
using Core.Model;
using Core.Html;

namespace Core
{
	public class AddressBookInviteViewModel : FilterableViewModelList<AddressBookInviteViewModel.ContactItem>
	{
		/// <summary>
		/// Guards the one-time build of _AllContacts and the spinner's check of it, so the two
		/// cannot interleave.
		/// </summary>
		readonly object _SyncLock = new object();
		/// <summary>
		/// Null means not built yet; InvalidateData sets it back to null to force a rebuild.
		/// </summary>
		List<ContactItem> _AllContacts;
		/// <summary>
		/// Principals with pending invites, loaded from storage on first read of PendingContacts
		/// and added to after each successful send.
		/// </summary>
		private HashSet<string> _Pending;
		/// <summary>
		/// Once set, ShowSyncContactsProgressIfNeeded does nothing, so the spinner is shown at most
		/// once per instance.
		/// </summary>
		bool _ShowContactsProgress;
		/// <summary>
		/// TryHideSyncContactProgress sets this task's result to signal that the progress dialog
		/// can end.
		/// </summary>
		TaskCompletionSource<bool> _SyncContactSpinner;
		/// <summary>
		/// Held weakly so this view model does not keep the view context alive.
		/// </summary>
		SafeWeakReference _ViewContextReference;

		public AddressBookInviteViewModel(IAddressBookInviteViewContext context) : base (null)
		{
			_ViewContextReference = new SafeWeakReference (context);
			InvalidateData ();
		}

		/// <summary>
		/// Returns null once the context has been collected.
		/// </summary>
		IAddressBookInviteViewContext _ViewContext {
			get {
				return _ViewContextReference.Target as IAddressBookInviteViewContext;

			}
		}

		public bool HasContacts { 
			get {
				return _AllContacts != null && _AllContacts.Count > 0;
			}
		}

		/// <summary>
		/// Subscribing here and unsubscribing in OnDetach means identity changes only reset the
		/// list while attached.
		/// </summary>
		protected override void OnAttach ()
		{
			base.OnAttach ();
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentityChanged;
		}

		protected override void OnDetach ()
		{
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentityChanged;
		}

		void OnIdentityChanged (object sender, App.EventCoordinator.IdentityChangedEventArgs args)
		{
			InvalidateData ();
		}

		//Returns a boolean for if the invite succeeded
		public async Task<bool> InviteIdentity(string name, Identity identity, bool wasSuggested, bool tryAddToFeed = false, long feedId = -1)
		{
			// Cancelling returns false, and so does any exception, which is logged. A confirmed
			// invite returns true whether or not the send succeeded; only a successful send adds
			// the principal to PendingContacts.
			try
			{
				var title = Vernacular.Catalog.GetString("Invite your friend");
				var messageFormat = Vernacular.Catalog.GetString("Invite your friend {0}, {1}");
				var message = Vernacular.Catalog.Format(messageFormat, name, identity.ParsedPrincipal.Value);
				var confirmTitle = Vernacular.Catalog.GetString("Send an invite");
				var cancelTitle = Vernacular.Catalog.GetString("Cancel", "yes/no");

				bool confirmed = await PlatformTasks.ConfirmationDialog(_ViewContext, title, message, cancelTitle, confirmTitle);
				if (confirmed)
				{				
					// The explicit-show display setting and the invited-list entry are recorded
					// before the send is attempted.
					await ContactManager.Instance.SetContactDisplaySetting(identity.Id, DisplayIdentityType.ExplicitShow);	
					_ViewContext.AddIdentityIdToInvitedList(identity.Id);

					// The campaign name becomes the analytics label passed to GA.TrackEvent in
					// SendInviteToIdentity.
					var campaign = wasSuggested ? "AddressBookSuggestedContact" : "AddressBookBasicContact";

					bool sent = await SendInviteToIdentity(_ViewContext, identity.ParsedPrincipal, campaign, false, tryAddToFeed, feedId);
					if (sent)
					{
						// Reading PendingContacts first loads the stored pending set, so this add
						// joins the full set.
						PendingContacts.Add(identity.Principal);
					}
				}
				else
				{
					return false;
				}

				return true;
			}
			catch(Exception e)
			{
				Logger.WriteLine(e.Message);
			}		
			return false;			
		}

		/// <summary>
		/// Queues the storage update without awaiting it, so the flag may be written after the
		/// caller has returned.
		/// </summary>
		static void SetContactHasPendingInvite(RawIdentity idApp, bool hasPendingInvite)
		{
			Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
			{
				Identity id = storage.GetObjectByKey<Identity> (idApp.ToString());
				id.HasPendingInvite = hasPendingInvite;
				storage.UpdateObject(id);
			});
		}

		/// <summary>
		/// The confirmation dialog here is off by default because InviteIdentity already asks for
		/// confirmation.
		/// </summary>
		public static async Task<bool> SendInviteToIdentity(Html.IContextProvider ctx, RawIdentity idApp, string analyticsTag, bool ShowConfirmDialog = false, bool tryAddToFeed = false, long feedId = -1)
		{
			if(ShowConfirmDialog)
			{
				var title = Vernacular.Catalog.GetString("Invite your friend");
				var message = Vernacular.Catalog.GetString("Invite your friend") + ": " + idApp.Value;
				var confirmTitle = Vernacular.Catalog.GetString("Send an invite");
				var cancelTitle = Vernacular.Catalog.GetString("Cancel", "yes/no");

				try
				{
					var confirmed = await PlatformTasks.ConfirmationDialog (ctx, title, message , cancelTitle, confirmTitle);
					if (!confirmed)
					{
						return false;
					}
				}
				catch(Exception e)
				{
					Logger.WriteLine(e.Message);
					return false;
				}
			}

			var creationSucceeded = false;
			string linkToShare = null;
			// Only phone and email identities get a link; any other type leaves linkToShare null,
			// so nothing is sent and the result is false.
			if (idApp.Type == RawIdentity.IdentityType.PhoneNumber || idApp.Type == RawIdentity.IdentityType.Email)
			{
				if (tryAddToFeed)
				{
					// A negative feedId, as with the default of -1, means no feed, which skips the
					// feed link.
					var feed = feedId < 0 ? null : Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
					if (feed != null)
					{
						try
						{
							linkToShare = await ActionUtility.GetFeedSharingLinkAsync(feed);
						}
						catch
						{
							// supress - could fail on existing feed for local group for example.
						}
					}
				}
				// Falls back to the add-me link when there was no feed, the feed lookup returned
				// null, or the feed link call failed.
				if(string.IsNullOrEmpty(linkToShare))
				{
					try
					{
						linkToShare = await ActionUtility.GetAddMeLinkAsync();
					}
					catch
					{
						// supress - just means we don't have a conversation link to send.
					}
				}
			}
			// Without a link no composer opens and creationSucceeded stays false.
			if(linkToShare != null)
			{
				if (idApp.Type == RawIdentity.IdentityType.PhoneNumber)
				{
					GA.TrackEvent(GA.Category.Invitation, GA.Action.InviteFriendWithSms, analyticsTag);						

					creationSucceeded =  await SendSmsToIdentity (ctx, idApp.Value, linkToShare);
				}
				else if (idApp.Type == RawIdentity.IdentityType.Email)
				{
					GA.TrackEvent(GA.Category.Invitation, GA.Action.InviteFriendWithEmail, analyticsTag);

					creationSucceeded = await SendEmailToIdentity (ctx, idApp.Value, linkToShare);
				}
			}

			if (creationSucceeded)
			{
				// The pending flag is stored only when the composer reported success.
				SetContactHasPendingInvite(idApp, true);
			}
			return creationSucceeded;
		}

		static async Task<bool> SendSmsToIdentity (Html.IContextProvider ctx, string phoneNumber, string linkToShare)
		{			
			try 
			{
				var message = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Get Omlet so we can chat for free! {0}"), linkToShare);
				return await PlatformTasks.ComposeSms (ctx, phoneNumber, message);
			} 
			catch 
			{
				PlatformTasks.Toast (ctx, Vernacular.Catalog.GetString ("Couldn't send a SMS from this device."));
				return false;
			}
		}

		static async Task<bool> SendEmailToIdentity (Html.IContextProvider ctx, string email, string linkToShare)
		{
			try 
			{
				var subject = Vernacular.Catalog.GetString ("Chat with me on Omlet!");
				var body = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Get Omlet so we can chat for free! {0}"), linkToShare);
				return await PlatformTasks.ComposeEmail (ctx, Vernacular.Catalog.GetString ("Invite"), email, subject, body);
			} 
			catch 
			{
				PlatformTasks.Toast (ctx, Vernacular.Catalog.GetString ("Couldn't send an email from this device."));
				return false;
			}
		}
			
        /// <summary>
        /// Clears the cache before calling the base method, so the next read of AllItems rebuilds
        /// from storage.
        /// </summary>
        protected override void InvalidateData() {
            _AllContacts = null;
            base.InvalidateData();
        }

        protected override bool FilterItem(string filter, ContactItem c) {
            // Checks use a case-insensitive current-culture substring match against the contact
            // name, the principal, the address-book name and then the linked identities, in that
            // order. For example, a filter of "ann" matches the name "Joanna".
            if (c.Principal != null && c.ContactName != null && c.ContactName.IndexOf (filter, StringComparison.CurrentCultureIgnoreCase) >= 0
			   || c.Principal != null && c.ContactPrincipal.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
				return true;
			else if (c.AddressBookName != null && c.AddressBookName.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
				return true;
            // The first matching linked identity is written into DisplayPrincipal on the item
            // itself, so it stays set after filtering.
            foreach (var linkedId in c.ParsedLinkedIdentities) {
                if (linkedId.Value.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                    // We found a match with the linked identity, so display that instead of the main identity for contact search
                    c.DisplayPrincipal = linkedId.Value;
                    return true;
                }
            }
            return false;
		}

		public HashSet<string> PendingContacts
		{
			get
			{
				if (_Pending == null)
				{
					// The null check happens outside the lock; the set is built while holding the
					// Shared.Storage lock.
					lock (Shared.Storage)
					{
						_Pending = new HashSet<string>();

						var objects = Shared.Storage.App.ListPendingInvites<Identity>();

						foreach (var obj in objects)
						{
							_Pending.Add(obj.Principal);
						}
					}
				}
				return _Pending;

			}
		}

		public override IEnumerable<ContactItem> AllItems {
			get {
				// The second null check inside the lock stops two racing threads from both
				// building the list.
				if (_AllContacts == null) {
					lock (_SyncLock) {
						if (_AllContacts == null) {
							_AllContacts = new List<ContactItem> ();
							var contacts = Shared.Storage.Locked (sc => sc.App.GetAllAddressBookContacts<ContactItem> ());
							ProcessContacts (contacts, _AllContacts);
						}
					}
				}

				return _AllContacts;

			}
		}

		public void ShowSyncContactsProgressIfNeeded()
		{
			// The check below catches a list finished on another thread before the spinner
			// existed; otherwise ProcessContacts completes the spinner when it ends.
			if (!_ShowContactsProgress) {
				_ShowContactsProgress = true;

				_SyncContactSpinner = PlatformTasks.ProgressDialog (_ViewContext, Vernacular.Catalog.GetString ("Please wait..."), Vernacular.Catalog.GetString ("Updating suggested contacts"), false);
				// The list may have been built (off this thread) before the spinner was shown.
				lock (_SyncLock)
					if (_AllContacts != null)
						TryHideSyncContactProgress ();
			}
		}

		void TryHideSyncContactProgress()
		{
			if (_SyncContactSpinner != null) {
				_SyncContactSpinner.TrySetResult (true);
			}
		}

		/// <summary>
		/// Fills list in place, with suggested contacts first and then the rest, each group led by
		/// a header item.
		/// </summary>
		void ProcessContacts(IEnumerable<ContactItem> contacts, List<ContactItem> list)
		{
			var ContactsOnlyInAB = new List<ContactItem> ();
			var ContactsBoth = new List<ContactItem> ();
			// Holds the parsed principals of ListHasAppContacts results marked InAddressBook. A
			// principal that fails to parse is logged and skipped.
			HashSet<RawIdentity> RipcordContacts = new HashSet<RawIdentity>();


			lock (Shared.Storage)
			{	
				var appContacts = Shared.Storage.App.ListHasAppContacts<ContactItem>();

				foreach (var c in appContacts)
				{
					if (c.InAddressBook)
					{
						try
						{
							RipcordContacts.Add (c.ParsedPrincipal);
						}
						catch(Exception e)
						{
							Logger.WriteLine("Contact no bueno {0}", e);
						}
					}
				}
			}


			// A set, so a contact that is both starred and top-contacted counts once.
			var suggestedContacts = new HashSet<RawIdentity>();

			var starred = PlatformUtils.GetStarredContacts (RipcordContacts);
			foreach (var s in starred) {
				suggestedContacts.Add (s);
			}

			// Asks for up to 30 top-contacted contacts.
			var topContacted = PlatformUtils.GetTopContactedContacts (30, RipcordContacts);
			foreach (var t in topContacted) {
				suggestedContacts.Add (t);
			}

			// Contacts whose principal fails to parse, or is neither email nor phone, are dropped.
			// The pending flag is set before the blank-name check, so it is also set on contacts
			// that are then dropped.
			foreach (var c in contacts) {

				// Eliminate contacts that are in addressbook but have a Subject or something other than a TEL, SMS or EMAIL.
				RawIdentity ri;
				try
				{
					ri = c.ParsedPrincipal;
					if (ri.Type != RawIdentity.IdentityType.Email && ri.Type != RawIdentity.IdentityType.PhoneNumber)
					{
						continue;
					}
				}
				catch
				{
					Logger.WriteLine("Bad identity in database {0}", c.Principal);
					continue;
				}


				if(PendingContacts.Contains(c.Principal))
				{
					c.HasPendingInvite = true;
				}

				if (String.IsNullOrWhiteSpace (c.AddressBookName)) {
					continue;
				}
				if (suggestedContacts.Contains (ri)) {
					c.SuggestedContact = true;
					ContactsBoth.Add (c);

				} else {
					ContactsOnlyInAB.Add (c);

				}
			}

			// Id -1 marks the suggested header and Id -2 the other header; an empty group gets no
			// header. For example, 2 suggested and 0 others gives [header -1, s1, s2].
			if (ContactsBoth.Count > 0) {
				list.Add (new ContactItem{ Id = -1 });
				list.AddRange (ContactsBoth);

			}
			if (ContactsOnlyInAB.Count > 0) {
				list.Add (new ContactItem{ Id = -2 });
				list.AddRange (ContactsOnlyInAB);

			}
			// Completes the spinner here for the case where it was shown before the build
			// finished.
			TryHideSyncContactProgress ();
		}

        /// <summary>
        /// With no filter the whole list is shown, header items included.
        /// </summary>
        public override IEnumerable<ContactItem> InitialVisibleItems {
            get {
                return AllItems;
            }
        }

		string LocalizedNoMatches
		{
			get
			{
				return Vernacular.Catalog.GetString("No matches found.");
			}
		}

		string LocalizedNoAddressBookFriendsYet
		{
			get 
			{
				return Vernacular.Catalog.GetString("You don't have friends in your address book yet.");
			}
		}

		/// <summary>
		/// Once any contacts exist, an empty view can only come from a filter that matched nothing,
		/// so that message is chosen.
		/// </summary>
		public string LocalizedPlaceHolderString
		{
			get
			{
				if(HasContacts)
				{
					return LocalizedNoMatches;
				}
				return LocalizedNoAddressBookFriendsYet;
			}
		}

		public class ContactItem : AppModel.AppStorageContext.ContactItemParameters
		{
			string _DisplayPrincipal;

			public ContactItem()
			{

			}

			/// <summary>
			/// Falls back to ContactPrincipal until FilterItem sets a linked identity.
			/// </summary>
			public string DisplayPrincipal
			{
				get
				{
					return _DisplayPrincipal ?? ContactPrincipal;
				}
				set
				{
					_DisplayPrincipal = value;
				}
			}

			/// <summary>
			/// Set by ProcessContacts for contacts in the suggested set.
			/// </summary>
			public bool SuggestedContact { get; set; }
		}
	}
}
