using System;
using System.Linq;
using System.Threading.Tasks;
using Core.Messaging;
using Gartevia;

namespace Core
{
    /// <summary>
    /// The actions behind the links the app is opened with: a chat's join link and a person's
    /// add-me link.
    /// </summary>
    public static partial class ActionUtility
    {
        /// <summary>
        /// Joins the chat of a join link: joinInfo is the link's chat (an LDJoinFeedInfo in JSON),
        /// pin the one the link came with, else the chat's own. Once the service has let this
        /// account in, the chat is stored here (the stored one, when there is one), fetched as a
        /// received chat is, and given once its messages are in.
        /// </summary>
        public static async Task<Model.Feed> NewJoinFeedAsync(string joinInfo, string pin)
        {
            var info = JsonUtils.DeserializeObject<LDJoinFeedInfo>(joinInfo);
            var msg = await Pipeline.SharedInstance.Client.MsgClient;
            await msg.Call(new LDJoinFeedRequest { Feed = info.Feed, Pin = pin ?? info.Pin });

            Model.Feed feed = null;
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                feed = storage.GetObjectByKey<Model.Feed>(info.Feed.Encoded) ?? storage.Messaging.AddFeed(info.Feed.Encoded);
                feed.Expired = false;
                feed.Acceptance = Model.Feed.ACCEPTED;
                feed.FetchMask |= Model.Feed.FETCH_NEED_NEWER | Model.Feed.FETCH_NEED_MEMBERS;
                if (string.IsNullOrEmpty(feed.Name))
                    feed.Name = info.FeedName;
                storage.UpdateObject(feed);
                commit.ContinueWith(t => Pipeline.SharedInstance.Client.MessageConsumer.EnqueueFeedForFetch(feed));
            });
            // Its messages are in before it is given, so that its screen opens on them.
            await Pipeline.SharedInstance.Client.MessageConsumer.FetchFeedMessages(feed);
            return feed;
        }

        /// <summary>
        /// Adds the person of an add-me link, both ways: the link's query names the person's
        /// token ("t") and account ("a"), as the service's request does. Once the service has made
        /// each a contact of the other, the person is stored here as a contact and given.
        /// </summary>
        public static async Task<Model.Identity> DoMutualAddContactAsync(Uri link)
        {
            var query = CommonUtils.ParseQueryString(link.Query);
            var token = query.FirstOrDefault(p => p.Key == "t").Value;
            var account = query.FirstOrDefault(p => p.Key == "a").Value;
            var msg = await Pipeline.SharedInstance.Client.MsgClient;
            await msg.Call(new LDMutualAddContactByTokenRequest { Account = account, Token = token });
            return await AddContactAsync(null, RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia));
        }
    }
}
