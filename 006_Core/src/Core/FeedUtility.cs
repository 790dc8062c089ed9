/*
 * Turns a list of identities and raw identity URIs into a chat feed, and manages who belongs to a
 * feed. GetOrCreateChatWithIdentities resolves the URIs against storage and adds unknown ones as
 * contacts. It then extends a given feed, reuses a matching one, or creates a new one, and in the
 * extend and create cases it hands the identities to AddIdentitiesToFeed. That method either
 * records membership locally for lazily created feeds or posts a batch of access-list additions as
 * a control message. RemoveMemberFromFeed posts the matching removals, and IsPlaygroundFeed
 * inspects a feed identifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Messaging;
using Core.Protocol;
using Core.QuadeliaModel;

namespace Core
{
	public static class FeedUtility
	{
		/// <summary>
		/// Null lists are replaced with empty ones. A non-null caller list of identities is
		/// appended to in place, so the caller sees the resolved recruits added. An existingFeed
		/// takes precedence over reuse. A reuse lookup that finds nothing falls through to creating
		/// a new feed.
		/// </summary>
		public static async Task<Feed> GetOrCreateChatWithIdentities (List<Identity> identities, List<String> recruits = null, bool reuse = false, Feed existingFeed = null)
		{
            identities = identities ?? new List<Identity>();
            recruits = recruits ?? new List<string> ();

			var newRecruits = new Dictionary<IdentityApp, String> ();

			var storage = App.Shared.Storage;
			lock (storage)
			{
				// Each URI's IdentityApp string form is the storage key. Known identities go
				// straight into the list and unknown ones are queued as new contacts. A URI that
				// fails to parse, or repeats a key already queued (Dictionary.Add throws), is
				// logged and skipped.
				foreach (var recruitURI in recruits) {
					try {
						var recruit = new IdentityApp (RawIdentity.Create (recruitURI, RawIdentity.IdentityType.Unknown), String.Empty);

						var ident = storage.GetObjectByKey<Identity> (recruit.ToString ());
						if (ident == null) {
							newRecruits.Add (recruit, recruitURI);
						} else {
							identities.Add (ident);
						}
					} catch (Exception ex) {
						Logger.WriteLine ("Failed to add identity {0}:{1}", recruitURI, ex);
					}
				}
			}

			// Only after AddContactsAsync completes are the new recruits looked up again under the
			// storage lock. Any that still cannot be found are logged and left out of the feed.
			if (newRecruits.Count > 0) {
				var t = ActionUtility.AddContactsAsync (newRecruits, false, DisplayIdentityType.ExplicitShow);
				await t;

				//Pop these contacts back into the recruits so subsequent queries can work their magic
				await Task.Run (() => {
					lock (storage) {
						foreach(var recruit in newRecruits.Keys) {
							var recruit_identity = storage.Locked<Identity, AppModel.AppStorageContext>((sc) => sc.GetObjectByKey<Identity>(recruit.ToString()));
							if (recruit_identity == null) {
								Logger.WriteLine("Could not find recently inserted contact {0}!", recruit);
							} else {
								identities.Add (recruit_identity);
							}
						}
					}
				});
			}

			// When extending a given feed, the identities are added and that same feed is returned
			// without any reuse lookup.
			if (existingFeed != null) {
				//Message all users that we added to the chat

				await AddIdentitiesToFeed (existingFeed, identities);


				return existingFeed;
			}

			if (reuse) {
				//Now find the best existing chat
				var selectedFeed = await ActionUtility.GetFeedForIdentities (identities);

				if (selectedFeed != null) {
					return selectedFeed;
				}
			}

			//Is there no chat with this person in it? Create one
			var newFeed = await ActionUtility.CreateFeedAsync ();
			await AddIdentitiesToFeed (newFeed, identities);

			return newFeed;
		}

        /// <summary>
        /// The list is rewritten by ReplaceWithElvoraIds before duplicates are removed by
        /// Identity's own equality. The feed's state supplies the default identity, which acts as
        /// sender and requester below. Both lookups expect the objects to exist.
        /// </summary>
        public static async Task AddIdentitiesToFeed(Feed targetFeed, List<Identity> contacts)
        {
            //flatten/distinct the identities to make sure that we don't attempt to add the same person twice
            AppSupport.Shared.ReplaceWithElvoraIds (contacts);
			contacts = contacts.Distinct().ToList();
			
			var feed_state = App.Shared.Storage.Locked<MFeedState, AppModel.AppStorageContext> (sc => sc.GetObjectByKey<MFeedState> (targetFeed.Identifier));
			var default_ident = App.Shared.Storage.Locked<Identity, AppModel.AppStorageContext>((sc) => sc.GetObjectByKey<Identity>(feed_state.DefaultIdentity));

            // A lazily created feed gets no server call. Each contact is added locally, a
            // ":membership" record is queued for processing, and the work is handed to
            // ProcessAction without being awaited.
            if (targetFeed.LazyCreate)
            {
                // private chats or groups that have not been materialized to have anything in them yet

			    Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction(
					(YeouijuStorageContext procStorage, Task commit) => {
				    	var storage = (AppModel.AppStorageContext)procStorage;

						foreach (var contact in contacts) {
							storage.App.AddIdentityToFeed (contact, targetFeed);

							// The record carries the default identity as sender and the contact as
							// the added member. UniversalId is 32 bytes filled with random data
							// before serialization and also passed as the processing key.
							var m = new InFlightObj ();

							var po = new YJPersistedObjectData ();
							po.Type = ":membership";
							po.Sender = default_ident.Principal;
							po.Feed = targetFeed.Identifier;
							po.Slot = -1;
							po.Page = "-";

							m.SenderName = default_ident.Name;
							m.SenderThumbnailHash = default_ident.ThumbnailHash;
							m.Timestamp = CommonUtils.CurrentTimeMillis ();
							m.ServerTimestamp = CommonUtils.CurrentTimeMillis ();
							m.UniversalId = new byte[32];

							m.Name = contact.Name;
							m.Principal = contact.Principal;
							m.HasApp = contact.HasApp;
							m.AddedPermissions = new[] { String.Empty };

							CommonUtils.RNGCryptoServiceProvider.GetBytes (m.UniversalId);
							po.Message = Encoding.UTF8.GetBytes (JsonUtils.SerializeObject (m, false));
							ExceptionSupport.DieOnException (Pipeline.SharedInstance.Client.MessageProcessor.AddMessageNeedingProcessing (po, m.UniversalId));
						}

						// The feed is re-read by Id inside the processing context before it is
						// updated. Its name is regenerated only when no name was specified.
						var feed = storage.GetObjectById<Feed> (targetFeed.Id);
						if (feed.SpecifiedName == null) {
							feed.Name = ActionUtility.GenerateNameForFeed (storage, feed);
						}
						storage.UpdateObject (feed);

        			});

                return;
            }

            // For materialized feeds, one access-list request is built while the processing action
            // runs and is sent after it completes.
            var acl_request = new YJACLUpdateRequest();
            acl_request.Feed = targetFeed.Identifier;
            acl_request.Requester = default_ident.Principal;
            acl_request.Batch = new List<YJACLUpdateEntry>();

            var new_users_to_add = new HashSet<string>();
			
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync(
				(YeouijuStorageContext storage, Task commit) => {
					foreach (var contact in contacts) {
						// The default identity is skipped. Contacts that are neither owned nor
						// have the app are collected only for the tracking events further down.
						if (contact.Principal == default_ident.Principal)
							continue;

						if (!contact.Owned && !contact.HasApp)
						{
							new_users_to_add.Add(contact.Principal);
						}

						//Mark this identity as display=show
						//Display = ImplicitShow means that whenever we send a message, randomly join the feed
						var identity = storage.GetObjectById<Identity>(contact.Id);
						var changed = false;
						// Display is promoted to ImplicitShow only from Unknown or ImplicitHide,
						// and other values are kept. An identity without the app gets a
						// pending-invite flag. The identity is saved only when one of these
						// changed.
						if (identity.Display == DisplayIdentityType.Unknown || identity.Display == DisplayIdentityType.ImplicitHide)
						{
							identity.Display = DisplayIdentityType.ImplicitShow;
							changed = true;
						}
						if (!identity.HasApp)
						{
							changed = true;
							identity.HasPendingInvite = true;
						}
						if (changed)
							storage.UpdateObject(identity);

						//This will add the badge counter
						BadgeManager.Instance.AddFeedMember(contact.Id);

						// Every contact gets three Add entries, one per access level, so two
						// contacts produce a batch of six.
						var administrator = new YJACLUpdateEntry() { Op = "Add", Access = "Administrator", Identity = contact.Principal, Name = identity.Name };
						var publisher = new YJACLUpdateEntry() { Op = "Add", Access = "Publisher", Identity = contact.Principal, Name = identity.Name };
						var subscriber = new YJACLUpdateEntry() { Op = "Add", Access = "Subscriber", Identity = contact.Principal, Name = identity.Name };

						acl_request.Batch.Add(administrator);
						acl_request.Batch.Add(publisher);
						acl_request.Batch.Add(subscriber);
					}

				});
            acl_request.AutoInvite = true;
            // With several contacts the message stays generic. With exactly one, it names
            // contacts[0], falling back to a generic label or the raw identity value from its
            // principal. If that parse fails, the name stays null.
            var blocked_message = Vernacular.Catalog.GetString ("Some people were blocked from being added to this chat room.");
            if (contacts.Count == 1) {
                // If this is a single contact, fill in their actual name in the message (and don't show the list afterwards)
                string thisName = contacts[0].Name;
                if (thisName == null) {
                    // Blank name, maybe this is a Facebook identity, we can use something generic maybe
                    try {
                        var thisIdent = IdentityApp.Parse (contacts [0].Principal);
                        if (thisIdent.Identity.Type == RawIdentity.IdentityType.Facebook) {
                            thisName = Vernacular.Catalog.GetString ("Facebook User");
                        } else {
                            thisName = thisIdent.Identity.Value;
                        }
                    } catch (Exception) {
                        // Nothing, keep thisName above to null
                    }
                }
                blocked_message = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("{0} has blocked you and could not be added to the chat.", "https://translations.example/translation/2014_June_V1/AddFeedMemberHtmlProvider_1173.jpg"), thisName);
            }
            
            // One invitation event is recorded per collected principal, labelled with its identity
            // type.
            foreach(var user_added in new_users_to_add) {
		        GA.TrackEvent(GA.Category.Invitation, GA.Action.ImplicitAdd, IdentityApp.Parse(user_added).Identity.Type.ToString());
            }
            // Send failures are logged and not rethrown, so callers treat the add as complete.
            try {
				await Pipeline.SharedInstance.Client.MessageSender.SendControlMessage("/a/api/0/access", "POST", acl_request, blocked_message);
			} catch (Exception ex) {
				Logger.WriteLine("error: {0}", ex);
			}
		}

        /// <summary>
        /// The first owned identity of the feed acts as requester. Without one, nothing is sent.
        /// </summary>
        public static void RemoveMemberFromFeed(AppModel.AppStorageContext storage, Feed feed, long feedMemberId)
        {
            Identity ownedIdentity;
            Identity identity;

			lock (storage) {
				ownedIdentity = storage.App.OwnedIdentitiesForFeed (feed.Id).FirstOrDefault ();
				identity = storage.GetObjectById<Identity> (feedMemberId);
			}

			if (ownedIdentity == null)
				return;

			// The three Remove entries mirror the three access levels granted when a member is
			// added.
			var acl_request = new YJACLUpdateRequest {
				Feed = feed.Identifier,
				Requester = ownedIdentity.Principal,
				Batch = new List<YJACLUpdateEntry> {
					new YJACLUpdateEntry { Op = "Remove", Access = "Administrator", Identity = identity.Principal },
					new YJACLUpdateEntry { Op = "Remove", Access = "Publisher", Identity = identity.Principal },
					new YJACLUpdateEntry { Op = "Remove", Access = "Subscriber", Identity = identity.Principal }
				}
			};

			ExceptionSupport.DieOnException (Pipeline.SharedInstance.Client.MessageSender.SendControlMessage ("/a/api/0/access", "POST", acl_request));

        }

        /// <summary>
        /// The identifier is parsed as a JSON array and its third element is compared with
        /// B64_playground. Invalid JSON, fewer than three elements, or a non-string element throws
        /// inside the try, so the method returns false; for example, a two-element array gives
        /// false.
        /// </summary>
        public static bool IsPlaygroundFeed(string feedIdentifier)
        {
            try
            {
                var parts = JsonUtils.DeserializeObject<List<object>>(feedIdentifier);
                if ((string)parts[2] == ActionUtility.B64_playground)
                {
                    return true;
                }
            }
            catch (Exception)
            { }
            return false;
        }
	}
}
