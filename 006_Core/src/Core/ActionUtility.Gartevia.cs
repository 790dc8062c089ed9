using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.App;
using Core.AppModel;
using Core.Messaging;
using Gartevia;

namespace Core
{
    /// <summary>
    /// The actions in the forms the Gartevia side calls them: with Core.Model's feeds and
    /// identities, and sent with the Gartevia protocol. Identities of both generations are rows of
    /// one table (one id); feeds of the two are matched by their identifier.
    /// </summary>
    public static partial class ActionUtility
    {
        /// <summary>
        /// The feed as the Yeouiju-generation helpers read it: its id, identifier and last
        /// activity time, which is all the name and picture generation and the chat look-ups read
        /// of it.
        /// </summary>
        internal static Feed AsReadFeed(Model.Feed feed)
        {
            return feed == null ? null : new Feed { Id = feed.Id, Identifier = feed.Identifier, RenderableTime = feed.RenderableTime };
        }

        public static Task<Feed> CreateFeedWithKeyAsync(AppModel.AppStorageContext ctx, Model.Identity requester, TypedFeedKey typedFeedKey = null, string feedName = null)
        {
            return CreateFeedWithKeyAsync(ctx, ctx.GetObjectById<Identity>(requester.Id), typedFeedKey, feedName);
        }

        /// <summary>
        /// Generic so that a call with a null feed keeps meaning the Yeouiju-generation form.
        /// </summary>
        public static string GenerateNameForFeed<TFeed>(AppModel.AppStorageContext storage, TFeed feed, bool includeOwned = false)
            where TFeed : Model.Feed
        {
            return GenerateNameForFeed(storage, AsReadFeed(feed), includeOwned);
        }

        public static byte[] GenerateThumbnailHashForFeed(AppModel.AppStorageContext storage, Model.Feed feed, bool preferLocal = false)
        {
            return GenerateThumbnailHashForFeed(storage, AsReadFeed(feed), preferLocal);
        }

        public static void UpdateFeedNamesWithMember(Model.Identity identity)
        {
            UpdateFeedNamesWithMember(Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(identity.Id)));
        }

        /// <summary>
        /// The feed whose members are the identities, made when autocreate is set and there is
        /// none.
        /// </summary>
        public static async Task<Model.Feed> GetFeedForIdentities(List<Model.Identity> identities, bool autocreate = false)
        {
            var members = Shared.Storage.Locked(sc => identities.Select(i => sc.GetObjectById<Identity>(i.Id)).ToList());
            var feed = await GetFeedForIdentities(members, false);
            var found = feed == null ? null : Shared.Storage.Locked(sc => sc.GetObjectByKey<Model.Feed>(feed.Identifier));
            // One made is made in the current model, which the chat screen reads.
            return found == null && autocreate ? await FeedUtils.GetOrCreateChatWithIdentities(identities) : found;
        }

        /// <summary>
        /// A new group feed of this account: stored at once (so its id can be used right away),
        /// then created on the service, named when a name is given and pictured when a picture is;
        /// serverCreated, when given, is completed once the service has created it.
        /// </summary>
        public static async Task<Model.Feed> CreateFeedAsync(string feedName, byte[] feedThumbnailHash, TaskCompletionSource<object> serverCreated)
        {
            var ldFeed = LDFeed.Random(AppSupport.Shared.MyAccount);
            var created = new TaskCompletionSource<object>();
            Model.Feed feed = null;
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                feed = storage.Messaging.AddFeed(ldFeed.Encoded);
                feed.Expired = false;
                feed.Acceptance = Model.Feed.ACCEPTED;
                feed.HasWriteAccess = true;
                feed.SpecifiedName = feedName;
                feed.Name = feedName;
                storage.UpdateObject(feed);

                var sender = Pipeline.SharedInstance.Client.MessageSender;
                sender.SendControlMessageFromProcessorThread(storage, commit, new LDCreateFeedRequest { Feed = ldFeed }, created, ldFeed);
                if (!string.IsNullOrEmpty(feedName))
                    sender.SendControlMessageFromProcessorThread(storage, commit, new LDSetFeedNameRequest { Feed = ldFeed, Name = feedName }, ldFeed);
            });

            var feedId = feed.Id;
            ExceptionSupport.IgnoreExceptions(created.Task.ContinueWith(async t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    if (serverCreated != null)
                        serverCreated.TrySetException(t.Exception != null ? t.Exception.InnerException : new TaskCanceledException());
                    return;
                }
                if (serverCreated != null)
                    serverCreated.TrySetResult(null);
                if (feedThumbnailHash != null)
                    await SetFeedPictureNoBackgrounding(feedId, feedThumbnailHash);
            }).Unwrap());
            return feed;
        }

        /// <summary>
        /// The chat the service has made for this account (a playground it created), stored here
        /// as one this account has joined, and given once stored.
        /// </summary>
        public static async Task<Model.Feed> CreateFeedWithKeyAsync(LDFeed ldFeed)
        {
            Model.Feed feed = null;
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                feed = storage.Messaging.AddFeed(ldFeed.Encoded);
                feed.Expired = false;
                feed.Acceptance = Model.Feed.ACCEPTED;
                storage.UpdateObject(feed);
            });
            return feed;
        }

        /// <summary>
        /// The direct chat with the person: the chat whose only other member they are, made when
        /// there is none (FeedUtils.GetOrCreateChatWithIdentities).
        /// </summary>
        public static Task<Model.Feed> CreateDirectFeedAsync(Model.Identity person)
        {
            return FeedUtils.GetOrCreateChatWithIdentities(new List<Model.Identity> { person }, reuse: true);
        }

        /// <summary>
        /// Adds the people as contacts, here and on the service: each is stored and shown; an
        /// account becomes one of this account's contacts, any other identity goes to the
        /// address book for the service to match.
        /// </summary>
        public static Task AddContactsAsync(Dictionary<RawIdentity, string> people)
        {
            return Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                var appStorage = (AppModel.AppStorageContext)storage;
                var sender = Pipeline.SharedInstance.Client.MessageSender;
                foreach (var person in people)
                {
                    var identity = person.Key;
                    var isAccount = identity.Type == RawIdentity.IdentityType.Gartevia;
                    ContactProcessor.AddOrUpdateIdentity(appStorage, commit, identity,
                        name: person.Value ?? identity.FakeName,
                        account: isAccount ? identity.Value : null,
                        display: Model.DisplayIdentityType.ExplicitShow);
                    if (isAccount)
                        sender.SendControlMessageFromProcessorThread(storage, commit, new LDOverwriteContactRequest { ContactAccount = identity.Value }, null);
                    else
                        sender.SendControlMessageFromProcessorThread(storage, commit, new LDUploadAddressBookEntriesRequest
                        {
                            IdentityHashes = new List<LDIdentityHash> { LDIdentityHash.Create(identity) }
                        }, null);
                }
            });
        }

        /// <summary>
        /// Adds the person as a contact (AddContactsAsync) and gives the stored identity.
        /// </summary>
        public static async Task<Model.Identity> AddContactAsync(string name, RawIdentity identity)
        {
            await AddContactsAsync(new Dictionary<RawIdentity, string> { { identity, name } });
            return Shared.Storage.Locked(sc => sc.GetObjectByKey<Model.Identity>(identity.ToString()));
        }

        /// <summary>
        /// The link that lets others join the feed.
        /// </summary>
        public static async Task<string> GetFeedSharingLinkAsync(Model.Feed feed)
        {
            var msg = await Pipeline.SharedInstance.Client.MsgClient;
            return await msg.Call<string>(new LDGetJoinFeedLinkRequest { Feed = feed.DecodedFeed });
        }
    }
}
