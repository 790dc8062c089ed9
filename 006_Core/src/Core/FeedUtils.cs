using Core.Messaging;
using Core.Model;
using static Core.Model.DatabaseHelpers;
using Gartevia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Core
{
	public static class FeedUtils
	{
		[DataContract]
		class DirectMessagingMeta
		{
			[DataMember(Name="s")]
			public string Sender { get; set; }

			[DataMember(Name="r")]
			public List<string> Recipients { get; set; }
		}

		/// <summary>
		/// Retrieves a feed suitable for sending contact messages (grabs existing or creates one if needed).
		/// </summary>
		public static async Task<Feed> GetOrInsertContactFeed ()
		{
			// There's not really a good way to query for the existance of this feed. Use a known key?
			var ldFeed = LDFeed.SpecificControlFeed (AppSupport.Shared.MyAccount, LDFeed.CONTACTS);
			// The control feed's encoded identifier is its storage key, so the feed can be found
			// without any query.
			var feed_key = ldFeed.Encoded;
			var feed = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Feed> (feed_key));
			if (feed != null)
				return feed;

			await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync (
				(storage, commit) => {
					// This is checked again inside the processor action so that two concurrent
					// callers insert the feed only once.
					if (storage.GetObjectByKey<Feed> (feed_key) == null) {
						var newFeed = new Feed () {
							Identifier = feed_key,
							Kind = ldFeed.Kind,
							HasWriteAccess = true,
						};
						newFeed.FetchMask |= 32L;
						storage.InsertObject (newFeed);
					}
				}
			);
			// The feed is reread after the action so the caller gets the stored row.
			feed = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Feed> (feed_key));
			return feed;
		}

		/// <summary>
		/// Create a new chat made up of the specified list of identities, and optionally a list of identities as extra people we wish to recruit to the app; also creates linkages between the feed and identites.
		/// This method is in FeedUtils even though it handles messages because its a common op we usually insert as part of array of other things.
		/// </summary>
		/// <param name="identities">Identities.</param>
		/// <param name="recruits">Recruits.</param>
		/// <param name="reuse">If true (or <param name="existingFeed"/> is null), then we'll first see if there's an existing chat with the same consituency, and if so, we'll add identities to it (could  be existing participants unchanged), and if not, we'll create it.</param>
		public static async Task<Feed> GetOrCreateChatWithIdentities (List<Identity> identities, List<String> recruits = null, bool reuse = false, Feed existingFeed = null)
		{
			// We don't use locking storage as we need to take the locks one at a time instead of holding a consolidated lock when we send messages (correctness?)
			identities = identities ?? new List<Identity> ();
			recruits = recruits ?? new List<String> ();
			var newRecruits = new Dictionary<RawIdentity, string> (); // Temporarily holds unknown recruita.
			var storage = App.Shared.Storage;
			// Process the recruitment list; everything that's not already a pending contact has to be added and sent off for help.
			lock (storage) {
				foreach (var recruit in recruits) {
					try {
						var recruitRawIdentity = RawIdentity.Create (recruit);
						var toRecruit = storage.GetObjectByKey<Identity> (recruitRawIdentity.ToString ());
						if (toRecruit == null) {
							// Unknown recruits must be inserted as contacts first and then reread;
							// known ones join the identity list right away.
							newRecruits.Add (recruitRawIdentity, recruit);
						} else {
							identities.Add (toRecruit);
						}
					} catch (Exception ex) {
						Logger.WriteLine ("Failed to add identity {0}:{1}", recruit, ex);
					}
				}
			}
		
			if (newRecruits.Count > 0) {
				await ActionUtility.AddContactsAsync (newRecruits);
				await Task.Run (() => {
					lock (storage) { // We really need some kind of lock manager...
						foreach (var newRecruit in newRecruits.Keys) {
							// A contact that still cannot be found after insertion is logged and
							// left out of the chat.
							var toRecruit = storage.Locked (sc => sc.GetObjectByKey<Identity> (newRecruit.ToString ()));
							if (toRecruit == null) {
								Logger.WriteLine ("Could not find recently inserted contact {0}!", newRecruit);
							} else {
								identities.Add (toRecruit);
							}
						}
					}
				});
			}

			//We could have been handed an explicit feed... update if so, or go find one.
			if (existingFeed != null) {
				await AddIdentitiesToFeed (existingFeed, identities);
				return existingFeed;
			}
			Feed feed = null;
			if (reuse) {
				// With reuse, an existing chat with the same members is returned without adding
				// identities to it again.
				feed = await ActionUtility.GetFeedForIdentities (identities);
				if (feed != null) {
					return feed;
				}
			}
			feed = await ActionUtility.CreateFeedAsync (null, null, null);
			await AddIdentitiesToFeed (feed, identities);
			return feed;
		}

		public static async Task<Feed> GetOrCreateEmptyChat()
		{
			var empty = App.Shared.Storage.Locked (sc => sc.App.GetEmptyChat ());
			return empty ?? await ActionUtility.CreateFeedAsync(null, null, null);
		}

		/// <summary>
		/// Adds a list of contacts to a feed. 
		/// Rather than changing the object that gets passed in, please reget from the database after this call. 
		/// </summary>
		/// <param name="feed">Feed.</param>
		/// <param name="contacts">Contacts.</param>
		public static async Task AddIdentitiesToFeed (Feed feed, List<Identity> contacts)
		{
			await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((storage2, commit) => {
				var storage = (AppModel.AppStorageContext)storage2;
				// The passed-in feed may be stale, so it is refetched by Id inside the
				// transaction. A feed deleted in the meantime aborts the action with an exception.
				feed = storage.GetObjectById<Feed> (feed.Id); // Refresh in transaction.
				if (feed == null)
					throw new ArgumentException ("Feed no longer valid");

				var identities = new HashSet<Identity> ();
				var accounts = new HashSet<MAccount> ();
				// So we won't add owned contacts and recruits?
				var nonOwnedContacts = new HashSet<Identity> ();

				// Add existing contacts, and create pending recipients for future contacts:
				foreach (var contact in contacts) {
					// Owned identities are skipped so we never invite ourselves.
					if (contact.Owned)
						continue;
					// Refetch within the scope of the transaction
					var mContact = storage.GetObjectByKey<Identity> (contact.Principal);
					var account = storage.GetObjectById<MAccount> (mContact.AccountId);
					nonOwnedContacts.Add (mContact);
					// Identities behind a real account are added as members. All others (an address
					// no account is known for yet among them) become pending invitations sent by
					// identity hash.
					if (account != null && account.Real) {
						accounts.Add (account);
					} else {
						identities.Add (mContact);
					}
				}
				foreach (var identity in identities) {
					GA.TrackEvent (GA.Category.ClientIntegration, GA.Action.PendingInvitationMessageSent, identity.ParsedPrincipal.Type.ToString ());
					var msg = new LDAddPendingInvitationRequest () { Feed = feed.DecodedFeed };
					// Only legacy feeds carry the plain identity; all others get the hash alone.
					// The address-book upload below reads msg.IdentityHash, which is set only in
					// that second case.
					if (feed.DecodedFeed.Account == "legacy") {
						msg.Identity = LDIdentity.Create (identity.ParsedPrincipal);
					}
					if (msg.Identity == null) {
						msg.IdentityHash = LDIdentityHash.Create (identity.ParsedPrincipal);
					}
					Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread (storage, commit, msg, feed.DecodedFeed);
					// Add to address book even if it's a contact (so we index it even if it's someone else).
					var newUpload = new LDUploadAddressBookEntriesRequest () { IdentityHashes = new List<LDIdentityHash> () };
					newUpload.IdentityHashes.Add (msg.IdentityHash);
					Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread (storage, commit, newUpload, null);
				}
				foreach (var account in accounts) {
					Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread (storage, commit, new LDAddMemberRequest () { Feed = feed.DecodedFeed, Member = account.Account }, feed.DecodedFeed);

					// When we explicitly add a user to a feed, overwrite a possibly hidden contact.
					RawIdentity rid = RawIdentity.Create (account.Account, RawIdentity.IdentityType.Gartevia);
					Identity identity = storage.GetObjectByKey<Identity> (rid.ToString ());
					if (identity != null) {
						storage.App.AddIdentityToFeed (identity, feed);
					}
					// An overwrite is sent when the contact is missing or not explicitly shown, so
					// adding someone to a chat unhides them.
					if (identity == null || identity.Display != DisplayIdentityType.ExplicitShow) {
						var overwriteContact = new LDOverwriteContactRequest() {
							ContactAccount = account.Account,
						};
						Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread (storage, commit, overwriteContact, null);
					}
				}
				// The name and thumbnail are recomputed in the same transaction, after membership
				// has changed.
				UpdateFeedAutoProperties (storage, feed);
			});
		}

		/// <summary>
		/// Removes a member from a group chat. Only permitted by owner. Does this across all devices by sending a control message. 
		/// Rather than changing the object that gets passed in, please reget from the database after this call. 
		/// </summary>
		public static async Task RemoveMemberFromFeed (Feed feed, long feedMemberId)
		{
			await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((storage2, commit) => {
				var storage = (AppModel.AppStorageContext)storage2;
				feed = storage.GetObjectById<Feed> (feed.Id);
				// Find the account, if its real do the remove. Otherwise don't.
				var extraIdentity = storage.GetObjectById<Identity> (feedMemberId);
				var account = storage.GetObjectById<MAccount> (extraIdentity.AccountId);
				if (account.Real) {
					// For a real account, the member is swapped for the account's Gartevia identity
					// so the local unlink removes the identity actually stored on the feed.
					extraIdentity = storage.GetObjectByKey<Identity> (RawIdentity.Create (account.Account, RawIdentity.IdentityType.Gartevia).ToString ());
					// Removal is skipped silently when the target is the feed's owner and is not
					// this device's own account.
					if (storage.Messaging.Device.Account != account.Account && 
						feed.DecodedFeed.Account == account.Account)
					{
						// You can't delete 'me from a feed you don't own.
						return;
					}
					Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread (storage, commit,
						new LDRemoveMemberRequest () {
							Feed = feed.DecodedFeed,
							Member = account.Account
						}, feed.DecodedFeed
					);
				} else {
					Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread (storage, commit,
						new LDRemovePendingInvitationRequest () {
							Feed = feed.DecodedFeed,
							IdentityHash = LDIdentityHash.Create (extraIdentity.ParsedPrincipal),
						}, feed.DecodedFeed
					);
				}
				// We can't use the generic "remove identity from feed" methods because this is a request to "remove identity from feed ON ALL DEVICES". We don't actually want the feed list to change until the request returns.
				if (storage.App.RemoveIdentityFromFeed (extraIdentity, feed)) {
					App.AppPipelineProvider.Instance.EventCoordinator.QueueFeedMembershipChangedEvent (storage.GetObjectByKey<FeedMember> (new FeedMember { FeedId = feed.Id, IdentityId = extraIdentity.Id }.IdentityFeed));
					UpdateFeedAutoProperties (storage, feed, extraIdentity);
				}
			});
		}

		public static bool IsPlaygroundFeed (string feedIdentifier)
		{
			var feed = LDFeed.Decode (feedIdentifier);
			return CommonUtils.ByteArraysEqual (feed.Key, ActionUtility.PLAYGROUND_RAW);
		}

		private static int DefaultImageCode (string feedIdentifier)
		{
			// A null identifier gets picture 0. Otherwise the code is |hash| mod 5, so a hash of
			// -7 gives 2, always in 0 to 4.
			return (feedIdentifier == null) ? 0 : (Math.Abs (CommonUtils.SafeHashCode (feedIdentifier)) % 5);
		}

		public static string DefaultFeedImage (string feedIdentifier)
		{
			// A malformed identifier that LDFeed.Decode cannot parse falls through to the hashed
			// picture instead of throwing.
			try {
				if (IsPlaygroundFeed (feedIdentifier)) {
					return "Shared/DefaultFeedIcons/playground_default_icon.jpg";
				}
			} catch (Exception) {}
			return String.Format ("Shared/DefaultFeedIcons/{0}.jpg", DefaultImageCode (feedIdentifier));
		}

		static readonly Dictionary<int, byte[]> _DefaultImageHashes = new Dictionary<int, byte[]> (5);

		public static byte[] DefaultFeedImageHash (string feedIdentifier)
		{
			// Reaching storage before the database task has finished can deadlock, so callers must
			// cope with a null hash until then.
			if (!DatabaseCreationTask.IsCompleted) {
				Logger.WriteLine ("Deadlock prevention... returning null default feed hash.");
				return null;
			}
			lock (_DefaultImageHashes) {
				var key = DefaultImageCode (feedIdentifier);
				// The cache is keyed by the image code (0 to 4), not by feed, so every feed that
				// maps to the same picture shares one hash.
				if (_DefaultImageHashes.ContainsKey (key))
					return _DefaultImageHashes [key];

				// The blob is saved and hashed here and then resized and saved again, but the hash
				// cached and returned comes from a third save of the raw asset stream.
				var rawHashHmm = DefaultFeedImage (feedIdentifier);
				var hash = AppSupport.Shared.SaveAndHashBlob (PlatformUtils.GetAssetStream (rawHashHmm));

				ImageReference tsImage = PlatformUtils.ResizeImage (new Uri (String.Format ("file://{0}", GarteviaBlobProcessor.LocalPathForBlob (hash, BlobFilter.None))), 640, true, true);
				hash = AppSupport.Shared.SaveAndHashBlob (tsImage.Image);

				var localHash = AppSupport.Shared.SaveAndHashBlob (PlatformUtils.GetAssetStream (rawHashHmm));
				_DefaultImageHashes [key] = localHash;
				return localHash;
			}
		}

		public static void UpdateFeedAutoProperties (AppModel.AppStorageContext storage, Feed feed, Identity person = null)
		{
			GarteviaMessageProcessor.CheckProcessorThread (storage);

			if (!feed.IsControl) {
				// The queries below read the members from the database: the batch's changes (a
				// member it added) are written first.
				storage.FlushChanges ();
				feed.MemberCount = storage.App.IdentitiesForFeed (feed).Count;
				storage.UpdateObject (feed);
				if (string.IsNullOrEmpty (feed.SpecifiedName)) {
					// The idea being if the name specified is YOU for a 1:1 conversation, and your name's not filled in yet, we'll skip short-circuit.
					if (person == null || !string.IsNullOrEmpty (person.Name)) {
						feed.Name = ActionUtility.GenerateNameForFeed (storage, feed);
						storage.UpdateObject (feed);
					}
				}

				if (feed.SpecifiedThumbnail == null) {
					feed.ThumbnailHash = ActionUtility.GenerateThumbnailHashForFeed (storage, feed);
					storage.UpdateObject (feed);
				}
				App.AppPipelineProvider.Instance.EventCoordinator.QueueFeedChangedEvent (feed);
			}
		}

		/// <summary>
		/// Marks a feed as read by this device at the specified time ourselves, and notifies everyone else. Use this one when marking a feed as read from within a subsytem (e.g. as viewing a feed).
		/// </summary>
		public static async Task<bool> MarkFeedRead (long feedId, long readTime, bool safelyMarkRenderables = false)
		{
			bool setUnread = false;
			// setUnread is captured from the processor action and read only after the await
			// completes.
			await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((storage, commit) => {
				var feed = storage.GetObjectById<Feed> (feedId);
				if (feed == null) {
					return;
				}
				if (safelyMarkRenderables) {
					if (feed.RenderableTime != null) {
						// When the flag is set, the read time is capped at the feed's renderable
						// time, so items that are not yet shown stay unread.
						readTime = Math.Min (readTime, feed.RenderableTime.Value);
					}
				}
				// Only a read time newer than the stored one, or than the install time when none
				// is stored, is announced to other devices. The unread count is reset below either
				// way.
				if (readTime > (feed.LastReadTime ?? AppSupport.InitialInstall)) {
					var lastRead = Sendable<ILastReadObj>.Create ();
					lastRead.ExplicitId = Encoding.UTF8.GetBytes (storage.Messaging.Device.Account);
					lastRead.Obj.LastReadTime = readTime;
					// If this transaction gonna succeed at all it'll succeed by this point.
					commit.ContinueWith (t => { ExceptionSupport.IgnoreExceptions (lastRead.SendToFeedAsync (feedId), true); });
				}

				setUnread = ((AppModel.AppStorageContext)storage).App.ResetUnreadCount (feedId, readTime);
			});
			return setUnread;
		}

		/// <summary>
		/// Creates a LDFeed identifier given a list of recipients. Recipients are sorted by their account (the top level identifier that refers to a human). This makes it possible to handle the case where we may be iterating over identities or accounts and not get the same key.
		/// </summary>
		/// <returns>The canonical feed identifier from identities.</returns>
		public static LDFeed MakeCanonicalFeedKey (YeouijuStorageContext storage, LDIdentity sender, List<LDIdentity> recipients, string feedKind)
		{
			// The sender comes first with room for every recipient. If any identity has no stored
			// Identity or MAccount, the whole key is abandoned with null rather than built from
			// the accounts that did resolve.
			var accounts = new List<string> (recipients.Count + 1);
			var senderAccount = AccountForLdIdentity (storage, sender);
			if (senderAccount == null)
				return null;
			accounts.Add (senderAccount);
			foreach (var recipient in recipients) {
				var account = AccountForLdIdentity (storage, recipient);
				if (account == null) {
					return null;
				}
				accounts.Add (account);
			}
			return MakeCanonicalFeedKey (accounts, feedKind);
		}

		public static byte[] MakeDirectMessagingMeta (LDIdentity sender, List<LDIdentity> recipients)
		{
			var meta = new DirectMessagingMeta () {
				Sender = sender.ToRawIdentity ().ToString (),
				Recipients = recipients.Select (x => x.ToRawIdentity ().ToString ()).ToList ()
			};
			return Encoding.UTF8.GetBytes (JsonUtils.SerializeObject (meta));
		}

		static string AccountForLdIdentity (YeouijuStorageContext storage, LDIdentity ldIdentity)
		{
			var identity = storage.GetObjectByKey<Identity> (ldIdentity.ToRawIdentity ().ToString ());
			if (identity != null) {
				var account = storage.GetObjectById<MAccount> (identity.AccountId);
				if (account != null) {
					return account.Account;
				}
			}
			return null;
		}
		
		/// <summary>
		/// This function takes a list of identities and produces a feed identifier. Its a convenience function for creating a canonical list of participants to index chats with.
		/// </summary>
		/// <returns>The canonical feed key.</returns>
		/// <param name="accounts">Accounts.</param>
		public static LDFeed MakeCanonicalFeedKey (List<string> accounts, string feedKind)
		{
			//We canonicalize a list of accounts by hashing their sorted bytes and using that as a key.
			accounts.Sort ();
			byte[] ret;
			using (MD5 md5 = MD5.Create ()) {
				// Convert the strings to bytes

				var buff = new byte[0];

				// Every account but the last is fed through TransformBlock and the last closes the
				// hash, so an empty list throws at accounts.Last() rather than hashing nothing.
				// The strings are hashed back to back with no separator, so ["ab","c"] and
				// ["a","bc"] give the same key.
				for (var i = 0; i < accounts.Count - 1; ++i) {
					buff = Encoding.UTF8.GetBytes (accounts [i]);
					md5.TransformBlock (buff, 0, buff.Length, buff, 0);
				}
				buff = Encoding.UTF8.GetBytes (accounts.Last ());
				md5.TransformFinalBlock (buff, 0, buff.Length);
				ret = md5.Hash;
			} // using
			// After the sort, Account is the lexicographically smallest participant, which may not
			// be the sender.
			return new LDFeed () {
				Account = accounts[0],
				Key = ret,
				Kind = feedKind
			};
		}

		/// <summary>
		/// Is this my MESSAGE_ME feed
		/// </summary>
		public static bool IsMeFeed(string account, LDFeed feed)
		{
			return (account == feed.Account) && (feed.Kind == "c") && CommonUtils.ByteArraysEqual (feed.Key, LDFeed.ME);
		}

		/// <summary>
		/// Is this my FEATURES feed
		/// </summary>
		public static bool IsFeaturesFeed(string account, LDFeed feed)
		{
			return (account == feed.Account) && (feed.Kind == "c") && CommonUtils.ByteArraysEqual (feed.Key, LDFeed.FEATURES);
		}
	}
}
