/*
 * Collects model changes and hands them to subscribers, either at once or in batches. The Queue*
 * methods fill a pending QueuedEvents batch. ReleaseEvents swaps that batch for an empty one and
 * schedules delivery on _EventScheduler, where the private ReleaseEvents raises identity,
 * feed-list, feed, member, notification and per-feed object events in that order. Per-feed object
 * watchers live in a dictionary guarded by a lock and copied before each delivery, while the
 * Notify* methods raise their event straight away on the caller's thread. LiveFeedEvents
 * separately tracks what each sender is doing in each feed, expires those entries on a timer and
 * sends the local user's own activity as a realtime message.
 */
using Core.Messaging;
using Core.Model;
using Gartevia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Core.App
{
    public partial class EventCoordinator
    {
        public delegate void FeedListChangedHandler(object sender, EventArgs e);

        public delegate void FeedChangedHandler(object sender, FeedChangedEventArgs e);

        public delegate void FeedMemberChangedHandler(object sender, FeedMemberChangedEventArgs e);

        public delegate void ObjectAddedHandler(object sender, ObjectAddedEventArgs e);

        public delegate void BadgeAccomplishedHandler(object sender, BadgeAccomplishedEventArgs e);

        public delegate void BroadcastSettingMenuOpenedHandler(object sender, BroadcastSettingMenuOpenedEventArgs e);

        public delegate void IdentityChangedHandler(object sender, IdentityChangedEventArgs e);

        public delegate void NotificationsChangedHandler(object sender, EventArgs e);

        public delegate void FavoritesChangedHandler(object sender, EventArgs e);

        public delegate void NearbyChangedHandler(object sender, EventArgs e);

        public delegate void DocumentUpdatedHandler(object sender, DocumentUpdatedEventArgs e);

        public delegate void AppItemUpdateHandler(object sender, EventArgs e);

        public delegate void ChallengeUpdatedHandler(object sender, ChallengeEventArgs e);

        public delegate void ContactJoinedHandler(object sender, ContactJoinedEventArgs e);

        public delegate void SpecialHeartCheckHandler(object sender, SpecialHeartCheckEventArgs e);

        public delegate void TimezoneChangedHandler(object sender, EventArgs e);

        public delegate void TimeChangedHandler(object sender, EventArgs e);

        public delegate void ToastHandler(object sender, ToastEventArgs e);

        public delegate void GameSettingsChangedHandler(object sender, GameSettingsChangedEventArgs e);

        public delegate void ObjInFeedHandler(object sender, ObjChangedEventArgs e);

        public delegate void StickerItemUpdateHandler(object sender, StickerItemUpdatedEventArgs e);

        /// <summary>
        /// Set from CommonUtils.CurrentTimeMillis() at construction, whenever a released batch
        /// holds feed changes, and by SetFeedListChanged, so a reader can compare two readings to
        /// tell whether the feed list moved on in between.
        /// </summary>
        public long FeedListVersion;
        
        /// <summary>
        /// Each event starts with an empty handler that subscribers cannot remove, because they
        /// hold no reference to it, so these events can be raised without a null check.
        /// </summary>
        public event FeedListChangedHandler FeedListChanged = (a, b) => { };
        public event FeedChangedHandler FeedChanged = (object a, FeedChangedEventArgs b) => { };
        public event FeedMemberChangedHandler FeedMemberChanged = (object a, FeedMemberChangedEventArgs b) => { };
        public event ObjectAddedHandler ObjectAdded = (object a, ObjectAddedEventArgs b) => { };
        public event BadgeAccomplishedHandler BadgeAccomplished = (object a, BadgeAccomplishedEventArgs b) => { };
        private BroadcastSettingMenuOpenedHandler BroadcastSettingMenuOpened = (object a, BroadcastSettingMenuOpenedEventArgs b) => { };
        public event IdentityChangedHandler IdentityChanged = (object a, IdentityChangedEventArgs b) => { };
        public event NotificationsChangedHandler NotificationsChanged = (object a, EventArgs b) => { };
        public event FavoritesChangedHandler FavoritesChanged = (object a, EventArgs b) => { };
        public event NearbyChangedHandler NearbyChanged = (object a, EventArgs b) => { };
        public event DocumentUpdatedHandler DocumentUpdated = (object a, DocumentUpdatedEventArgs b) => { };
        public event FeedListChangedHandler AnyObjChanged = (a, b) => { };
        public event EventHandler RenderablesReceived = (a, b) => { };
        public event EventCoordinator.StickerItemUpdateHandler StickerItemUpdated = (a, b) => { };
        public event EventCoordinator.AppItemUpdateHandler AppItemUpdated = (a, b) => { };
        public event EventCoordinator.ChallengeUpdatedHandler ChallengeUpdated = (a, b) => { };
        public event EventCoordinator.ContactJoinedHandler ContactJoined = (a, b) => { };
        public event EventCoordinator.SpecialHeartCheckHandler SpecialHeartNeedCheck = (object a, EventCoordinator.SpecialHeartCheckEventArgs b) => { };
        public event EventCoordinator.TimezoneChangedHandler TimezoneChanged = (a, b) => { };
        public event EventCoordinator.TimeChangedHandler TimeChanged = (a, b) => { };
        public event EventCoordinator.ToastHandler ToastRequest = (a, b) => { };
        public event EventCoordinator.GameSettingsChangedHandler GameSettingsChanged = (object a, EventCoordinator.GameSettingsChangedEventArgs b) => { };


        /// <summary>
        /// Receives each released batch through Run and is created once in the constructor.
        /// </summary>
        private readonly TaskPool _EventScheduler;
        /// <summary>
        /// Maps a feed id to the combined ObjInFeedHandler for that feed, stored as Delegate and
        /// cast back on use. The dictionary is also the lock for every access to it, and a feed
        /// with no watchers has no entry.
        /// </summary>
        private Dictionary<long, Delegate> _ObjInFeedChanged = new Dictionary<long, Delegate>();

        public LiveFeedEvents FeedActivity = new LiveFeedEvents();

        /// <summary>
        /// The batch that the Queue* methods write into. ReleaseEvents replaces it, so code must
        /// read the field each time rather than keep a reference to an old batch.
        /// </summary>
        private QueuedEvents _PendingEvents = new QueuedEvents();

        public EventCoordinator()
        {
            FeedListVersion = CommonUtils.CurrentTimeMillis();
            _EventScheduler = new TaskPool(1);
        }

        /// <summary>
        /// Adds the handler to the feed's multicast delegate, so adding the same handler twice
        /// makes it run twice per delivery.
        /// </summary>
        public void AddObjWatcherForFeed(long feedId, ObjInFeedHandler handler)
        {
            lock (_ObjInFeedChanged)
            {
                if (!_ObjInFeedChanged.ContainsKey(feedId))
                {
                    // Seeding the entry with null lets the combine below serve a first watcher
                    // too, because adding a handler to a null delegate yields that handler alone.
                    _ObjInFeedChanged[feedId] = null;
                }

                _ObjInFeedChanged[feedId] = (ObjInFeedHandler)_ObjInFeedChanged[feedId] + handler;
            }
        }

        /// <summary>
        /// The feed must already have an entry, or the dictionary indexer throws
        /// KeyNotFoundException. Removing the last handler leaves null, and the entry is then
        /// dropped so later snapshots no longer include the feed.
        /// </summary>
        public void RemoveObjWatcherForFeed(long feedId, ObjInFeedHandler handler)
        {
            lock (_ObjInFeedChanged)
            {
                _ObjInFeedChanged[feedId] = (ObjInFeedHandler)_ObjInFeedChanged[feedId] - handler;
                if (_ObjInFeedChanged[feedId] == null)
                {
                    _ObjInFeedChanged.Remove(feedId);
                }
            }
        }

        /// <summary>
        /// Groups changed objects by feed into one ObjChangedEventArgs per feed in the pending
        /// batch, with each list keyed by object id. An object queued twice in the same list keeps
        /// only the later instance, while one queued as added and then as deleted appears in both
        /// lists. Every item is cast to IRenderableObj, so a non-renderable object throws
        /// InvalidCastException.
        /// </summary>
        internal void QueueObjInFeedEvent(IEnumerable<IObj> added, IEnumerable<IObj> updated, IEnumerable<IObj> deleted)
        {
            foreach (var o in added)
            {
                if (!_PendingEvents.ObjInFeedEvents.ContainsKey(o.FeedId))
                {
                    _PendingEvents.ObjInFeedEvents[o.FeedId] = new ObjChangedEventArgs(o.FeedId);
                }

                _PendingEvents.ObjInFeedEvents[o.FeedId].Added[o.Id] = (IRenderableObj)o;
            }

            foreach (var o in updated)
            {
                if (!_PendingEvents.ObjInFeedEvents.ContainsKey(o.FeedId))
                {
                    _PendingEvents.ObjInFeedEvents[o.FeedId] = new ObjChangedEventArgs(o.FeedId);
                }

                _PendingEvents.ObjInFeedEvents[o.FeedId].Updated[o.Id] = (IRenderableObj)o;
            }

            foreach (var o in deleted)
            {
                if (!_PendingEvents.ObjInFeedEvents.ContainsKey(o.FeedId))
                {
                    _PendingEvents.ObjInFeedEvents[o.FeedId] = new ObjChangedEventArgs(o.FeedId);
                }

               _PendingEvents.ObjInFeedEvents[o.FeedId].Deleted[o.Id] = (IRenderableObj)o;
            }
        }

        /// <summary>
        /// Duplicates are kept, so a feed queued twice gets two FeedChanged events on release.
        /// </summary>
        internal void QueueFeedChangedEvent(Feed feed)
        {
            _PendingEvents.FeedsWithChange.Add(feed);
        }

        internal void QueueFeedMembershipChangedEvent(FeedMember member)
        {
            _PendingEvents.FeedMembersWithChange.Add(member);
        }

        internal void QueueIdentityChangedEvent(Identity identity)
        {
            _PendingEvents.IdentitiesWithChange.Add(identity);
        }

        internal void QueueNotificationChangedEvent(Notification notification)
        {
            _PendingEvents.NotificationsWithChange.Add(notification);
        }

        internal void ReleaseEvents()
        {
            // The pending batch is swapped for a fresh one before scheduling, so events queued
            // while this batch is being delivered go into the next batch instead of mutating the
            // one being read. The Queue* methods take no lock, so queuing and this swap are
            // expected to run on one thread. With nothing queued since the last release there is
            // nothing to tell.
            if (_PendingEvents.IsEmpty)
                return;
            var releasing = _PendingEvents;
            _PendingEvents = new QueuedEvents();

            _EventScheduler.Run(() => ReleaseEvents(releasing)).DieOnException();
        }

        /// <summary>
        /// Runs on the scheduler with a batch that no other code writes to any more. Every raise
        /// after IdentityChanged sits in its own try/catch that hands the exception to
        /// ExceptionSupport.ReportAndExit.
        /// </summary>
        private void ReleaseEvents(QueuedEvents events)
        {
            // Raised for every released batch, even when only other kinds of change were queued,
            // in which case Identities is an empty list. Handlers receive the batch's own list,
            // not a copy.
            IdentityChanged(this, new IdentityChangedEventArgs { Identities = events.IdentitiesWithChange });

            if (events.FeedsWithChange.Count > 0) {
                // Bumped before FeedListChanged fires, so its handlers already see the new
                // version.
                FeedListVersion = CommonUtils.CurrentTimeMillis();
                try
                {
                    FeedListChanged(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ExceptionSupport.ReportAndExit(e);
                }

                // Raises one FeedChanged per queued entry, after the single FeedListChanged for
                // the batch.
                foreach (var f in events.FeedsWithChange)
                {
                    try
                    {
                        FeedChanged(this, new FeedChangedEventArgs { Feed = f });
                    }
                    catch (Exception e)
                    {
                        ExceptionSupport.ReportAndExit(e);
                    }
                }
            }

            if (events.FeedMembersWithChange.Count > 0)
            {
                foreach (var m in events.FeedMembersWithChange)
                {
                    try
                    {
                        FeedMemberChanged(this, new FeedMemberChangedEventArgs { Member = m });
                    }
                    catch (Exception e)
                    {
                        ExceptionSupport.ReportAndExit(e);
                    }
                }
            }

            if (events.NotificationsWithChange.Count > 0)
            {
                try
                {
                    NotificationsChanged(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ExceptionSupport.ReportAndExit(e);
                }
            }

            // The batch's notification list is dropped once NotificationsChanged has gone out, and
            // nothing later in this method reads it.
            events.NotificationsWithChange = null;

            Dictionary<long, Delegate> handlerSnapshot;
            // The copy is taken under the lock and the handlers run outside it, so a handler that
            // adds or removes watchers does not change the dictionary being enumerated. Such
            // changes take effect from the next batch, so a watcher removed during delivery is
            // still called this time.
            lock (_ObjInFeedChanged)
            {
                handlerSnapshot = new Dictionary<long, Delegate>(_ObjInFeedChanged);
            }

            foreach (var pairs in handlerSnapshot)
            {
                ObjChangedEventArgs args;
                // A feed with watchers but no changes in this batch gets no call. A feed with
                // changes but no watcher is still counted by AnyObjChanged and ObjectAdded below.
                events.ObjInFeedEvents.TryGetValue(pairs.Key, out args);

                if (args != null)
                {
                    try
                    {
                        ((ObjInFeedHandler)pairs.Value)(this, args);
                    }
                    catch (Exception e)
                    {
                        ExceptionSupport.ReportAndExit(e);
                    }
                }
            }

            // Fires once per batch if any feed had added, updated or deleted objects.
            if (events.ObjInFeedEvents.Count > 0)
            {
                try
                {
                    AnyObjChanged(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ExceptionSupport.ReportAndExit(e);
                }
            }

            // Raises one ObjectAdded per added object across all feeds; updated and deleted
            // objects raise none here. first is true only for the batch's first event, and
            // LastInBatch needs both the last feed (i + 1 == count) and that feed's last object
            // (pos + 1 == total). For example, feed A with two added objects and feed B with one
            // give A/0 first, A/1 neither and B/0 last.
            bool first = true;
            int count = events.ObjInFeedEvents.Values.Count;
            int i = 0;
            foreach (var args in events.ObjInFeedEvents.Values)
            {
                var added = args.Added;
                int total = added.Count;
                int pos = 0;
                foreach (var pair in added)
                {
                    ObjectAdded(this, new ObjectAddedEventArgs
                    {
                        FirstInBatch = first,
                        LastInBatch = ((i + 1) == count) && ((pos + 1) == total),
                        ObjectId = pair.Key,
                        ObjectType = pair.Value.Type,
                        FeedId = args.FeedId,
                        SenderId = pair.Value.SenderId
                    });
                    first = false;
                    pos++;
                }
                i++;
            }
        }
        /// <summary>
        /// Moves the version on without raising FeedListChanged.
        /// </summary>
        public void SetFeedListChanged()
        {
            FeedListVersion = CommonUtils.CurrentTimeMillis();
        }

        /// <summary>
        /// The Notify* methods raise their event synchronously on the caller's thread and bypass
        /// the batch and the scheduler. Several of them pass null instead of EventArgs.Empty, so
        /// their handlers must not dereference e.
        /// </summary>
        public void NotifyFavoritesChanged()
        {
            FavoritesChanged(this, null);
        }

        public void NotifyNewRenderables()
        {
            RenderablesReceived(this, null);
        }

        public void NotifyNearbyChanged()
        {
            NearbyChanged(this, null);
        }

        public void NotifyContactJoined(Identity identity)
        {
            ContactJoined(this, new ContactJoinedEventArgs {ContactIdentity = identity});
        }

        public void NotifyBadgeAccomplished(BadgeManager.BadgeType badgeType)
        {
            var handler = BadgeAccomplished;
            if (handler != null)
                handler(this, new BadgeAccomplishedEventArgs { BadgeType = badgeType });
        }

        public void NotifyDocumentUpdated(string documentId)
        {
            DocumentUpdated(this, new DocumentUpdatedEventArgs { Document = documentId });
        }

        public void NotifyAppItemUpdated()
        {
            AppItemUpdated(this, null);
        }

        public void NotifyStickerItemUpdated(StickerItem stickerItem)
        {
            StickerItemUpdated(this, new StickerItemUpdatedEventArgs { UpdatedItem = stickerItem });
        }

        public void SendToastRequest(string toastMessage, bool longToast = false)
        {
            ToastRequest(this, new ToastEventArgs { ToastMessage = toastMessage, LongToast = longToast });
        }

        public void NotifyChallengeUpdated(GameChallenge challenge)
        {
            ChallengeUpdated(this, new ChallengeEventArgs { Challenge = challenge });
        }

        public void NotifySpecialHeartNeedCheck(string specialHeartLabel, object value)
        {
            SpecialHeartNeedCheck(this, new SpecialHeartCheckEventArgs { SpecialHeartLabel = specialHeartLabel, CheckValue = value });
        }

        public void NotifyGameSettingsChanged(GamesUtil.GameSettings.Type type, bool enabled)
        {
            GameSettingsChanged(this, new GameSettingsChangedEventArgs { SettingsType = type, Enabled = enabled });
        }

        public void NotifyTimezoneChanged()
        {
            TimezoneChanged(this, null);
        }

        public void NotifyTimeChanged()
        {
            TimeChanged(this, null);
        }

        public class FeedChangedEventArgs : EventArgs
        {
            public Feed Feed;
        }

        public class FeedMemberChangedEventArgs : EventArgs
        {
            public FeedMember Member;
        }

        /// <summary>
        /// FirstInBatch and LastInBatch mark the first and last ObjectAdded of one released batch,
        /// as worked out in ReleaseEvents.
        /// </summary>
        public class ObjectAddedEventArgs : EventArgs
        {
            public long ObjectId;
            public long FeedId;
            public long SenderId;
            public string ObjectType;
            public bool FirstInBatch;
            public bool LastInBatch;
        }

        public class BadgeAccomplishedEventArgs : EventArgs
        {
            public BadgeManager.BadgeType BadgeType;
        }

        public class IdentityChangedEventArgs : EventArgs
        {
            public List<Identity> Identities;
        }

        public class DocumentUpdatedEventArgs : EventArgs
        {
            public string Document;
        }

        public class ContactJoinedEventArgs : EventArgs
        {
            public Identity ContactIdentity;
        }

        public class ChallengeEventArgs : EventArgs
        {
            public GameChallenge Challenge;
        }

        /// <summary>
        /// A per-feed change set built by QueueObjInFeedEvent. Its three dictionaries are keyed by
        /// object id and start empty, so any of them can still be empty at delivery.
        /// </summary>
        public class ObjChangedEventArgs : EventArgs
        {
            public readonly long FeedId;
            public readonly Dictionary<long, IRenderableObj> Added;
            public readonly Dictionary<long, IRenderableObj> Updated;
            public readonly Dictionary<long, IRenderableObj> Deleted;

            public ObjChangedEventArgs(long feedId)
            {
                FeedId = feedId;
                Added = new Dictionary<long, IRenderableObj>();
                Updated = new Dictionary<long, IRenderableObj>();
                Deleted = new Dictionary<long, IRenderableObj>();
            }
        }

        public class StickerItemUpdatedEventArgs : EventArgs
        {
            public StickerItem UpdatedItem;
        }

        public class SpecialHeartCheckEventArgs : EventArgs
        {
            public string SpecialHeartLabel;
            public object CheckValue;
        }

        public class GameSettingsChangedEventArgs : EventArgs
        {
            public GamesUtil.GameSettings.Type SettingsType;
            public bool Enabled;
        }

        public class ToastEventArgs : EventArgs
        {
            public string ToastMessage;
            public bool LongToast;
        }

        /// <summary>
        /// Holds one batch of changes between two releases. After a release the scheduler reads it
        /// while a fresh instance collects new changes.
        /// </summary>
        private class QueuedEvents
        {
            public QueuedEvents()
            {
                FeedsWithChange = new List<Feed>();
                FeedMembersWithChange = new List<FeedMember>();
                IdentitiesWithChange = new List<Identity>();
                NotificationsWithChange = new List<Notification>();
                ObjInFeedEvents = new Dictionary<long, ObjChangedEventArgs>();
            }

            public List<Feed> FeedsWithChange { get; set; }

            public List<FeedMember> FeedMembersWithChange { get; set; }

            public List<Identity> IdentitiesWithChange { get; set; }

            public List<Notification> NotificationsWithChange { get; set; }

            public Dictionary<long, ObjChangedEventArgs> ObjInFeedEvents { get; set; }

            /// <summary>
            /// For ObjInFeedEvents this counts feeds, not objects. It is true only when all five
            /// collections are empty.
            /// </summary>
            public bool IsEmpty
            {
                get { return FeedsWithChange.Count + FeedMembersWithChange.Count + IdentitiesWithChange.Count + NotificationsWithChange.Count + ObjInFeedEvents.Count == 0; }
            }
        }


        public class LiveFeedEvents
        {
            /// <summary>
            /// Holds the latest activity update per feed id and sender principal. Entries stay
            /// until a timeout check finds them expired, and readers filter them by Expiration.
            /// </summary>
            private readonly Dictionary<long, Dictionary<string, UserActivityEventArgs>> _FeedUserActivity =
                new Dictionary<long, Dictionary<string, UserActivityEventArgs>>();

            /// <summary>
            /// Stores the presence handlers for each feed, combined into one multicast delegate.
            /// The entry is removed when its last handler goes.
            /// </summary>
            private readonly Dictionary<long, FeedPresenceHandler> _FeedEventHandlers =
                new Dictionary<long, FeedPresenceHandler>();

            /// <summary>
            /// CurrentActivityForFeed returns this for feeds with no stored activity. Every such
            /// caller gets the same instance, so changing it would be seen by all of them.
            /// </summary>
            private readonly Dictionary<string, UserActivityEventArgs> _EmptyFeedActivity =
                new Dictionary<string, UserActivityEventArgs>(0);

            /// <summary>
            /// Guards all the dictionaries in this class. Handlers are called only after it has
            /// been released.
            /// </summary>
            private readonly object _Lock = new object();
            /// <summary>
            /// Records the last activity the local user shared, keyed by the feed key string given
            /// to ShareFeedActivity, together with its start time in CommonUtils.CurrentTimeMillis
            /// units. Both are used to suppress repeats.
            /// </summary>
            private readonly Dictionary<string, string> _CurrentActivity = new Dictionary<string, string>();
            private readonly Dictionary<string, long> _CurrentActivityStartTimes = new Dictionary<string, long>();

            /// <summary>
            /// The first handler for a feed is stored as is, and later ones are combined with it.
            /// </summary>
            public void AddWatcherForFeedActivity(long feedId, FeedPresenceHandler action)
            {
                lock (_Lock)
                {
                    if (!_FeedEventHandlers.ContainsKey(feedId))
                        _FeedEventHandlers[feedId] = action;
                    else
                        _FeedEventHandlers[feedId] = _FeedEventHandlers[feedId] + action;
                }
            }

            /// <summary>
            /// Unknown feed ids are ignored, and the entry is dropped once its delegate becomes
            /// null.
            /// </summary>
            public void RemoveWatcherForFeedActivity(long feedId, FeedPresenceHandler action)
            {
                lock (_Lock)
                {
                    if (_FeedEventHandlers.ContainsKey(feedId))
                    {
                        _FeedEventHandlers[feedId] = _FeedEventHandlers[feedId] - action;

                        if (_FeedEventHandlers[feedId] == null)
                            _FeedEventHandlers.Remove(feedId);
                    }
                }
            }

            /// <summary>
            /// Stores update as the sender's latest entry in its feed, replacing any earlier one,
            /// and tells the feed's watchers outside the lock. It then waits timeout seconds plus
            /// one more before checking whether that activity has expired, so a timeout of 15 gives
            /// a wait of 16000 ms. Because the method is async void it returns to the caller at the
            /// first await, and any exception after that point does not reach the caller.
            /// </summary>
            internal async void NotifyFeedActivity(UserActivityEventArgs update, int timeout)
            {
                FeedPresenceHandler handler = null;
                lock (_Lock)
                {
                    if (!_FeedUserActivity.ContainsKey(update.Feed))
                        _FeedUserActivity[update.Feed] = new Dictionary<string, UserActivityEventArgs>();

                    if (_FeedUserActivity[update.Feed].ContainsKey(update.SenderPrincipal))
                        _FeedUserActivity[update.Feed].Remove(update.SenderPrincipal);

                    _FeedUserActivity[update.Feed][update.SenderPrincipal] = update;

                    _FeedEventHandlers.TryGetValue(update.Feed, out handler);
                }
                if (handler != null)
                    handler(this, update);

                // ConfigureAwait(false) means CheckActivityTimeout, and any handler it calls, runs
                // without the caller's context.
                await Task.Delay((timeout*1000) + 1000).ConfigureAwait(false);

                CheckActivityTimeout(update);
            }

            /// <summary>
            /// Returns a new dictionary that holds only entries whose Expiration is still after
            /// DateTime.UtcNow, so expired entries that the timeout check has not yet removed are
            /// hidden. The result is a copy that callers can keep after the lock is released.
            /// </summary>
            public Dictionary<string, UserActivityEventArgs> CurrentActivityForFeed(long feedId)
            {
                lock (_Lock)
                {
                    return _FeedUserActivity.ContainsKey(feedId)
                        ? _FeedUserActivity[feedId].Where(x => x.Value.Expiration > DateTime.UtcNow)
                            .ToDictionary(x => x.Key, x => x.Value)
                        : _EmptyFeedActivity;
                }
            }

            /// <summary>
            /// Looks up the sender's entry as it is now, which may be a newer update than the one
            /// that scheduled this check. The stored entry is removed and the watchers told only if
            /// it has expired, with State on update cleared to empty to mark the activity as over.
            /// If a newer update pushed Expiration later, nothing happens here, and that update's
            /// own check handles it.
            /// </summary>
            private void CheckActivityTimeout(UserActivityEventArgs update)
            {
                FeedPresenceHandler handler = null;
                lock (_Lock)
                {
                    if (_FeedUserActivity.ContainsKey(update.Feed) &&
                        _FeedUserActivity[update.Feed].ContainsKey(update.SenderPrincipal))
                    {
                        var currentUpdate = _FeedUserActivity[update.Feed][update.SenderPrincipal];
                        if (currentUpdate.Expiration <= DateTime.UtcNow)
                        {
                            _FeedUserActivity[update.Feed].Remove(update.SenderPrincipal);
                            if (_FeedEventHandlers.ContainsKey(update.Feed))
                            {
                                _FeedEventHandlers.TryGetValue(update.Feed, out handler);
                                // State is cleared only when there is a watcher to tell.
                                update.State = string.Empty;
                            }
                        }
                    }
                }
                if (handler != null)
                    handler(this, update);
            }

            /// <summary>
            /// Sends the local user's activity to a feed as a realtime "feedActivity" message.
            /// Nothing is sent if the feed is unknown or not writable, or if the activity would
            /// repeat what was just shared.
            /// </summary>
            public void ShareFeedActivity(string activity, string feed, int duration = 15)
            {
                Feed feedObj;
                lock (_Lock)
                {
                    // Takes Shared.Storage while holding _Lock, so code that takes these two locks
                    // in the opposite order could deadlock against this method.
                    lock (Shared.Storage)
                    {
                        feedObj = Shared.Storage.GetObjectByKey<Feed>(feed);
                        if (feedObj == null || !feedObj.HasWriteAccess)
                            return;
                    }

                    var currentTimeMs = CommonUtils.CurrentTimeMillis();
                    string currentActivity = null;
                    if (_CurrentActivity.ContainsKey(feed))
                        currentActivity = _CurrentActivity[feed];

                    // Drops a repeat of the current activity: an empty one every time, any other
                    // if it was shared less than 10000 ms ago. For example, "typing" at 0 and
                    // again at 4000 is dropped, while a third at 12000 is sent and restarts the
                    // window.
                    if (currentActivity == activity)
                    {
                        if (currentActivity == string.Empty)
                            return;

                        var activityStart = _CurrentActivityStartTimes[feed];
                        if (currentTimeMs-activityStart < 10000)
                            return;
                    }

                    // Recorded before the send, so a send that fails still counts as shared for
                    // the repeat check.
                    _CurrentActivity[feed] = activity;
                    _CurrentActivityStartTimes[feed] = currentTimeMs;
                }

                // The payload is a two-entry JSON object holding the activity and the duration as
                // a string, encoded as UTF-8 for sending.
                var payload = new Dictionary<string, string>(2)
                {
                    {"a", activity},
                    {"d", duration.ToString()},
                };

                var serializedData = JsonUtils.SerializeObject(payload);
                Pipeline.SharedInstance.Client.MessageSender.SendRealtime(
                            LDFeed.Decode(feed), "feedActivity", Encoding.UTF8.GetBytes(serializedData)).IgnoreExceptions(true);
            }

            public delegate void FeedPresenceHandler(object sender, UserActivityEventArgs args);
        }

        /// <summary>
        /// LiveFeedEvents keeps one of these per feed and sender. Expiration is compared with
        /// DateTime.UtcNow, so it must be in UTC. The setters are internal, and
        /// CheckActivityTimeout rewrites State on an instance that watchers have already received.
        /// </summary>
        public class UserActivityEventArgs : EventArgs
        {
            public string SenderPrincipal { get; internal set; }

            public string SenderName { get; internal set; }

            public string State { get; internal set; }

            public long Feed { get; internal set; }

            public DateTime Expiration { get; internal set; }
        }
    }
}
