/*
 * Turns user actions on chats (feeds), contacts and the profile into local storage changes plus
 * control messages to the service. Most mutations run inside a MessageProcessor action that
 * receives a storage context and a commit task. Objects are inserted or updated there, and
 * SendControlMessageFromProcessor ties the outgoing POST to that same commit, while plain
 * SendControlMessage sends on its own. Lazily created feeds are finalized through
 * FinalizeLazyCreateFeedAsync before a name, picture or mute change is applied. Several methods
 * return a TaskCompletionSource task that is resolved from a commit or send continuation.
 * Membership changes are ACL batches with Administrator, Publisher and Subscriber entries for each
 * identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Text;
using Xamarin.Media;

using Core.App;
using Core.AppModel;
using Core.Html;
using Core.Messaging;
using Core.Protocol;
using Core.QuadeliaModel;

namespace Core
{
    /// <summary>
    /// Action utility.
    /// </summary>
    public static partial class ActionUtility
    {
        /// <summary>
        /// Selects which sharing-link endpoint GetFeedSharingLinkAsync posts to: Feed maps to the
        /// public join link and Gallery to the public album link.
        /// </summary>
        public enum FeedSharingLinkType {
            Feed,
            Gallery,
        }

        /// <summary>
        /// Used by CreatePlayground as the explicit feed-key name. Because the key is built from
        /// the default principal plus this fixed value, every call for the same default identity
        /// targets the same playground feed.
        /// </summary>
        public static string B64_playground = "cGxheWdyb3VuZA==";

        /// <summary>
        /// Sends the sticker to a per-user control feed. The feed key is derived from the default
        /// principal and a fixed collection name, CreateFeedWithKeyAsync makes sure the feed
        /// exists, and the continuation sends the sticker object to it. The method returns at once
        /// without waiting, and failures in feed creation or sending go to IgnoreExceptions, so the
        /// caller gets no signal.
        /// </summary>
        public static void SaveSticker (YJLibraryImage sticker)
        {
            // The default identity is read under the storage lock before the action is queued, so
            // the lambda works with a value that was captured beforehand.
            var defaultIdent = App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity);
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((storage, commit) => {
                var feedKey = TypedFeedKey.GenerateControlFeedKey (defaultIdent.Principal, "stickercollection");
                // If feed creation faulted, t.Result rethrows inside the continuation, and that
                // continuation's task is handed to IgnoreExceptions together with the inner send.
                ExceptionSupport.IgnoreExceptions (CreateFeedWithKeyAsync((AppModel.AppStorageContext) storage, defaultIdent, feedKey).ContinueWith (t => {
                    var feed = t.Result;
                    var s = Sendable<Model.IStickerObj>.Create(sticker);
                    ExceptionSupport.IgnoreExceptions (s.SendToFeedAsync(feed.Id), true);
                }), true);
            });
        }

        /// <summary>
        /// Does nothing unless the stored unseen-notification count is above zero. Otherwise it
        /// sends a notification-read object stamped with the current time in milliseconds to an
        /// explicit-key feed of the default principal. It creates that feed first if needed, in the
        /// same way SaveSticker does.
        /// </summary>
        public static void SyncNotificationReadState()
        {
            // The count and the default identity are read in two separate locked reads, so each
            // read holds the lock only briefly.
            var unseen = App.Shared.Storage.Locked (sc => sc.App.TotalUnseenNotification);
            if (unseen > 0) {
                var defaultIdent = App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity);
                Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((storage, commit) => {
                    // The key name is a fixed encoded constant, so every call for a given
                    // principal resolves to the same feed.
                    var feedKey = TypedFeedKey.Explicit (defaultIdent.Principal, "ZmF2b3JpdGV0aGluZ3M=");
                    ExceptionSupport.IgnoreExceptions (CreateFeedWithKeyAsync((AppModel.AppStorageContext) storage, defaultIdent, feedKey).ContinueWith (t => {
                        var feed = t.Result;
                        var s = Sendable<Model.INotificationReadObj>.Create();
                        s.Obj.LastReadTime = CommonUtils.CurrentTimeMillis();
                        ExceptionSupport.IgnoreExceptions (s.SendToFeedAsync(feed.Id), true);
                    }), true);
                });
            }
        }

        /// <summary>
        /// The local favorite change is delegated to FavoriteThingsProcessor inside the processor
        /// action. The POST to feed/favorite is then tied to the same commit. Awaiting the method
        /// waits only for ProcessActionAsync to finish.
        /// </summary>
        public static async Task SetFavoriteFeed (string feedKey, bool favorite)
        {
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((YeouijuStorageContext storage, Task commit) => {
                FavoriteThingsProcessor.Instance.SetFavoriteFeedFromProcessor((AppModel.AppStorageContext) storage, commit, feedKey, favorite);

                var fvr = new YJFeedFavoriteUpdateRequest () {
                    Feed = feedKey,
                    IsFavorite = favorite,
                };
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor(storage, commit, "/a/api/0/feed/favorite", "POST", fvr);
            });
        }

        /// <summary>
        /// Marks the person a favorite, or no longer one: their stored identity and the favorites
        /// list here, and the service in the same action (as SetFavoriteFeed does for a feed).
        /// </summary>
        public static async Task SetFavoriteIdentity (Model.Identity identity, bool favorite)
        {
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((YeouijuStorageContext storage, Task commit) => {
                // The identity is re-read by Id inside the action, so the update applies to the
                // stored row and not to the caller's copy. If the row no longer exists, nothing is
                // changed or sent.
                var stored = storage.GetObjectById<Model.Identity> (identity.Id);
                if (stored == null)
                    return;
                stored.Favorite = favorite;
                storage.UpdateObject (stored);

                // The FavoriteIdentity row is keyed by the identity Id. It is inserted only when
                // missing and deleted only when present, so repeating a call with the same flag
                // leaves the local rows as they are.
                var favoriteIdentity = storage.GetObjectByKey<FavoriteIdentity> (stored.Id);
                if (favorite && favoriteIdentity == null)
                    storage.InsertObject (new FavoriteIdentity () { IdentityId = stored.Id });
                else if (!favorite && favoriteIdentity != null)
                    storage.DeleteObject (favoriteIdentity);

                // The service request carries the identity's principal string, not the local row
                // Id.
                var req = new YJIdentityFavoriteUpdateRequest () {
                    Identity = stored.Principal,
                    IsFavorite = favorite,
                };
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor(storage, commit, "/a/api/0/identity/favorite", "POST", req);
                // With OnlyOnRanToCompletion, the favorites-changed notification fires only when
                // the commit succeeds. A faulted or canceled commit raises no event.
                commit.ContinueWith (t => AppPipelineProvider.Instance.EventCoordinator.NotifyFavoritesChanged (), TaskContinuationOptions.OnlyOnRanToCompletion);
            });
        }

        /// <summary>
        /// Updates the user's own identity with a new name and/or picture and posts a profile
        /// update. The picture is given as a blob hash, and its bytes are read from the local blob
        /// path. When there is neither a usable name nor a hash, the method returns an already
        /// completed task and nothing is queued.
        /// </summary>
        public static Task ChangeProfile (string name, byte[] hash)
        {
            // A blank or whitespace-only name counts as no name. For example, "  " with a hash
            // becomes a picture-only change.
            if (String.IsNullOrWhiteSpace (name))
                name = null;

            if (name == null && hash == null)
                return Task.CompletedTask;

            GarteviaClient client = Pipeline.SharedInstance.Client;
            return client.MessageProcessor.ProcessActionAsync ((storage, commit) => {
                var accounts = storage.Messaging.UncachedOwnedIdentities;

                // Any failure while reading the blob file is logged, and the hash is cleared. The
                // identity then gets no new thumbnail hash, thumb stays null, and the update
                // carries only the name.
                byte[] thumb = null;
                try {
                    if (hash != null) {
                        var path = GarteviaBlobProcessor.LocalPathForBlob (hash);
                        thumb = CommonUtils.ReadAsByteArray (new FileStream (path, FileMode.Open, FileAccess.Read, FileShare.Read));
                    }
                } catch (Exception ex) {
                    Logger.WriteLine ("Failed to read profile picture {0}", ex);
                    hash = null;
                }
                // The first uncached owned identity is the user's default one (an address of the
                // account; the chats list the account's own identity, named below too).
                var principal = accounts[0];
                // The name-present flag is passed as name != null. For a picture-only change, both
                // the name and that flag are null or false.
                var identity = ContactProcessor.AddOrUpdateIdentity (
                    storage as AppModel.AppStorageContext, commit, 
                    principal, name, hash, (name != null), JavaMilliTime.Now, null, false, true, true, null);
                
                // Reload (if important)
                var oldIdentity = storage.GetObjectByKey<Identity> (principal);

                // Update
                storage.UpdateObject (identity);
                // When the device has an account, the account principal's identity receives the
                // same name and picture, with the same flags.
                if (storage.Messaging.Device.Account != null)
                    ContactProcessor.AddOrUpdateIdentity (storage as AppModel.AppStorageContext, commit,
                        storage.Messaging.Device.AccountPrincipal, name, hash, (name != null), JavaMilliTime.Now, null, false, true, true, null);

                // Name or Thumbnail may be null. A picture-only change sends Name as null, and a
                // name-only change sends Thumbnail as null.
                var update = new YJProfileUpdate () {
                    Requester = principal,
                    Name = name,
                    Thumbnail = thumb,
                };
                // The POST is tied to this action's commit, like the identity updates above.
                client.MessageSender.SendControlMessageFromProcessor(storage, commit, "/a/api/0/profile/update", "POST", update);
            });
        }

        /// <summary>
        /// Takes a photo and returns the bytes from SaveAndHashBlob through a TaskCompletionSource.
        /// A successful photo is resized when longEdge is positive and then saved and hashed. A
        /// failed or canceled photo cancels the task. With no camera, a dialog is shown first and
        /// the task is canceled after the dialog's task ends.
        /// </summary>
        public static Task<byte[]> CaptureProfilePictureFromCamera(IContextProvider context, int longEdge, bool square)
        {
            var mp = context.GetMediaPicker();
            var completion = new TaskCompletionSource<byte []> ();

            // The two continuations use opposite conditions (OnlyOnRanToCompletion and
            // NotOnRanToCompletion), so exactly one of them runs and the completion source is set
            // only once.
            if (mp.IsCameraAvailable) {
                var photoTask = mp.TakePhotoAsync (new StoreCameraMediaOptions {
                    Name = "capture.jpg",
                });
                ExceptionSupport.DieOnException (photoTask.ContinueWith(t => {
                    using (var file = t.Result) {
                        var uri = new Uri (String.Format ("file://{0}", file.Path));

                        Stream stream;
                        // A longEdge of zero or less skips resizing and reads the raw file.
                        // Otherwise ResizeImage scales the image to that long edge, cropping to a
                        // square when square is true.
                        if (longEdge > 0) {
                            var result = PlatformUtils.ResizeImage (uri, longEdge, square);
                            stream = result.Image;
                        } else {
                            stream = new FileStream (file.Path, FileMode.Open, FileAccess.Read);
                        }

                        var data = AppSupport.Shared.SaveAndHashBlob (stream);
                        completion.SetResult (data);
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion));
                // A faulted or canceled photo task turns into a cancellation, so callers see a
                // canceled task rather than the original exception.
                ExceptionSupport.DieOnException (photoTask.ContinueWith(t => {
                    completion.SetCanceled ();
                }, TaskContinuationOptions.NotOnRanToCompletion));
            } else {
                var title = Vernacular.Catalog.GetString ("Camera not available");
                var message = Vernacular.Catalog.GetString ("Sorry, there's no camera available on your device.");
                // The continuation has no options, so the task is canceled whether the dialog
                // completed, faulted or was canceled.
                ExceptionSupport.DieOnException (new PlatformBinding<IContextProvider> (context).ConfirmationDialog (title, message)
                    .ContinueWith (t2 => {
                        completion.SetCanceled ();
                    }));
            }

            return completion.Task;
        }

        /// <summary>
        /// Same resize-and-hash pipeline as the camera path, but it chains directly on the pick
        /// task. With OnlyOnRanToCompletion, a failed or canceled pick leaves the returned task
        /// canceled.
        /// </summary>
        public static Task<byte[]> CaptureProfilePictureFromLibrary(IContextProvider context, int longEdge, bool square)
        {
            var mp = context.GetMediaPicker();
            return mp.PickPhotoAsync ().ContinueWith<byte[]> (t => {
                using (var file = t.Result) {
                    var uri = new Uri(String.Format ("file://{0}", file.Path));

                    Stream stream;
                    if (longEdge > 0) {
                        var result = PlatformUtils.ResizeImage (uri, longEdge, square);
                        stream = result.Image;
                    } else {
                        stream = new FileStream (file.Path, FileMode.Open, FileAccess.Read);
                    }

                    var data = AppSupport.Shared.SaveAndHashBlob (stream);
                    return data;
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Builds a display name from the first words of the members' names. Owned identities are
        /// skipped unless includeOwned is set, as are expired memberships, empty names and repeated
        /// first names. It must run on the processor thread. Zero names give the localized "You",
        /// one gives "Ann", two give "Ann &amp; Bob", and four give "Ann, Bob, Cy &amp; Dee".
        /// </summary>
        public static string GenerateNameForFeed (AppModel.AppStorageContext storage, Feed feed, bool includeOwned = false)
        {
            if (feed == null)
                return Vernacular.Catalog.GetString ("You");

            GarteviaMessageProcessor.CheckProcessorThread (storage);
            var identities = storage.App.IdentitiesForFeed (feed);
            var names = new List<string> (identities.Count);
            foreach (var ident in identities) {
                var identity = storage.GetObjectById<Identity> (ident.Id);
                if (identity.Owned && !includeOwned) {
                    continue;
                }
                // The FeedMember is built only to compute its IdentityFeed key, which is used to
                // look up the stored membership row.
                var fm = new FeedMember () {
                    FeedId = feed.Id,
                    IdentityId = identity.Id
                };
                FeedMember objectByKey;
                // The lookup and the expiry check run under the storage lock. A continue inside
                // the lock block releases the lock as it leaves the block.
                lock (storage) {
                    objectByKey = storage.GetObjectByKey<FeedMember>(fm.IdentityFeed);
                    if (objectByKey.Expired)
                        continue;
                }

                if (String.IsNullOrEmpty (identity.Name))
                    continue;
                var name = identity.Name;
                // Only the text before the first space is kept. For example, "Mary Ann Smith"
                // becomes "Mary".
                var space = name.IndexOf (' ');
                if (space != -1)
                    name = name.Substring (0, space);

                // Duplicates are judged on the truncated names, so "Alex Kim" and "Alex Roe" both
                // show up as a single "Alex".
                if (names.Contains (name))
                    continue;

                names.Add (name);
            }
            if (names.Count == 0)
                return Vernacular.Catalog.GetString ("You");
            if (names.Count == 1)
                return names[0];
            if (names.Count == 2)
                return String.Format ("{0} & {1}", names[0], names[1]);

            // Every name except the last is joined with ", ", and the last is added after " & ".
            // For example, A, B, C gives "A, B & C".
            var builder = new StringBuilder (names[0]);
            for (int i = 1; i < names.Count - 1; ++i)
                builder.Append (", ").Append (names[i]);
            builder.Append (" & ").Append (names[names.Count - 1]);
            return builder.ToString ();
        }

        /// <summary>
        /// Regenerates the names of unnamed feeds that contain the given identity, and regenerates
        /// their thumbnails where none was chosen. Control feeds are skipped. An error on one feed
        /// is logged and the loop moves on to the next, so a single bad feed does not stop the
        /// rest.
        /// </summary>
        public static void UpdateFeedNamesWithMember(Identity identity)
        {
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((pStorage, commit) => {
                var storage = (AppModel.AppStorageContext)pStorage;
                // The names are read from the database: the batch's changes (the member's new
                // name) are written first.
                storage.FlushChanges ();
                var feedsWithUnnamed = storage.App.GetUnnamedFeedsWithMember(identity);
                foreach (var feed in feedsWithUnnamed) {
                    try {
                        if (feed.IsControl) continue;
                        feed.Name = GenerateNameForFeed(storage, feed);
                        // A user-chosen thumbnail is kept. Otherwise the thumbnail is recomputed,
                        // and it can become null when the feed no longer has exactly one other
                        // member with a picture.
                        if (feed.SpecifiedThumbnail == null)
                            feed.ThumbnailHash = GenerateThumbnailHashForFeed(storage, feed);
                        storage.UpdateObject(feed);
                    } catch (Exception ex) {
                        Logger.WriteLine ("Error regenerating feed name! {0}", ex);
                    }
                }
            });
        }


        /// <summary>
        /// Implicitly generate the thumbnail for a feed based on its member(s). This implicit hashing operation
        /// will ignore owned members and only include singular ids (those not paired up with more members in that
        /// feed) that have a thumbnail attached.
        /// </summary>
        /// <returns>Inferred thumbnail hash.</returns>
        /// <param name="storage">Active store context</param>
        /// <param name="feed">Feed object</param>
        public static byte[] GenerateThumbnailHashForFeed(AppModel.AppStorageContext storage, Feed feed, bool preferLocal = false)
        {
            // Must run on the processor thread. The storage lock is still taken around the reads.
            GarteviaMessageProcessor.CheckProcessorThread (storage);
            
            List<Identity> identities;
            lock (storage) {
                // With preferLocal, the thumbnail of the feed owner's identity is returned if it
                // has one, without looking at the members.
                if(preferLocal) {
                    var ownerAppIdent = storage.Messaging.GetOwnerForFeed(feed.Identifier);
                    var ownerIdent = storage.GetObjectByKey<Identity>(ownerAppIdent);
                    if(ownerIdent.ThumbnailHash != null)
                        return ownerIdent.ThumbnailHash;
                }
                identities = storage.App.IdentitiesForFeed (feed);
            }
            
            // Every non-owned, non-expired member is counted, even one without a thumbnail. With
            // two such members, where only one has a picture, the count is 2 and the result is
            // null.
            int identityCount = 0;
            byte[] thumbnail = null;
            
            foreach (var identityRoot in identities) {
                // Ignore safely if owned
                if (identityRoot.Owned)
                    continue;
                
                lock (storage) {
                    var fm = new FeedMember () {
                        FeedId = feed.Id,
                        IdentityId = identityRoot.Id
                    };
                    var objectByKey = storage.GetObjectByKey<FeedMember> (fm.IdentityFeed);
                    if (objectByKey.Expired)
                        continue;
                }

                // When more than one member has a thumbnail, the last one wins, but only a count
                // of 1 lets it be returned.
                identityCount += 1;

                // Look for thumbnail
                if(identityRoot.ThumbnailHash != null)
                    thumbnail = identityRoot.ThumbnailHash;
            }
            
            // If there's only one actual friend identity...
            if (thumbnail != null && identityCount == 1) {
                return thumbnail;
            }
            
            return null;
        }

        /// <summary>
        /// Runs the lookup, and any auto-creation, as a task started from OSMTask.Factory.
        /// </summary>
        public static Task<Feed> GetFeedForIdentities (List<Identity> identities, bool autocreate = false)
        {
            return OSMTask.Factory.StartNew(() => {
                return InternalGetFeedForIdentities(identities, autocreate);
            });
        }

        /// <summary>
        /// Finds an existing feed whose non-owned members match the linking tokens of the given
        /// non-owned identities exactly. Owned members are allowed in the feed. Among the matches,
        /// the one with the latest RenderableTime wins. When nothing matches and autocreate is set,
        /// a new feed is created and the identities are added to it.
        /// </summary>
        private static Feed InternalGetFeedForIdentities (List<Identity> identities, bool autocreate) {
            Feed latest = null;
            var appTokens = new List<long> (identities.Count);
            var appIdentities = new List<Identity> (identities.Count);
            lock (App.Shared.Storage) {
                // Find distinct app tokens which correspond to identities
                foreach (var ident in identities) {
                    var realIdent = App.Shared.Storage.GetObjectById<Identity> (ident.Id);
                    if (!realIdent.Owned) {
                        appTokens.Add (realIdent.LinkingTokenId);
                        appIdentities.Add (realIdent);
                    }
                }
                // Identities that share a LinkingTokenId count as one person. If only owned
                // identities were given, the result is null, even with autocreate.
                appTokens = appTokens.Distinct ().ToList ();
                if (appTokens.Count == 0)
                    return null;

                // Find all identities of the first app
                var appToken = App.Shared.Storage.GetObjectById<IdentityLink> (appTokens[0]);
                // Candidate feeds are taken only from identities linked to the first token,
                // because any matching feed has to contain that person.
                foreach (var m in appToken.LinkedIdentities) {
                    var id = App.Shared.Storage.GetObjectByKey<Identity> (m);
                    var feedsWithId = App.Shared.Storage.App.ListFeedIdsForContact (id.Id);
                    // A single Feed object is reused with its Id changed, just to query the
                    // members of each candidate feed.
                    var f = new Feed ();
                    foreach (var f_id in feedsWithId) {
                        f.Id = f_id;
                        var feedIdentities = App.Shared.Storage.App.IdentitiesForFeed (f);
                        // Make sure the identities match
                        var complete = true;
                        // Each member whose token is in the list removes one occurrence of it, and
                        // a non-owned member with any other token rejects the feed. For example,
                        // with tokens {7,9}, members 7, 9 and an owned one match. Members 7, 9 and
                        // 12 are rejected, and member 7 alone leaves {9}, so it is rejected too.
                        var remainingAppTokens = new List<long> (appTokens);
                        foreach (var memberIdentity in feedIdentities) {
                            if (appTokens.Contains (memberIdentity.LinkingTokenId)) {
                                remainingAppTokens.Remove (memberIdentity.LinkingTokenId);
                            } else {
                                if (!memberIdentity.Owned) {
                                    complete = false;
                                    break;
                                }
                            }
                        }
                        // See if we checked off all the tokens
                        if (complete && remainingAppTokens.Count == 0) {
                            var fullFeed = AsReadFeed (App.Shared.Storage.GetObjectById<Model.Feed> (f_id));
                            // A feed with a RenderableTime beats one without, and between two
                            // timed feeds the later one wins. A candidate with a null time never
                            // replaces an earlier pick.
                            if (latest == null) {
                                latest = fullFeed;
                            } else if (latest.RenderableTime == null && fullFeed.RenderableTime != null) {
                                latest = fullFeed;
                            } else if (latest.RenderableTime != null && fullFeed.RenderableTime != null && fullFeed.RenderableTime > latest.RenderableTime) {
                                latest = fullFeed;
                            }
                        }
                    }
                }
            }

            // Auto-creation runs after the storage lock is released and blocks on feed creation
            // and then on adding members. Only the non-owned identities are added.
            if (latest == null) {
                if (autocreate) {
                    latest = CreateFeedAsync ().Result;
                    AddMembersToFeedAsync (latest, appIdentities.ToArray ()).Wait ();
                }
            }

            return latest;
        }

        /// <summary>
        /// Returns the latest direct chat with the person. If the person id is unknown, the failure
        /// is logged and the task completes with null. A chat that already exists, or autoCreate
        /// being false, gives a completed task. Otherwise a new direct feed is created.
        /// </summary>
        public static Task<Feed> GetDirectFeedAsync (long personId, bool autoCreate)
        {
            var person = App.Shared.Storage.Locked (sc => sc.GetObjectById<Identity> (personId));
            if (person == null) {
                Logger.WriteLine ("Failed to look up identity for id=" + personId + "!");
                // The completion source is used only to hand back an already completed task
                // holding null.
                var failComp = new TaskCompletionSource<Feed> ();
                failComp.SetResult (null);
                return failComp.Task;
            }

            var latestFeed = App.Shared.Storage.Locked (sc => sc.App.LatestChatWithIdentity (person));
            if (!autoCreate || latestFeed != null) {
                var comp = new TaskCompletionSource<Feed> ();
                comp.SetResult (latestFeed);
                return comp.Task;
            }

            return CreateDirectFeedAsync (personId);
        }

        /// <summary>
        /// The direct chat with the person, made in the current model where the chats live
        /// (CreateDirectFeedAsync(Model.Identity)).
        /// </summary>
        public static Task<Feed> CreateDirectFeedAsync (long personId)
        {
            var person = App.Shared.Storage.Locked (sc => sc.GetObjectById<Model.Identity> (personId));

            // The created model feed is converted with AsReadFeed. If creation faulted, t.Result
            // rethrows inside this continuation.
            return CreateDirectFeedAsync (person).ContinueWith (t => AsReadFeed (t.Result));
        }

        /// <summary>
        /// Sends an ACL request, on an OSMTask background task, that gives each identity all three
        /// roles in the feed. The requester is the user's default owned identity for the feed. The
        /// returned task finishes when the request has been handed to SendControlMessage, without
        /// waiting for that send to complete.
        /// </summary>
        public static Task AddMembersToFeedAsync (Feed feed, params Identity [] identities)
        {
            return OSMTask.Factory.StartNew(() => {
                var requester = App.Shared.Storage.Locked (sc => sc.App.DefaultOwnedIdentityForFeed (feed));
                var aclRq = new YJACLUpdateRequest () {
                    Feed = feed.Identifier,
                    Requester = requester.Principal,
                    Batch = new List<YJACLUpdateEntry> (),
                };
                var usernames = new HashSet<String>();

                foreach (var identity in identities) {
                    // Non-owned identities without the app are collected for tracking. The HashSet
                    // makes a principal that appears twice count once.
                    if (!identity.Owned && !identity.HasApp)
                        usernames.Add (identity.Principal);

                    var admin = new YJACLUpdateEntry () {
                        Op = "Add",
                        Access = "Administrator",
                        Identity = identity.Principal,
                        Name = identity.Name,
                    };
                    var publish = new YJACLUpdateEntry () {
                        Op = "Add",
                        Access = "Publisher",
                        Identity = identity.Principal,
                        Name = identity.Name
                    };
                    var sub = new YJACLUpdateEntry () {
                        Op = "Add",
                        Access = "Subscriber",
                        Identity = identity.Principal,
                        Name = identity.Name
                    };
                    aclRq.Batch.Add (admin);
                    aclRq.Batch.Add (publish);
                    aclRq.Batch.Add (sub);
                }

                var errorMsg = Vernacular.Catalog.GetString ("Some people were blocked from being added to this chat room.");
                // With exactly one identity, the error message names it. A missing name falls back
                // to a generic label for the Facebook identity type, or to the raw identity value.
                // If the principal cannot be parsed, the name stays null.
                if (identities.Length == 1) {
                    var name = identities [0].Name;
                    if (name == null) {
                        try {
                            var parsed = IdentityApp.Parse (identities[0].Principal);
                            if (parsed.Identity.Type == RawIdentity.IdentityType.Facebook) {
                                name = Vernacular.Catalog.GetString ("Facebook User");
                            } else {
                                name = parsed.Identity.Value;
                            }
                        } catch (Exception) {}
                    }
                    errorMsg = Vernacular.Catalog.Format (Vernacular.Catalog.GetString (
                        "{0} was blocked from being added to this chat room."), name);
                }

                foreach (var u in usernames) {
                    // One tracking event is recorded per distinct principal, labeled with the name
                    // of its identity type.
                    GA.TrackEvent (GA.Category.Invitation, GA.Action.ImplicitAdd, IdentityApp.Parse (u).Identity.Type.ToString ());
                }

                aclRq.AutoInvite = true;
                // The localized error message is handed to the sender together with the request,
                // and the send is not tied to any commit.
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessage ("/a/api/0/access", "POST", aclRq, errorMsg);
            });
        }

        /// <summary>
        /// A lazily created feed is finalized first. The continuation has no options, so the
        /// details are applied by feed id even if finalization failed.
        /// </summary>
        public static void SetFeedDetails (Feed feed, string name, byte[] profileHash)
        {
            if (feed.LazyCreate) {
                ExceptionSupport.DieOnException (FinalizeLazyCreateFeedAsync (feed.Id).ContinueWith (t1 => {
                    PrivateSetFeedDetails (feed.Id, name, profileHash);
                }));
            } else {
                PrivateSetFeedDetails (feed.Id, name, profileHash);
            }
        }

        /// <summary>
        /// Without a picture hash, only the name path runs, and it may regenerate the name. With a
        /// hash, the blob bytes are fetched first at the front of the queue. The processor action
        /// then stores the thumbnail, and the name unless it is null, and sends the details with
        /// the current name.
        /// </summary>
        private static void PrivateSetFeedDetails (long feedId, string feedName, byte[] profileHash)
        {
            if (profileHash == null) {
                PrivateSetFeedName (feedId, feedName);
            } else {
                ExceptionSupport.IgnoreExceptions (AppSupport.Shared.GetBlob (null, profileHash, frontOfQueue: true)
                    .ContinueWith (stream => {
                    // The continuation runs in every case, so it checks for a fault or
                    // cancellation itself before reading stream.Result.
                    if (stream.Exception != null || stream.IsCanceled) {
                        Logger.WriteLine ("Failed getting blob while setting feed details!");
                    } else {
                        Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((storage, commit) => {
                            var feed = storage.GetObjectById<Feed> (feedId);
                            var app = ((AppModel.AppStorageContext)storage).App;
                            var defaultIdent = app.DefaultOwnedIdentityForFeed (feed);
                            var requester = defaultIdent.Principal;
                            feed.ThumbnailHash = profileHash;
                            // A null feedName keeps the existing name, so a picture-only call
                            // still sends the current name.
                            feed.Name = feedName ?? feed.Name;
                            storage.UpdateObject (feed);
                            var details = new YJFeedDetailsUpdateRequest () {
                                Requester = requester,
                                Feed = feed.Identifier,
                                Name = feed.Name, // Always include name, for updated thumbnails
                                ThumbnailData = CommonUtils.ReadAsByteArray (stream.Result)
                            };
                            ExceptionSupport.DieOnException (Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (
                                storage, commit, "/a/api/0/update/details", "POST", details));
                        });
                    }
                }), true);
            }
        }

        /// <summary>
        /// The feed is read under the lock to check LazyCreate. A lazy feed is finalized before the
        /// picture is applied by id.
        /// </summary>
        public static void SetFeedPicture (long feedId, byte[] profileHash)
        {
            var feed = App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (feedId));
            if (feed.LazyCreate) {
                ExceptionSupport.DieOnException (FinalizeLazyCreateFeedAsync (feed.Id).ContinueWith (t1 => {
                    PrivateSetFeedPicture (feedId, profileHash);
                }));
            } else {
                PrivateSetFeedPicture (feedId, profileHash);
            }
        }

        /// <summary>
        /// Fetches the picture blob at the front of the queue, then stores its hash on the feed and
        /// posts the bytes. The request carries no name, and errors from the send are ignored
        /// rather than treated as fatal.
        /// </summary>
        private static void PrivateSetFeedPicture (long feedId, byte[] profileHash)
        {
            ExceptionSupport.DieOnException (AppSupport.Shared.GetBlob (null, profileHash, frontOfQueue: true)
                .ContinueWith (stream => {
                if (stream.Exception != null || stream.IsCanceled) {
                    Logger.WriteLine ("Failed getting blob while setting feed picture!");
                } else {    
                    Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((storage, commit) => {
                        var feed = storage.GetObjectById<Feed> (feedId);
                        var app = ((AppModel.AppStorageContext)storage).App;
                        var defaultIdent = app.DefaultOwnedIdentityForFeed (feed);
                        var requester = defaultIdent.Principal;
                        feed.ThumbnailHash = profileHash;
                        storage.UpdateObject (feed);
                        var details = new YJFeedDetailsUpdateRequest () {
                            Requester = requester,
                            Feed = feed.Identifier,
                            ThumbnailData = CommonUtils.ReadAsByteArray (stream.Result)
                        };

                        ExceptionSupport.IgnoreExceptions (Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (
                            storage, commit, "/a/api/0/update/details", "POST", details), true);
                    });
                }
            }));
        }

        /// <summary>
        /// An unchanged name skips everything, including finalization. For example, renaming "Trip"
        /// to "Trip" queues nothing.
        /// </summary>
        public static void SetFeedName (long feedId, string name)
        {
            var feed = App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (feedId));
            if (feed.Name != name) {
                if (feed.LazyCreate) {
                    ExceptionSupport.DieOnException (FinalizeLazyCreateFeedAsync (feed.Id).ContinueWith (t1 => {
                        PrivateSetFeedName (feedId, name);
                    }));
                } else {
                    PrivateSetFeedName (feedId, name);
                }
            }
        }

        /// <summary>
        /// Renames the feed locally and on the service. A null or empty name regenerates the local
        /// name from the members. The request still carries the name exactly as given, so the
        /// service receives null or empty while the local Name holds the generated text.
        /// </summary>
        private static void PrivateSetFeedName (long feedId, string name)
        {
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((pstorage, commit) => {
                var storage = (AppModel.AppStorageContext) pstorage;
                var feed = storage.GetObjectById<Feed> (feedId);
                // The feed may have been deleted between queuing the action and running it, so the
                // action logs and stops.
                if (feed == null) {
                    Logger.WriteLine ("*** Tried to set the name of a feed that's vanished!");
                    return;
                }

                // Without an owned identity in the feed, there is no requester for the request, so
                // nothing is changed.
                var identity = storage.App.DefaultOwnedIdentityForFeed (feed);
                if (identity == null) {
                    Logger.WriteLine ("*** Tried to set the name of a feed I'm not in!");
                    return;
                }

                var app = identity.Principal;
                if (String.IsNullOrEmpty (name)) {
                    feed.Name = GenerateNameForFeed (storage, feed);
                } else {
                    feed.Name = name;
                }
                storage.UpdateObject (feed);
                var details = new YJFeedDetailsUpdateRequest () {
                    Requester = app,
                    Feed = feed.Identifier,
                    Name = name
                };
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (
                    storage, commit, "/a/api/0/update/details", "POST", details);
            });
        }

        /// <summary>
        /// Same pattern as the other setters: a lazily created feed is finalized before the mute
        /// flag is applied by id.
        /// </summary>
        public static void SetFeedMuted (long feedId, bool muted)
        {
            var feed = App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (feedId));
            if (feed.LazyCreate) {
                ExceptionSupport.DieOnException (FinalizeLazyCreateFeedAsync (feed.Id).ContinueWith (t1 => {
                    PrivateSetFeedMuted (feedId, muted);
                }));
            } else {
                PrivateSetFeedMuted (feedId, muted);
            }
        }

        /// <summary>
        /// Stores the mute flag locally and posts it, with the POST tied to the same commit.
        /// </summary>
        private static void PrivateSetFeedMuted (long feedId, bool muted)
        {
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((storage, commit) => {
                var feed = storage.GetObjectById<Feed> (feedId);
                var app = ((AppModel.AppStorageContext) storage).App;
                var defaultIdent = app.DefaultOwnedIdentityForFeed (feed);
                var requester = defaultIdent.Principal;
                feed.Muted = muted;
                storage.UpdateObject (feed);
                var req = new YJFeedMuteRequest () {
                    Feed = feed.Identifier,
                    Mute = muted,
                };
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (storage, commit, "/a/api/0/feed/mute", "POST", req);
            });
        }

        /// <summary>
        /// Creates or resolves the playground feed under a fixed explicit key for the default
        /// principal, and records a tracking event on every call. CreateFeedWithKeyAsync only
        /// builds the returned task while the lock is held. If the feed already exists locally,
        /// that task is already complete.
        /// </summary>
        public static Task<Feed> CreatePlayground ()
        {
            var defaultIdent = App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity);
            var feedKey = TypedFeedKey.Explicit (defaultIdent.Principal, B64_playground);

            GA.TrackEvent(GA.Category.FirstChat, GA.Action.CreateFirstChat);

            return App.Shared.Storage.Locked (sc => CreateFeedWithKeyAsync (sc, defaultIdent, feedKey));
        }

        /// <summary>
        /// Asks the service whether a playground should be created and returns its ShouldCreate
        /// flag. Errors from GetAsync reach the caller.
        /// </summary>
        public static async Task<bool> GetShouldCreatePlaygroundAsync ()
        {
            string path = "/a/api/0/playground/require";
            var response = await Pipeline.SharedInstance.Client.GetAsync<YJShouldCreatePlaygroundResponse> (path);
            return response.ShouldCreate;
        }

        /// <summary>
        /// Resolves a feed by key, generating a control key from the requester when none is given.
        /// If the Feed, its MFeedState and a default identity all exist, the task completes at
        /// once. Otherwise a processor action inserts whatever is missing and posts create. The
        /// task resolves after the commit task ends, in whatever state it ends.
        /// </summary>
        public static Task<Feed> CreateFeedWithKeyAsync (AppModel.AppStorageContext ctx, Identity requester, TypedFeedKey typedFeedKey = null, string feedName = null)
        {
            if (typedFeedKey == null)
                typedFeedKey = TypedFeedKey.GenerateControlFeedKey (requester.Principal);
            var feedKey = typedFeedKey.ToString ();
            var tcs = new TaskCompletionSource<Feed> ();

            var feed = ctx.GetObjectByKey<Feed> (feedKey);
            var feedState = ctx.GetObjectByKey<MFeedState> (feedKey);
            // Ensure it exists locally, etc.
            // Need both the Feed _and_ the MFeedState (message feed state) in
            // order to fully resolve a feed, though.
            if (feed != null && feedState != null && feedState.DefaultIdentity != null) {
                tcs.SetResult (feed);
            } else {
                Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((storage, commit) => {
                    var feedState2 = storage.GetObjectByKey<MFeedState> (feedKey);
                    if (feedState2 == null) {
                        feedState2 = new MFeedState {
                            DefaultIdentity = requester.Principal,
                            Key = feedKey,
                        };
                        feedState2.SetupSync ();
                        storage.InsertObject (feedState2);
                    }
                    var feed2 = storage.GetObjectByKey<Feed> (feedKey);
                    if (feed2 == null) {
                        feed2 = new Feed {
                            Identifier = feedKey,
                            Name = feedName
                        };
                        storage.InsertObject (feed2);
                    }
                    var feedRef = new YJFeedReference () { Feed = feedKey };
                    Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (storage, commit, "/a/api/0/create", "POST", feedRef);
                    // A freshly inserted state already has the requester as its default identity,
                    // so the join ACL is sent only when an existing state lacks one. That request
                    // also sets the default identity.
                    if (feedState2.DefaultIdentity == null) {
                        Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (storage, commit, "/a/api/0/access", "POST", 
                            MakeJoinAclUpdateRequest (feedKey, null, requester.Principal));
                        feedState2.DefaultIdentity = requester.Principal;
                        storage.UpdateObject (feedState2);
                    }
                    ExceptionSupport.DieOnException (commit
                        .ContinueWith (t => {
                        tcs.SetResult (feed2);
                    }));
                });
            }
            return tcs.Task;
        }

        /// <summary>
        /// Ensures the feed with the given key exists, using the given requester.
        /// </summary>
        /// <returns>The feed a synchronous task.</returns>
        /// <param name="ctx">Context.</param>
        /// <param name="requester">Requester.</param>
        /// <param name="feedKey">Feed key.</param>
        public static Task<Feed> EnsureFeedWithKey (AppModel.AppStorageContext ctx, Identity requester, string feedKey)
        {
            // Checks only that the Feed row exists, not its state. When the feed is missing, it
            // inserts both the state and the feed, and after the commit it refreshes the feed from
            // the service. The task is resolved inside the action, before the commit, whereas
            // CreateFeedWithKeyAsync waits for the commit.
            var tcs = new TaskCompletionSource<Feed> ();

            var feed = ctx.GetObjectByKey<Feed> (feedKey);
            if (feed != null) {
                tcs.SetResult (feed);
            } else {
                Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((storage, commit) => {
                    var feed2 = storage.GetObjectByKey<Feed> (feedKey);
                    if (feed2 == null) {
                        var feedState2 = new MFeedState {
                            DefaultIdentity = requester.Principal,
                            Key = feedKey,
                        };
                        feedState2.SetupSync ();
                        storage.InsertObject (feedState2);
                        feed2 = new Feed { Identifier = feedKey };
                        storage.InsertObject (feed2);

                        ExceptionSupport.IgnoreExceptions (commit.ContinueWith (t => FeedRefresher.RefreshAsync (feedKey)));
                    }
                    tcs.SetResult (feed2);
                });
            }
            return tcs.Task;
        }

        /// <summary>
        /// Turns a lazily created local feed into a real one. It clears the flag, deletes the
        /// feed's local contents, posts create, posts the details with the specified name and
        /// thumbnail, and sends an ACL request adding every other member. A feed that is not lazy
        /// is returned as it is. The returned task resolves only after the ACL send ends.
        /// </summary>
        public static Task<Feed> FinalizeLazyCreateFeedAsync (long feedId)
        {
            var tcs = new TaskCompletionSource<Feed> ();
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((storage, commit) => {
                var app_storage = (AppModel.AppStorageContext) storage;
                var feed = app_storage.GetObjectById<Feed> (feedId);
                if (!feed.LazyCreate) {
                    tcs.SetResult (feed);
                    return;
                }

                var feedState = app_storage.GetObjectByKey<MFeedState> (feed.Identifier);
                // The requester is the feed state's default identity, looked up as a stored
                // Identity by its principal.
                var requester = app_storage.GetObjectByKey<Identity> (feedState.DefaultIdentity);
                var feedRef = new YJFeedReference () {
                    Feed = feed.Identifier
                };
                feed.LazyCreate = false;
                app_storage.App.DeleteFeedContentsLocal (feed);
                ExceptionSupport.IgnoreExceptions (Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (
                    storage, commit, "/a/api/0/create", "POST", feedRef));
                // Only do this AFTER you create, so the last-written-by is right.
                var details = new YJFeedDetailsUpdateRequest () {
                    Requester = requester.Principal,
                    Feed = feed.Identifier,
                    Name = feed.SpecifiedName
                };

                // With a thumbnail, the details are sent after the blob read and are not tied to
                // the commit. Without one, the details are tied to the commit, like the create
                // request.
                if (feed.SpecifiedThumbnail != null) {
                    ExceptionSupport.IgnoreExceptions (AppSupport.Shared.GetBlob (null, feed.SpecifiedThumbnail, frontOfQueue: true)
                        .ContinueWith (stream => {
                        details.ThumbnailData = CommonUtils.ReadAsByteArray (stream.Result);
                        ExceptionSupport.IgnoreExceptions (Pipeline.SharedInstance.Client.MessageSender.SendControlMessage (
                            "/a/api/0/update/details", "POST", details));
                    }, TaskContinuationOptions.OnlyOnRanToCompletion));
                            
                } else {
                    ExceptionSupport.IgnoreExceptions (Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (
                        storage, commit, "/a/api/0/update/details", "POST", details));
                }
                var members = app_storage.App.IdentitiesForFeed (feed);
                var aclRq = new YJACLUpdateRequest () {
                    Feed = feed.Identifier,
                    Requester = requester.Principal,
                    Batch = new List<YJACLUpdateEntry> (),
                };
                var usernames = new HashSet<String>();
                foreach (var id in members) {
                    // The requester is excluded by principal here and again by Id below, so it
                    // never receives entries in the batch.
                    if (id.Principal == requester.Principal)
                        continue;
                    if (!id.Owned && !id.HasApp)
                        usernames.Add (id.Principal);
                    if (requester.Id != id.Id) {
                        var admin = new YJACLUpdateEntry () {
                            Op = "Add",
                            Access = "Administrator",
                            Identity = id.Principal,
                            Name = id.Name,
                        };
                        var publish = new YJACLUpdateEntry () {
                            Op = "Add",
                            Access = "Publisher",
                            Identity = id.Principal,
                            Name = id.Name
                        };
                        var sub = new YJACLUpdateEntry () {
                            Op = "Add",
                            Access = "Subscriber",
                            Identity = id.Principal,
                            Name = id.Name
                        };
                        aclRq.Batch.Add (admin);
                        aclRq.Batch.Add (publish);
                        aclRq.Batch.Add (sub);
                    }
                }
                var errorMsg = Vernacular.Catalog.GetString ("Some people could not be added to the chat because they are blocked by a member of the chat.");
                // The member count includes the requester. A one-member feed names that member,
                // with the same fallback as AddMembersToFeedAsync.
                if (members.Count == 1) {
                    var name = members [0].Name;
                    if (name == null) {
                        try {
                            var parsed = IdentityApp.Parse (members[0].Principal);
                            if (parsed.Identity.Type == RawIdentity.IdentityType.Facebook) {
                                name = Vernacular.Catalog.GetString ("Facebook User");
                            } else {
                                name = parsed.Identity.Value;
                            }
                        } catch (Exception) {}
                    }
                    errorMsg = Vernacular.Catalog.Format ("{0} is blocked by a member of the chat and could not be added to the chat.", name);
                }

                foreach (var u in usernames) {
                    GA.TrackEvent (GA.Category.Invitation, GA.Action.ImplicitAdd, IdentityApp.Parse (u).Identity.Type.ToString ());
                }

                aclRq.AutoInvite = true;
                // The flag-cleared feed is stored, and the result set, in a continuation that runs
                // whether the send succeeded or failed.
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessage ("/a/api/0/access", "POST", aclRq, errorMsg).ContinueWith(t => {
                    app_storage.UpdateObject (feed);

                    // Wait until we send the ACL to save...
                    tcs.SetResult (feed);
                });
            });
            return tcs.Task;
        }

        /// <summary>
        /// Returns true only for a PermanentHttpException or YeouijuException whose Reason is
        /// exactly "CannotAddBlockedIdentity". A null Reason, any other type, or a wrapping
        /// exception such as AggregateException gives false.
        /// </summary>
        public static bool IsBlockedByMemberException (Exception e)
        {
            var httpException = e as PermanentHttpException;
            if (httpException != null) {
                if (httpException.Reason == null)
                    return false;
                if (httpException.Reason != "CannotAddBlockedIdentity")
                    return false;
                return true;
            }
            if (e is YeouijuException) {
                var oldErr = (YeouijuException) e;
                if (oldErr.Reason == null)
                    return false;
                if (oldErr.Reason != "CannotAddBlockedIdentity")
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as IsBlockedByMemberException, but for the
        /// "CannotAddToChatWithBlockedIdentity" reason.
        /// </summary>
        public static bool IsBlockedByYouException (Exception e)
        {
            PermanentHttpException httpException = e as PermanentHttpException;
            if (httpException != null) {
                if (httpException.Reason == null)
                    return false;
                if (httpException.Reason != "CannotAddToChatWithBlockedIdentity")
                    return false;
                return true;
            }
            if (e is YeouijuException) {
                var oldErr = (YeouijuException) e;
                if (oldErr.Reason == null)
                    return false;
                if (oldErr.Reason != "CannotAddToChatWithBlockedIdentity")
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Convenience overload: creates a non-lazy feed and discards the server-finished task.
        /// </summary>
        public static Task<Feed> CreateFeedAsync (string feedName = null, byte [] feedThumbnailHash = null,
                                                  bool waitForServerAck = false)
        {
            Task dump = null;
            return CreateFeedAsync (feedName, feedThumbnailHash, out dump, false);
        }

        /// <summary>
        /// Asynchronously create a feed. Immediately commits some feed details to the local store to ensure that
        /// the returned feed ID is retrievable in larger asynchronous scenarios and any other context has the right
        /// state when commands are issued that look up the feed.
        /// </summary>
        /// <param name="feedName">Feed name.</param>
        /// <param name="feedThumbnailHash">Feed picture hash.</param>
        /// <param name="serverFinished">An finished handle for the server-side of CreateFeedAsync.</param>
        /// <returns>The async.</returns>
        public static Task<Feed> CreateFeedAsync (string feedName, byte [] feedThumbnailHash,
                                                  out Task serverFinished,
                                                  bool lazyCreate)
        {
            // Creates a feed locally at once and, unless it is lazy, on the service. The feed
            // resolves after the local commit ends. The serverFinished task is assigned before the
            // action runs and completes after the details send, but only on the non-lazy path. The
            // requester is the first owned account whose string contains a fixed prefix, or else
            // the first owned account.
            var tcs = new TaskCompletionSource<Feed> ();
            var server_tcs = new TaskCompletionSource<Object>();
            serverFinished = server_tcs.Task;
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction ((storage, commit) => {
                var app_storage = (AppModel.AppStorageContext) storage;
                var accounts = app_storage.Messaging.OwnedIdentities;
                var principal = accounts[0];
                // Try to find TPF account first
                foreach (var account in accounts) {
                    if (account.Contains ("omlet:")) {
                        principal = account;
                        break;
                    }
                }

                if (principal == null)
					return;

                var identity = app_storage.GetObjectByKey<Identity> (principal);
                var feedRef = new YJFeedReference () {
                    Feed = TypedFeedKey.GenerateTypedFeedKey (principal).ToString (),
                };

                // The new state is marked as fully synced because a brand-new feed has no history
                // to fetch.
                var feedState = new MFeedState {
					DefaultIdentity = principal,
                    Key = feedRef.Feed,
					FullHistorySynced = true,
				};
                feedState.SetupSync ();
				app_storage.InsertObject (feedState);

                var feed = new Feed {
                    Identifier = feedRef.Feed,
                    SpecifiedName = feedName,
                    Name = feedName ?? GenerateNameForFeed (app_storage, null),
                    SpecifiedThumbnail = feedThumbnailHash,
                    ThumbnailHash = feedThumbnailHash,
                    LazyCreate = lazyCreate,
                    StateFetched = true,
                    RenderableTime = CommonUtils.CurrentTimeMillis()
				};
				app_storage.InsertObject (feed);

				// The chosen owned identity is added as the first member, timestamped now.
				app_storage.App.AddIdentityToFeed (identity, feed, CommonUtils.CurrentTimeMillis());

				ExceptionSupport.IgnoreExceptions(commit.ContinueWith (t => tcs.SetResult (feed)));

                // For a lazy feed, nothing is sent here; FinalizeLazyCreateFeedAsync does the
                // create, details and ACL work later.
                if (!lazyCreate) {
                    // Feed doesn't exist; create it now.
                    ExceptionSupport.DieOnException (
                        Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor(
                            storage, commit, "/a/api/0/create", "POST", feedRef));

                    var details = new YJFeedDetailsUpdateRequest () {
                        Requester = principal, 
                        Feed = feed.Identifier, 
                        Name = feedName
                    };
                
                    // The thumbnail bytes are read from the blob first. The details are then sent
                    // independently of the commit, and serverFinished completes when that send
                    // ends.
                    if (feed.ThumbnailHash != null) {
                        ExceptionSupport.IgnoreExceptions (AppSupport.Shared.GetBlob (null, feed.ThumbnailHash, frontOfQueue: true)
                            .ContinueWith (stream => {
                            details.ThumbnailData = CommonUtils.ReadAsByteArray (stream.Result);
                            ExceptionSupport.DieOnException (Pipeline.SharedInstance.Client.MessageSender.SendControlMessage (
                                "/a/api/0/update/details", "POST", details)
                                .ContinueWith (t => server_tcs.SetResult (null)));
                        }, TaskContinuationOptions.OnlyOnRanToCompletion));
                    } else {
                        ExceptionSupport.DieOnException (
                            Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (
                                storage, commit, "/a/api/0/update/details", "POST", details)
                            .ContinueWith (t => server_tcs.SetResult (null)));
                    }
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Deletes a feed for this user. A feed that is already gone is a no-op. It collects the
        /// like notifications that point at objects in the feed, removes all three roles of every
        /// owned identity on the service, hides the feed, unsyncs its pages, and then deletes the
        /// feed with those likes.
        /// </summary>
        public static Task DeleteFeedAsync(long feedId)
        {
            return Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((yjstorage, commit) => {
                var storage = (AppModel.AppStorageContext) yjstorage;
                var feed = storage.GetObjectById<Feed> (feedId);
                if (feed == null)
                    return;
                
                // Send the acl removal request *before* you delete locally,
                // so you don't mess up how the ownership is determined!
                var owned = storage.App.OwnedIdentitiesForFeed (feedId);
                // Also look up all the likes that correspond to this feed...
                var likesToBeDeleted = new List<Notification>();
                // Only the notifications returned by ListLatestNotifications are scanned for likes
                // in this feed.
                var notifications = storage.App.ListLatestNotifications<Notification>();
                foreach(var notification in notifications) {
                    if(notification.Type == NotificationType.Like) {
                        var frmObj = yjstorage.GetObjectById<DbObj>(notification.ReferenceId);
                        if(frmObj != null && frmObj.FeedId == feedId)
                            likesToBeDeleted.Add(notification);
                    }
                }
                // A lazily created feed was never created on the service, so no ACL removal is
                // sent for it. The same is true when no owned identity is found.
                if (!feed.LazyCreate && owned != null && owned.Count > 0) {
                    var aclRq = new YJACLUpdateRequest () {
                        Feed = feed.Identifier, 
                        Requester = owned[0].Principal, 
                        Batch = new List<YJACLUpdateEntry> ()
                    };
                    foreach (var ident in owned) {
                        aclRq.Batch.Add (new YJACLUpdateEntry { 
                            Op = "Remove", 
                            Access = "Administrator", 
                            Identity = ident.Principal
                        });
                        aclRq.Batch.Add (new YJACLUpdateEntry { 
                            Op = "Remove", 
                            Access = "Publisher", 
                            Identity = ident.Principal
                        });
                        aclRq.Batch.Add (new YJACLUpdateEntry { 
                            Op = "Remove", 
                            Access = "Subscriber", 
                            Identity = ident.Principal
                        });
                    }
                    ExceptionSupport.IgnoreExceptions (Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor (
                        yjstorage, commit, "/a/api/0/access", "POST", aclRq));
                }

                // Locally remove so we can reflect the change immediately
                storage.App.QuickHideFeed(feedId);

                // Unsync the feed immediately
                var pagesToUnsync = storage.Messaging.PagesForFeed(feed.Identifier);
                Pipeline.SharedInstance.Client.MessageConsumer.UnsyncFeed(pagesToUnsync);

                // The actual deletion of the contents
                storage.App.DeleteFeedAndContents(feed, likesToBeDeleted);
            });
        }

        /// <summary>
        /// Adds the given contact to the user's contact list.
        /// </summary>
        /// <returns>The contact asynchronous task</returns>
        /// <param name="name">The nickname in Omlet's contact list - may be null</param>
        /// <param name="identApp">The identities to add</param>
        /// <param name="autoInvite">This contact is already on the app. Try to send it an invite packet</param>
        /// <param name="displayMode">Display mode - default behaviour is to override to show the new contact</param>
        public static async Task<Identity> AddContactAsync (string name, IdentityApp identApp, 
                                                           bool autoInvite, DisplayIdentityType displayMode = DisplayIdentityType.ExplicitShow)
        {
            // Wraps the single contact in a one-entry map for AddContactsAsync. It then reads the
            // identity by its principal string, so a contact that was skipped because it already
            // existed is still returned.
            var homies = new Dictionary<IdentityApp, string> ();
            homies [identApp] = name;
            await AddContactsAsync (homies, autoInvite, displayMode);

            Identity ident;
            lock (App.Shared.Storage) {
                ident = App.Shared.Storage.GetObjectByKey<Identity> (identApp.ToString ());
            }
            return ident;
        }

        public static Task AddContactsAsync (Dictionary<IdentityApp, string> homies, bool autoInvite,
            DisplayIdentityType displayMode = DisplayIdentityType.ExplicitShow)
        {
            // Adds or re-invites contacts locally, then posts them to the service after the
            // commit. The requester is the first owned identity. Each identity that is processed
            // is marked as having a pending invite. One hidden by ExplicitHide takes on
            // displayMode.
            return Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((storage, commit) => {
                var pstorage = (AppModel.AppStorageContext) storage;
                var yjbros = new List<YJContact> (homies.Count);
                foreach (var kvp in homies) {
                    var identApp = kvp.Key;
                    var name = kvp.Value;
                    var ident = pstorage.GetObjectByKey<Identity> (identApp.ToString ());
                    // An existing identity is skipped unless autoInvite is set and it has no app.
                    // For example, an existing contact with autoInvite false is skipped, while one
                    // without the app and with autoInvite true is processed again.
                    if (ident != null && (!autoInvite || ident.HasApp))
						continue;
                    if (ident == null) {
                        // A new identity is named with the given name, or failing that with the
                        // raw identity value.
                        ident = ContactProcessor.AddOrUpdateIdentity (
                            pstorage, commit, kvp.Key.ToString(), name ?? identApp.Identity.Value, null, hasCustomName: false);
                    }
                    ident.HasPendingInvite = true;
                    // Always override hidden identities - i.e. if it's hidden, but you add it explicitly,
                    // you'll see it, but if it's implicitly added, it will not show up
                    if (ident.Display == DisplayIdentityType.ExplicitHide)
                        ident.Display = displayMode;
                    pstorage.UpdateObject (ident);
                    yjbros.Add (new YJContact { 
                            Identity = ident.Principal, 
                            Name = ident.Name,
                            Display = ident.Display.ToString()
                    });
                }
                var requester = pstorage.Messaging.OwnedIdentities [0];
                ExceptionSupport.DieOnException (commit
                    .ContinueWith (t => {
                    // The request is built after the commit. When every entry was skipped, nothing
                    // is sent.
                    if (yjbros.Count > 0) {
                        var contactInfo = new YJContactInfo () {
                            Requester = requester,
                            Contacts = yjbros.ToList (),
                            AutoInvite = autoInvite,
                        };
                        ExceptionSupport.DieOnException (Pipeline.SharedInstance.Client.MessageSender.SendControlMessage ("/a/api/0/contacts/add", "POST", contactInfo));
                    }
                }));
            });
        }

        /// <summary>
        /// Joins a feed under the given identity and returns the stored feed. An already resolved,
        /// non-expired feed with a default identity is returned at once. Otherwise the join ACL is
        /// posted and awaited first, so a service error reaches the caller before any local row is
        /// created. The action then creates or revives the local rows.
        /// </summary>
        public static async Task<Feed> JoinFeedWithIdentityAsync (string feedIdentifier, string identity, string pin = null)
        {
            var feed = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Feed> (feedIdentifier));
            var feedState = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<MFeedState> (feedIdentifier));
            // Need both the Feed _and_ the MFeedState (message feed state) in
            // order to fully resolve a feed, though.
            if (feed != null && !feed.Expired && feedState != null && feedState.DefaultIdentity != null) {
                return feed;
            }

            var aclRq = MakeJoinAclUpdateRequest (feedIdentifier, pin, identity);
            await Pipeline.SharedInstance.Client.PostAsync ("/a/api/0/access", aclRq);

            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((storage, commit) => {
                feed = storage.GetObjectByKey<Feed> (feedIdentifier);
                if (feed == null) {
                    Logger.WriteLine("joinFeed: no feed, creating");
                    feed = new Feed {
                        Identifier = feedIdentifier,
                        StateFetched = false,
                    };
                    storage.InsertObject (feed);

                    // The state is inserted only when missing. A refresh after the commit fills in
                    // the feed's contents.
                    var feedState2 = storage.GetObjectByKey<MFeedState> (feedIdentifier);
                    if (feedState2 == null) {
                        feedState2 = new MFeedState {
                            DefaultIdentity = identity,
                            Key = feedIdentifier,
                        };
                        feedState2.SetupSync ();
                        storage.InsertObject (feedState2);
                    }

                    ExceptionSupport.IgnoreExceptions (commit.ContinueWith (t => FeedRefresher.RefreshAsync (feedIdentifier)));
                } else if(feed.Expired) {
                    Logger.WriteLine("joinFeed: found feed, but expired");
                    feed.StateFetched = false;
                    feed.Expired = false;
                    storage.UpdateObject(feed);
                    ExceptionSupport.IgnoreExceptions (commit.ContinueWith (t => FeedRefresher.RefreshAsync (feedIdentifier)));
                } else {
                    Logger.WriteLine("joinFeed: found feed, nice");
                }
            });
            // The feed is re-read under the lock, so the caller gets the stored row after the
            // action ran.
            return App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Feed> (feedIdentifier));
        }

        /// <summary>
        /// Builds a self-join request: the principal adds itself with all three roles. The pin is
        /// passed through and may be null.
        /// </summary>
        private static YJACLUpdateRequest MakeJoinAclUpdateRequest(string feedIdentifier, string pin, string principal)
        {
            var aclRq = new YJACLUpdateRequest () {
                Feed = feedIdentifier, 
                Requester = principal, 
            };
            var admin = new YJACLUpdateEntry () {
                Op = "Add",
                Access = "Administrator", 
                Identity = principal
            };
            var publish = new YJACLUpdateEntry () {
                Op = "Add",
                Access = "Publisher", 
                Identity = principal
            };
            var sub = new YJACLUpdateEntry () {
                Op = "Add",
                Access = "Subscriber",
                Identity = principal
            };
            aclRq.Batch = new List<YJACLUpdateEntry> ();
            aclRq.Batch.Add (admin);
            aclRq.Batch.Add (publish);
            aclRq.Batch.Add (sub);
            aclRq.Pin = pin;
            return aclRq;
        }

        /// <summary>
        /// Posts a join-link request for the feed, on behalf of the requester principal, to the
        /// endpoint chosen by type, and returns the Url from the response. The default type is
        /// Feed.
        /// </summary>
        public static async Task<string> GetFeedSharingLinkAsync (Feed feed, string requester, FeedSharingLinkType type = FeedSharingLinkType.Feed) {
            var request = new YJJoinLinkRequest {
                Feed = feed.Identifier,
                Requester = requester,
            };
            string endpoint = string.Empty;
            switch (type) {
                case FeedSharingLinkType.Feed :
                    endpoint = "/a/api/0/public/join/link";
                    break;
                case FeedSharingLinkType.Gallery :
                    endpoint = "/a/api/0/public/album/link";
                    break;
            }
            var result = await Pipeline.SharedInstance.Client.PostAsync <YJJoinLinkResponse>(endpoint, request);
            return result.Url;
        }
    }
}
