/*
 * Keeps a lock-protected, in-memory cache of the notification content received so far, grouped by
 * feed, plus at most one picture, and turns it into a NotificationCompat style. Callers add text
 * with AddNotificationContent and, for pictures, then call AddNotificationPicture. GetStyle
 * derives the notification type from the number of feeds and entries and from the LastIsPicture
 * flag, then builds a big text, inbox or big picture style from BigContentTitle and GetLines.
 * ClearCachedNotificationContent empties the cache and recycles the picture.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V4.App;
using System.Linq;
using Android.Text;
using Java.Lang;

namespace App.Droid
{
    /// <summary>
    /// This class provides static functions that app components call to set up their notification style.
    /// The style can be attached to notification builders and it contains information about notifications in the notification queue.
    /// 
    /// Messages are aggregated as they arrive from each feed, so the style always shows the accumulated content up to the current time:
    /// (a) plain text from one feed : contains only text entries from the same feed
    /// (b) plain text from multiple feeds : the last text from each feed is collapsed to a single line, so the multiple feeds are more readable.
    /// (c) a single picture : shown together with the first text line as summary.
    /// </summary>
    public static class NotificationStyleGenerator
    {
        #region Internal Aggregated Class

        /// <summary>
        /// One received message; FeedName, not the feed id, is what the title and the multi-feed
        /// lines show.
        /// </summary>
        class NotificationCacheEntry
        {
            public long FeedId;
            public string FeedName;
            public string Message;

            public NotificationCacheEntry(long feedId, string feedName, string message)
            {
                FeedId = feedId;
                FeedName = feedName;
                Message = message;
            }
        }

        /// <summary>
        /// Guards the dictionary and the picture field; every public method and each helper used by
        /// GetStyle takes it.
        /// </summary>
        static object _Lock = new object();
        /// <summary>
        /// Keyed by feed id, with each list holding that feed's messages in arrival order. A list
        /// is never empty, because it is created only by the add that fills it.
        /// </summary>
        static Dictionary<long, List<NotificationCacheEntry>> _CachedNotificationContent = new Dictionary<long, List<NotificationCacheEntry>>();

        public enum NotificationType
        {
            None,
            SingleFeedSingleMessage,
            SingleFeedSinglePicture,
            SingleFeedMultiMessage,
            MultiFeedMultiMessage,
        }

        /// <summary>
        /// Returns a copy of the list for whichever feed the dictionary enumerates first, or null
        /// when the cache is empty; unlike the other readers, it does not take _Lock.
        /// </summary>
        static List<NotificationCacheEntry> FirstFeedMessages
        {
            get
            {
                if (_CachedNotificationContent.Count > 0)
                {
                    foreach (var entry in _CachedNotificationContent)
                    {
                        return entry.Value.ToList();
                    }
                }
                return null;
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Determines the kind of notification from the cached content.
        /// A single cached entry is a picture notification if the last content added was a picture.
        /// </summary>
        /// <returns>The notification type.</returns>
        public static NotificationType GetNotificationType()
        {
            // Example: one feed with one entry gives a single message, or a single picture if
            // LastIsPicture is set. One feed with three entries gives SingleFeedMultiMessage, and
            // two feeds with one entry each give MultiFeedMultiMessage.
            lock (_Lock)
            {
                if (_CachedNotificationContent.Count <= 0)
                {
                    return NotificationType.None;
                }
                else if (_CachedNotificationContent.Count == 1)
                {
                    foreach (var entry in _CachedNotificationContent)
                    {
                        // if it has only one entry, then it is a single message or picture notification
                        if (entry.Value.Count == 1)
                        {
                            // LastIsPicture is true only when AddNotificationPicture came after
                            // the most recent AddNotificationContent, so content must be added
                            // before its picture to reach the picture case.
                            return LastIsPicture ? NotificationType.SingleFeedSinglePicture : NotificationType.SingleFeedSingleMessage;
                        } 
                        else
                        {
                            // a single feed with multiple messages requires a different layout
                            return NotificationType.SingleFeedMultiMessage;
                        }
                    }
                }
                return NotificationType.MultiFeedMultiMessage;
            }
        }


        /// <summary>
        /// The actual style selection, for now there are three main types of notification
        /// (a) Single messages (big text)
        /// (b) Multi-Line messages (inbox)
        /// (c) Single pictures (big picture)
        /// </summary>
        /// <returns>The style</returns>
        public static NotificationCompat.Style GetStyle()
        {
            // The type, the title and the lines are each read under a separate lock acquisition,
            // so content added between these calls can appear in one part and not another.
            switch (GetNotificationType())
            {
                case NotificationType.SingleFeedSingleMessage:
                    var bigTextStyle = new NotificationCompat.BigTextStyle();
                    {
                        bigTextStyle.SetBigContentTitle(BigContentTitle());
                        var messages = GetLines();
                        if (messages.Count > 0)
                        {
                            // Big text shows the raw message, while the inbox cases below run each
                            // line through Html.FromHtml.
                            bigTextStyle.BigText(messages[0]);
                        }
                        return bigTextStyle;
                    }
                case NotificationType.SingleFeedMultiMessage:
                    var inboxStyle = new NotificationCompat.InboxStyle();
                    {
                        inboxStyle.SetBigContentTitle(BigContentTitle());
                        var messages = GetLines();

                        foreach (var ms in messages)
                        {
                            inboxStyle.AddLine(Html.FromHtml(ms));
                        }
                    }
                    return inboxStyle;
                case NotificationType.SingleFeedSinglePicture:
                    var bigPictureStyle = new NotificationCompat.BigPictureStyle();
                    {
                        bigPictureStyle.SetBigContentTitle(BigContentTitle());
                        // The summary is the feed's single cached message, or empty text if there
                        // is none.
                        bigPictureStyle.SetSummaryText(GetLines().FirstOrDefault() ?? string.Empty);
                        bigPictureStyle.BigPicture(_CachedObjPicture);
                    }
                    return bigPictureStyle;
                case NotificationType.MultiFeedMultiMessage:
                    var inboxStyle2 = new NotificationCompat.InboxStyle();
                    {
                        // Example: feed A with two messages and feed B with one give the title for
                        // 3, plus two lines holding A's latest message and B's, each prefixed by
                        // its feed name in bold.
                        inboxStyle2.SetBigContentTitle(BigContentTitle());
                        var messages = GetLines();
                        foreach (var ms in messages)
                        {
                            inboxStyle2.AddLine(Html.FromHtml(ms));
                        }
                    }
                    return inboxStyle2;
                case NotificationType.None:
                default:
                    // With an empty cache, no style is built and callers receive null.
                    return null;
            }

        }

        private static string BigContentTitle()
        {
            lock (_Lock)
            {
                if (_CachedNotificationContent.Count == 1)
                {
                    foreach (var entry in _CachedNotificationContent)
                    {
                        // A single feed's title is the FeedName stored with its first message.
                        return entry.Value[0].FeedName;
                    }
                    return string.Empty;
                }
                else if (_CachedNotificationContent.Count > 1)
                {
                    int total = 0;
                    foreach (var entry in _CachedNotificationContent)
                    {
                        total += entry.Value.Count;
                    }

                    // The count is the total number of messages across all feeds, not the number
                    // of feeds.
                    return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} new Omlets", "If you receive a large number of messages in the background, then you see a message '50 new Omlets' meaning '50 new messages.' Where {0} is the number of messages. "), total.ToString());
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        private static List<string> GetLines()
        {
            lock (_Lock)
            {
                // With one feed, every message becomes a line; with several feeds, only the last
                // message of each feed does, prefixed by its feed name in bold markup.
                List<string> lines = new List<string>();
                if (_CachedNotificationContent.Count == 1)
                {
                    foreach (var entry in _CachedNotificationContent)
                    {
                        foreach (var cache in entry.Value.ToList())
                        {
                            lines.Add(cache.Message);
                        }
                    }
                }
                else if (_CachedNotificationContent.Count > 1)
                {
                    foreach (var entry in _CachedNotificationContent)
                    {

                        var cacheArray = entry.Value.ToList();
                        var lastMsg = cacheArray[cacheArray.Count - 1];
                        lines.Add(string.Format("<b>{0}</b> {1}", lastMsg.FeedName, lastMsg.Message));
                    }
                }
                return lines;
            }
        }

        /// <summary>
        /// The cache takes ownership of the bitmap: the previous one is recycled when replaced, and
        /// this one is recycled on clear, so callers must not draw it afterwards.
        /// </summary>
        public static void AddNotificationPicture(Bitmap objPicture)
        {
            lock (_Lock)
            {
                if (_CachedObjPicture != null)
                {
                    _CachedObjPicture.Recycle();
                    _CachedObjPicture = null;
                }
                _CachedObjPicture = objPicture;
            }
            // Set outside the lock; any later AddNotificationContent turns it back off.
            LastIsPicture = true;
        }

        public static void AddNotificationContent(long feedId, string title, string text)
        {
            lock (_Lock)
            {
                if (_CachedNotificationContent == null)
                {
                    _CachedNotificationContent = new Dictionary<long, List<NotificationCacheEntry>>();
                }
                if (!_CachedNotificationContent.ContainsKey(feedId))
                {
                    // The first message from a feed creates its list, which also raises the feed
                    // count that decides the notification type.
                    _CachedNotificationContent[feedId] = new List<NotificationCacheEntry>();
                }
                _CachedNotificationContent[feedId].Add(new NotificationCacheEntry(feedId, title, text));
            }
            LastIsPicture = false;
        }

        /// <summary>
        /// LastIsPicture is not reset here; the next AddNotificationContent clears it. A picture
        /// added alone after clearing leaves the type at None, because no feed entry exists.
        /// </summary>
        public static void ClearCachedNotificationContent()
        {
            lock (_Lock)
            {
                // The bitmap is recycled before the reference is dropped, which releases its pixel
                // memory right away.
                if (_CachedObjPicture != null)
                {
                    _CachedObjPicture.Recycle();
                    _CachedObjPicture = null;
                }
                // start over with an empty cache for the next notification
                _CachedNotificationContent = null;
                _CachedNotificationContent = new Dictionary<long, List<NotificationCacheEntry>>();
            }
        }

        /// <summary>
        /// Read by GetNotificationType; it records only which add method ran last, not whether a
        /// picture is cached.
        /// </summary>
        public static bool LastIsPicture { get; private set; }
        private static Bitmap _CachedObjPicture = null;

        #endregion
    }
}
