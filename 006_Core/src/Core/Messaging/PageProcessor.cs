/*
 * Collects page-reference messages during a batch and, at batch end, turns each into stored page
 * state, passes newly added pages to the client's message consumer, and creates placeholder feeds
 * for pages of unknown feeds. ProcessMessage only queues, so it works only between BeginBatch,
 * which creates the list and records the commit task, and EndBatch, which consumes and clears
 * both. A feed extension and two static defaults set a feed's fetch cutoff and sync flag by its
 * well-known type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core.Protocol;
using System.Net.Http;
using Core.QuadeliaModel;
using System.Security.Cryptography;
using Core.AppModel;
using Core.App;

namespace Core.Messaging
{
    public static class MFeedStateExtensions
    {
        /// <summary>
        /// OldestDiscovered starts at Int64.MaxValue so any real timestamp compares as older; the
        /// fetch cutoff and sync flag come from the per-type defaults.
        /// </summary>
        public static void SetupSync(this MFeedState feed)
        {
            feed.OldestDiscovered = Int64.MaxValue;
            feed.OldestToFetch = PageProcessor.DefaultOldestToFetch(feed.Key);
            feed.ShouldSync = PageProcessor.DefaultShouldSync(feed.Key);
        }
    }

    public class PageProcessor : IMessageProcessor<YeouijuStorageContext>
    {
        #region Construction
        public PageProcessor(GarteviaClient client)
        {
            _YeouijuClient = client;
        }

        private readonly GarteviaClient _YeouijuClient;
        #endregion

        #region Message Queueing
        private List<YJPersistedObjectData> _Batch;
        private Task _Commit;

        public void BeginBatch(YeouijuStorageContext storage, Task commit)
        {
            _Batch = new List<YJPersistedObjectData>();
            _Commit = commit;
        }

        public void ProcessMessage(YeouijuStorageContext storage, YJPersistedObjectData obj)
        {
            _Batch.Add(obj);
        }

        /// <summary>
        /// Queues the body under the feed's identifier like any other message; the return value is
        /// always null.
        /// </summary>
        public object ProcessMessage(YeouijuStorageContext storage, Core.Model.Feed feed, Gartevia.LDMessage msg, Core.Model.MMessage reference)
        {
            // A page reference's JSON is the message body.
            ProcessMessage(storage, new YJPersistedObjectData { Feed = feed.Identifier, Message = msg.Body });
            return null;
        }

        public void ProcessDeleteMessage(YeouijuStorageContext storage, Core.Model.Feed feed, Gartevia.LDMessage msg, Core.Model.MMessage reference)
        {
        }

        public void EndBatch(YeouijuStorageContext storage)
        {
            List<MPageState> discoveredPages = new List<MPageState>(_Batch.Count);

            foreach (var obj in _Batch)
            {
                string str = Encoding.UTF8.GetString(obj.Message);
                YJPageReference page = JsonUtils.DeserializeObject<YJPageReference>(str);

                try
                {
                    // The expiry is the page key's timestamp plus a fixed 259200000; a failure for
                    // one page is logged and the rest of the batch continues.
                    long timestamp = FeedPage.TimestampForPageKey(page.Page);

                    long expire = timestamp + 259200000L;

                    MPageState pageState = storage.Messaging.AddPage(page.Page, page.Feed, null, expire);
                    // Only non-null results from AddPage are collected as discovered and get the
                    // feed check below.
                    if (pageState != null)
                    {
                        discoveredPages.Add(pageState);

                        Feed feed = storage.GetObjectByKey<Feed>(page.Feed);

                        if (feed == null)
                        {
                            feed = new AppModel.Feed() { Identifier = page.Feed, Expired = true };
                            storage.InsertObject(feed, null);

                            // The refresh is chained to the batch's commit task, so it starts only
                            // once that task finishes; with default options it runs whatever the
                            // commit's outcome, and refresh errors are ignored.
                            _Commit.ContinueWith(t =>
                            {
                                ExceptionSupport.IgnoreExceptions(FeedRefresher.RefreshAsync(page.Feed), true);
                            });
                        }
                    }

                }
                catch (Exception e)
                {
                    Logger.WriteLine("SEVERE: Failed to add discovered pages to database\n {0}", e);
                }
            }

            // With both fields cleared, a ProcessMessage outside a batch throws instead of adding
            // to a finished batch.
            _Batch = null;
            _Commit = null;

            if (discoveredPages.Count > 0)
            {
                _YeouijuClient.MessageConsumer.AddDiscoveredPages(discoveredPages);
            }
        }

        public void PostBatch()
        {
        }
        #endregion

        /// <summary>
        /// Returns a cutoff behind JavaMilliTime.Now: Contacts and FavoriteThings use a fixed
        /// 43200000, Identity one day, every other type seven days. Example: with Now at
        /// 1000000000000 a default feed gets 1000000000000 - 604800000 = 999395200000.
        /// </summary>
        public static long DefaultOldestToFetch(string feed)
        {
            WellKnownFeedType t = WellKnownFeeds.ParseWellKnownFeed(feed);
            switch (t)
            {
                case WellKnownFeedType.Contacts:
                case WellKnownFeedType.FavoriteThings:
                    return JavaMilliTime.Now - 43200000L;
                case WellKnownFeedType.Identity:
                    return JavaMilliTime.Now - (long)TimeSpan.FromDays(1).TotalMilliseconds;
                default:
                    return JavaMilliTime.Now - (long)TimeSpan.FromDays(7).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Only Contacts and FavoriteThings sync by default; every other parsed type returns false.
        /// </summary>
        public static bool DefaultShouldSync(string key)
        {
            WellKnownFeedType t = WellKnownFeeds.ParseWellKnownFeed(key);
            switch (t)
            {
                case WellKnownFeedType.Contacts:
                case WellKnownFeedType.FavoriteThings:
                    return true;
                default:
                    return false;
            }
        }
    }
}
