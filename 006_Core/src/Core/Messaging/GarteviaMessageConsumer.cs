/*
 * Keeps a local message store in step with the messaging service over one RPC client. ConsumeLoop
 * connects, hands pushed messages to the message processor, then asks the service which feeds
 * changed. It asks forward from the last synced point first, then backward over older history, and
 * queues the changed feeds. A single FeedFetchWorker drains that queue, using each feed's
 * FetchMask bits to pick which fetches to run, and every fetch writes its results through
 * MessageProcessor.ProcessActionAsync. Start must run first: ConsumeLoop sets _MsgClient and
 * _Account and launches the worker, and the fetch methods rely on all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using C5;

using Core.Model;
using Core.Nearby;
using Core.Util;

namespace Core.Messaging {
    public partial class GarteviaMessageConsumer {
        /// <summary>
        /// Completed with an exception by TriggerResync. ConsumeLoop replaces it on each connection
        /// and waits on it beside the service subscription, so failing it makes the loop reconnect
        /// and recheck dirty feeds.
        /// </summary>
        private TaskCompletionSource<object> _ResyncRequired;

        private readonly GarteviaClient _GarteviaClient;
        private Task _ConsumeTask;
        private int? _MemoryTrimLevel;

        /// <summary>
        /// The client of the current connection, replaced on each pass of ConsumeLoop; the fetch
        /// methods and the interest handlers all call whichever one is current when they run.
        /// </summary>
        private WsRpcClient<Gartevia.LDDeviceToClusterRequestContainer, Gartevia.LDDeviceToClusterResponseContainer> _MsgClient;
        private string _Account;

        /// <summary>
        /// One queued feed. The heap orders entries by ExpectedNewMessageTime, and QueuePosition
        /// lets a queued entry be deleted from the heap without searching it.
        /// </summary>
        private class FeedFetchQueueEntry {
            public Gartevia.LDFeed Feed;
            public IPriorityQueueHandle<FeedFetchQueueEntry> QueuePosition; // non-null if queued

            /// <summary>
            /// Setting decodes the identifier into Feed, which the comparer and the fetch requests
            /// read; reading returns Feed.Encoded.
            /// </summary>
            public string FeedIdentifier {
                get {
                    return Feed.Encoded;
                }
                set {
                    Feed = Gartevia.LDFeed.Decode(value);
                }
            }

            /// <summary>
            /// Copied from the feed's ApproximateDirtyTime when queued; among feeds of the same
            /// system or non-system group, a larger value is fetched sooner.
            /// </summary>
            public long ExpectedNewMessageTime;
        }

        /// <summary>
        /// Guards _FeedsToFetch, _ActivelyFetching and _PendingFetching together. A feed id is in
        /// _PendingFetching exactly while its entry sits in the heap, and it moves to
        /// _ActivelyFetching while the worker fetches it.
        /// </summary>
        private readonly object _FetchStateLock = new object();
        private IntervalHeap<FeedFetchQueueEntry> _FeedsToFetch = new IntervalHeap<FeedFetchQueueEntry>(new FeedFetchQueueEntryComparer());
        private List<string> _ActivelyFetching = new List<string>();
        private Dictionary<string, FeedFetchQueueEntry> _PendingFetching = new Dictionary<string, FeedFetchQueueEntry>();
        /// <summary>
        /// Set when entries are queued and reset by the worker once nothing is pending, so the
        /// worker sleeps only while the queue is empty.
        /// </summary>
        private AsyncManualResetEvent _FetchWorkAvailable = new AsyncManualResetEvent();
        /// <summary>
        /// Shared delay for feeds requeued after a network error; ConsumeLoop resets it on every
        /// successful connection.
        /// </summary>
        private readonly ExponentialBackoff _Backoff = Pipeline.CreateNetworkBackoff();

        /// <summary>
        /// DeleteMin takes the smallest entry, so system feeds come out before all others. Within
        /// each group, the feed with the largest ExpectedNewMessageTime comes first.
        /// </summary>
        private class FeedFetchQueueEntryComparer : Comparer<FeedFetchQueueEntry> {
            public override int Compare(FeedFetchQueueEntry x, FeedFetchQueueEntry y) {
                var a = x.Feed.IsSystemFeed;
                var b = y.Feed.IsSystemFeed;
                if(a && !b) return -1;
                if(b && !a) return 1;
                // Example: x at 200 and y at 100 give Math.Sign(100 - 200) = -1, so x is ordered
                // ahead of y.
                return Math.Sign(y.ExpectedNewMessageTime - x.ExpectedNewMessageTime);
            }
        }

        public delegate void NetworkStateDelegate();
        /// <summary>
        /// The private hooks start as empty delegates, so they can be invoked without a null check;
        /// ConsumeLoop calls DidConnect, WillResync and DidCheckDirty on each connection.
        /// </summary>
        private NetworkStateDelegate WillResync = delegate { };
        private NetworkStateDelegate DidConnect = delegate { };
        /// <summary>
        /// WillStartFetching fires when work arrives while nothing is pending or active, and
        /// DidFinishFetching fires when the worker leaves both empty; ConsumeLoop hooks them to the
        /// client's interest count.
        /// </summary>
        public event NetworkStateDelegate WillStartFetching = delegate { };
        private NetworkStateDelegate DidCheckDirty = delegate { };
        public event NetworkStateDelegate DidFinishFetching = delegate { };

        /// <summary>
        /// Realtime subscriptions are run through this pool, built with a size of one.
        /// </summary>
        private TaskPool _RealtimePool = new TaskPool(1);

        public GarteviaMessageConsumer(GarteviaClient client) {
            _GarteviaClient = client;
        }

        /// <summary>
        /// Repeated calls return the same task, and the lock keeps two callers from starting two
        /// consume loops.
        /// </summary>
        public Task Start() {
            Logger.WriteLine("starting consumer");
            lock(this) {
                if(_ConsumeTask != null) return _ConsumeTask;
                _ConsumeTask = Task.Run(() => ConsumeLoop());
                return _ConsumeTask;
            }
        }

        /// <summary>
        /// Stops by aborting the current messaging client. Being async void, it cannot be awaited,
        /// and a failure while getting the client does not reach the caller.
        /// </summary>
        public async void Stop() {
            Logger.WriteLine("Scheduling stop");
            var client = await _GarteviaClient.MsgClient;
            client.Abort();
        }

        public void OnTrimMemory(int level) {
            _MemoryTrimLevel = level;
        }

        /// <summary>
        /// TrySetException ignores every call after the first, so several terminated pushes during
        /// one connection cause a single resync.
        /// </summary>
        private void TriggerResync() {
            _ResyncRequired.TrySetException(new Exception("Inbox subscription terminated, resyncing"));
        }

        private void NotifySubscriptionFail() {
        }

        /// <summary>
        /// Each pass of the outer loop connects, catches up on dirty feeds, then waits until the
        /// subscription ends or a resync is asked for. The loop is left by break only when the
        /// subscription call fails with an ApiException.
        /// </summary>
        private async Task ConsumeLoop() {
            // The account the fetches ask for its own records (its last-read marker) with.
            _Account = (await _GarteviaClient.GetAccountClusterAsync()).Account;
            var method_list = new Dictionary<string, Action<object>>();

            // All six push types map to one handler, which picks its action by the push's runtime
            // type.
            method_list[Gartevia.LDMessageDeliveryPush.JsonTypeName] =
            method_list[Gartevia.LDInboxDeliveryMessagePush.JsonTypeName] =
            method_list[Gartevia.LDMessageTerminatedPush.JsonTypeName] =
            method_list[Gartevia.LDRealtimeMessageDeliveryPush.JsonTypeName] =
            method_list[Gartevia.LDInboxDeliveryTerminatedPush.JsonTypeName] =
            method_list[Gartevia.LDItemBroadcastStateChangedPush.JsonTypeName] =
            msg => {
                if(msg is Gartevia.LDMessageDeliveryPush) {
                    _GarteviaClient.MessageProcessor.ProcessLiveReceived(((Gartevia.LDMessageDeliveryPush)msg).Message);
                } else if(msg is Gartevia.LDInboxDeliveryMessagePush) {
                    _GarteviaClient.MessageProcessor.ProcessLiveReceived(((Gartevia.LDInboxDeliveryMessagePush)msg).Message);
                } else if(msg is Gartevia.LDRealtimeMessageDeliveryPush) {
                    _GarteviaClient.MessageProcessor.ProcessLiveReceived(((Gartevia.LDRealtimeMessageDeliveryPush)msg).Message);
                } else if(msg is Gartevia.LDInboxDeliveryTerminatedPush) {
                    // A terminated inbox push fails _ResyncRequired, which wakes the wait at the
                    // end of the outer loop.
                    TriggerResync();
                } else if(msg is Gartevia.LDItemBroadcastStateChangedPush) {
                    LocationMonitor.SharedInstance.HandleNearbyItem((Gartevia.LDItemBroadcastStateChangedPush)msg);
                } else if(msg is Gartevia.LDMessageTerminatedPush) {
                    NotifySubscriptionFail();
                } else {
                    Logger.WriteLine("Unknown push received {0} : {1}", msg.GetType(), JsonUtils.SerializeObject(msg));
                }
            };

            // Started before the first connection. It waits on _FetchWorkAvailable, so it idles
            // until feeds are queued.
            var periodic = Task.Factory.StartNew(()=>FeedFetchWorker(), TaskCreationOptions.LongRunning);

            // Added once, outside the reconnect loop. Each handler reads _MsgClient when it fires,
            // so it reaches the client of the current connection.
            WillStartFetching += () => _MsgClient.IncrementInterest();
            DidFinishFetching += () => _MsgClient.DecrementInterest();

            while(true) {
                // A fresh source per connection, so a resync requested during an earlier
                // connection does not end this one at once.
                _ResyncRequired = new TaskCompletionSource<object>();

                var msgClient = await _GarteviaClient.MsgClient;
                _MsgClient = msgClient;

                Task<object> subTask;
                try {
                    // The returned task is what the loop waits on at the end of the pass. An
                    // ApiException ends consuming, while the two connection errors loop back at
                    // once for the client again.
                    subTask = await msgClient.CallForServices(null, method_list);
                } catch(ApiException e) {
                    break;
                } catch(GarteviaNetworkException e) {
                    Logger.WriteLine("messaging service failed to connect");
                    continue;
                } catch(GarteviaException e) {
                    Logger.WriteLine("messaging service failed to connect");
                    continue;
                }

                DidConnect();
                _Backoff.Reset(); // only relies on failures since last network hiccup
                WillResync();

                // Read once per connection; the dirty-feed steps below change this same object and
                // write it back.
                MDevice device_state = null;
                await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                    device_state = storage.Messaging.Device;
                });

                // Feeds flagged in storage as needing work are queued before the dirty check, so
                // work left from an earlier run is picked up.
                var needing_work = await _GarteviaClient.MessageProcessor.GetObject(sc => sc.Messaging.FeedsNeedingWorkFromService);
                EnqueueFeedsForFetch(needing_work);

                // Counted once per connection, before any dirty feeds are inserted below.
                var known_feeds = await _GarteviaClient.MessageProcessor.GetObject(sc => sc.DatabaseConnection.Table<Feed>().Count());

                // Two phases share this loop. While caught_up is false, dirty feeds are requested
                // forward from FeedSyncEnd until a response is not Partial. Once caught_up is
                // true, they are requested from FeedSyncStart to fill the older range up to
                // FeedSyncSplit. Either phase stops early when a request fails.
                bool caught_up = false;
                while(true) {
                    if(caught_up && known_feeds == 0) {
                        // nothing is stored locally, so there is no older range to backfill
                        await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                            device_state.FeedSyncStart = device_state.FeedSyncSplit;
                            storage.UpdateObject(device_state);
                        });
                    }
                    // The backward phase is done once FeedSyncStart has reached FeedSyncSplit.
                    if(caught_up && device_state.FeedSyncStart >= device_state.FeedSyncSplit) break;

                    Gartevia.LDDirtyFeedsResponse resp = null;
                    try {
                        resp = await msgClient.Call<Gartevia.LDDirtyFeedsResponse>(caught_up ?
                            new Gartevia.LDGetDirtyFeedsRequest {
                                Since = device_state.FeedSyncStart
                            } :
                            new Gartevia.LDGetDirtyFeedsRequest {
                                Since = device_state.FeedSyncEnd
                            });
                    } catch(GarteviaException e) {
                        Logger.WriteLine("checking dirty feeds failed {0}", e);
                    }
                    // A failed request leaves the sync markers unchanged, so a later connection
                    // asks again from the same point.
                    if(resp == null) break;

                    // since tracks the latest write time seen and becomes the new sync marker; it
                    // starts from the marker the request used.
                    var since = caught_up ? device_state.FeedSyncStart : device_state.FeedSyncEnd;
                    var to_fetch = new List<Feed>();
                    await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                        foreach(var dirty in resp.Dirty) {
                            since = Math.Max(dirty.LastWriteTime, since);
                            // In the backward phase, processing stops at the first entry written
                            // after FeedSyncSplit; since has already taken that entry's time.
                            if(caught_up && dirty.LastWriteTime > device_state.FeedSyncSplit) break;

                            var feed = storage.GetObjectByKey<Feed>(dirty.Feed.Encoded);
                            if(feed == null) {
                                // A feed not stored locally whose Acceptance is 3 is skipped, so
                                // nothing is created for it.
                                if(Feed.AcceptanceFromString(dirty.Acceptance) == 3) continue;
                                // New feeds start as Expired; each successful messages or members
                                // fetch clears Expired.
                                storage.InsertObject(feed = new Feed {
                                    Identifier = dirty.Feed.Encoded,
                                    Kind = dirty.Feed.Kind,
                                    Expired = true
                                });
                                // Bit 5 makes the worker run FetchOlderFeedMessagesInternal until
                                // the older history is complete.
                                if(feed.DecodedFeed.ShouldFullSync) {
                                    feed.FetchMask |= (1L << 5);
                                }
                                if(dirty.LastRenderableTime.HasValue) {
                                    // Stored at a thousandth of the service value.
                                    feed.RenderableTime = dirty.LastRenderableTime / 1000;
                                }
                            } else {
                                // Marked changed before its fields are set below, the same order
                                // the fetch methods use.
                                storage.UpdateObject(feed);
                            }

                            feed.Acceptance = Feed.AcceptanceFromString(dirty.Acceptance);
                            feed.HasWriteAccess = true;
                            // The dirty time plus the response's Window is the point after which
                            // FetchFeedMessagesInternal may mark the feed clean; it also orders
                            // the fetch queue.
                            feed.ApproximateDirtyTime = dirty.LastWriteTime + resp.Window;
                            // Bit 0 asks for new messages; bit 1, cleared here, asks for the feed
                            // state. The worker runs the bits in the order 1, 2, 3, 4, 0, 5.
                            feed.FetchMask |= (1L << 0);
                            feed.FetchMask &= ~(1L << 1);

                            // Acceptance 6 drops the new-message request and queues the feed only
                            // if another fetch bit is still set. Acceptance 3 deletes the feed,
                            // its contents and related Like notifications.
                            if(feed.Acceptance == 6) {
                                feed.FetchMask &= ~(1L << 0);
                                if(feed.FetchMask != 0) {
                                    to_fetch.Add(feed);
                                }
                            } else if(feed.Acceptance == 3) {
                                var app_storage = (AppModel.AppStorageContext)storage;
                                var likes = new List<Notification>();
                                // Only Like notifications whose referenced object is still stored
                                // and belongs to this feed are collected and passed to
                                // DeleteFeedAndContents.
                                foreach(var notification in app_storage.App.ListLatestNotifications<Notification>()) {
                                    if(notification.Type == NotificationType.Like) {
                                        var obj = storage.GetObjectById<DbObj>(notification.ReferenceId);
                                        if(obj != null && obj.FeedId == feed.Id) {
                                            likes.Add(notification);
                                        }
                                    }
                                }
                                app_storage.App.DeleteFeedAndContents(feed, likes);
                            } else {
                                to_fetch.Add(feed);
                            }
                        }

                        // Forward phase: FeedSyncEnd advances only when the newest write seen is
                        // past the split. Backward phase: a complete response sets FeedSyncStart
                        // to the split, and a Partial one resumes from since. Example: start 100,
                        // split 500 and a Partial response whose latest write is 300 give
                        // FeedSyncStart 300, and the next request asks since 300.
                        if(!caught_up) {
                            if(since > device_state.FeedSyncSplit) {
                                device_state.FeedSyncEnd = since;
                            }
                            if(!(resp.Partial ?? false)) {
                                caught_up = true;
                            }
                        } else {
                            if(!(resp.Partial ?? false)) {
                                device_state.FeedSyncStart = device_state.FeedSyncSplit;
                            } else {
                                device_state.FeedSyncStart = since;
                            }
                        }
                        storage.UpdateObject(device_state);
                    });

                    // Queued after the storage action has finished, so the worker reads the feeds
                    // as written here.
                    EnqueueFeedsForFetch(to_fetch);
                }
                // Called whether the dirty check finished or stopped on a failed request.
                DidCheckDirty();

                // Either the subscription task ending or a resync request starts the next pass,
                // which reconnects and rechecks dirty feeds.
                await Task.WhenAny(subTask, _ResyncRequired.Task);
            }

            Logger.WriteLine("Aborting message consume");
        }

        public void EnqueueFeedForFetch(Feed feed) {
            var to_enqueue = new List<Feed>(1);
            to_enqueue.Add(feed);
            EnqueueFeedsForFetch(to_enqueue);
        }

        /// <summary>
        /// Pages are slices of a feed's history: the feeds they belong to are queued for fetching.
        /// </summary>
        public void AddDiscoveredPages(List<Core.QuadeliaModel.MPageState> pages) {
            // Only Identifier is set on these Feed objects; the worker reloads each feed from
            // storage by that key.
            EnqueueFeedsForFetch(pages.Select(p => p.FeedKey).Distinct().Select(key => new Feed { Identifier = key }).ToList());
        }

        /// <summary>
        /// The feeds of the pages leave the fetch queue; a fetch already running finishes.
        /// </summary>
        public void UnsyncFeed(List<Core.QuadeliaModel.MPageState> pages) {
            // Removing both the heap entry and the map entry keeps the two in step. If the queue
            // ends up empty, the worker resets _FetchWorkAvailable itself when it wakes.
            lock(_FetchStateLock) {
                foreach(var key in pages.Select(p => p.FeedKey).Distinct()) {
                    FeedFetchQueueEntry entry;
                    if(!_PendingFetching.TryGetValue(key, out entry)) continue;
                    _FeedsToFetch.Delete(entry.QueuePosition);
                    _PendingFetching.Remove(key);
                }
            }
        }

        /// <summary>
        /// Feeds already pending are skipped. A feed the worker is fetching right now can still be
        /// queued again, and is then fetched a second time.
        /// </summary>
        public void EnqueueFeedsForFetch(List<Feed> to_fetch) {
            lock(_FetchStateLock) {
                var become_busy = false;
                // was_empty is true when any feed was pending or active, so WillStartFetching
                // fires only when new work reaches an idle queue. Example: nothing pending or
                // active plus one new feed gives false, and the event fires.
                var was_empty = _PendingFetching.Count + _ActivelyFetching.Count > 0;
                foreach(var feed in to_fetch) {
                    if(_PendingFetching.ContainsKey(feed.Identifier)) continue;
                    become_busy = true;
                    var entry = new FeedFetchQueueEntry {
                        ExpectedNewMessageTime = feed.ApproximateDirtyTime,
                        FeedIdentifier = feed.Identifier
                    };
                    // Add stores the heap handle into QueuePosition, which UnsyncFeed later uses
                    // to delete the entry.
                    _FeedsToFetch.Add(ref entry.QueuePosition, entry);
                    _PendingFetching[feed.Identifier] = entry;
                }
                if(become_busy) {
                    _FetchWorkAvailable.Set();
                    if(!was_empty) {
                        WillStartFetching();
                    }
                }
            }
        }

        /// <summary>
        /// How the worker ends a feed's fetch: requeue it after a backoff, clear its fetch work and
        /// write access, or just drop it.
        /// </summary>
        private enum PostFetchAction {
            Reschedule,
            MarkInaccessible,
            RemoveFromQueue
        }

        /// <summary>
        /// Handles one feed at a time. An entry moves from pending to active under the lock, the
        /// feed is fetched outside it, and the lock is taken again to update the bookkeeping and
        /// report when all work is done.
        /// </summary>
        private async Task FeedFetchWorker() {
            while(true) {
                await _FetchWorkAvailable.WaitAsync();
                FeedFetchQueueEntry entry;
                lock(_FetchStateLock) {
                    // things might've beendequeued since we were awoken
                    if(_FeedsToFetch.Count == 0) {
                        _FetchWorkAvailable.Reset();
                        continue;
                    }
                    entry = _FeedsToFetch.DeleteMin();
                    _ActivelyFetching.Add(entry.FeedIdentifier);
                    _PendingFetching.Remove(entry.FeedIdentifier);
                }

                Feed feed = null;
                await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                    feed = storage.GetObjectByKey<Feed>(entry.FeedIdentifier);
                });
                // A feed deleted from storage since it was queued is dropped without fetching.
                if(feed == null) {
                    lock(_FetchStateLock) {
                        _ActivelyFetching.Remove(entry.FeedIdentifier);
                    }
                    continue;
                }
                // Kept apart because the MarkInaccessible step can replace feed with null, while
                // the id is still needed to clear _ActivelyFetching.
                string identifier_copy = feed.Identifier;

                PostFetchAction next_step;
                try {
                    // Steps run in a fixed order: state, details, last read, members, new
                    // messages, then older history. An exception in one step skips the rest.
                    if((feed.FetchMask & (1L << 1)) != 0) {
                        await FetchFeedState(feed);
                    }
                    if((feed.FetchMask & (1L << 2)) != 0) {
                        await FetchFeedDetails(feed);
                    }
                    if((feed.FetchMask & (1L << 3)) != 0) {
                        await FetchLastRead(feed);
                    }
                    if((feed.FetchMask & (1L << 4)) != 0) {
                        await FetchFeedMembers(feed);
                    }
                    if((feed.FetchMask & (1L << 0)) != 0) {
                        await FetchFeedMessagesInternal(feed);
                    }
                    if((feed.FetchMask & (1L << 5)) != 0) {
                        // With oldest 0, the recursion returns true only once OldestFromService is
                        // at or below 0, so it keeps pulling older batches until the history is
                        // complete or a request fails.
                        await FetchOlderFeedMessagesInternal(feed, 0);
                    }
                    next_step = PostFetchAction.RemoveFromQueue;
                } catch(ApiException e) {
                    NotifyFetchFailure(identifier_copy, e);
                    // Permission errors stop further fetching of this feed, other API errors only
                    // drop it from the queue, and network errors requeue it.
                    if(e.Reason == "RequisitePermissionMissing" || e.Reason == "Unauthorized") {
                        Logger.WriteLine("feed no longer accessible {0}", feed.Identifier);
                        next_step = PostFetchAction.MarkInaccessible;
                    } else if(e.Reason == "MigrationTimingIssue") {
                        next_step = PostFetchAction.RemoveFromQueue;
                    } else {
                        Logger.WriteLine("unexpected api error, skipping feed this session {0}:{1}", feed.Identifier, e);
                        next_step = PostFetchAction.RemoveFromQueue;
                    }
                } catch(GarteviaNetworkException e) {
                    next_step = PostFetchAction.Reschedule;
                } catch(AbortedException e) {
                    // app is shutting down
                    break;
                } catch(Exception e) {
                    // unexpeted error
                    Logger.WriteLine("Fatal unknown exception fetching messages {0}", e);
                    // Rethrowing ends the worker's loop, and with it all queued fetching.
                    throw;
                }
                if(next_step == PostFetchAction.MarkInaccessible) {
                    await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                        feed = storage.GetObjectById<Feed>(feed.Id);
                        if(feed == null) return;
                        feed.FetchMask = 0;
                        feed.HasWriteAccess = false;
                        // A feed with no stored range (NewestFromService 0, or below
                        // OldestFromService) is marked Expired as well.
                        if(feed.NewestFromService < feed.OldestFromService || feed.NewestFromService == 0) {
                            feed.Expired = true; // probably no longer in system
                        }
                        storage.UpdateObject(feed);
                    });
                }

                lock(_FetchStateLock) {
                    // The nested lock in EnqueueFeedsForFetch is taken by the same thread, which
                    // C# locks allow. The requeued feed then counts as pending, so the checks
                    // below neither reset the event nor report finishing.
                    if(next_step == PostFetchAction.Reschedule && feed != null) {
                        var feedsToRequeue = new List<Feed>();
                        feedsToRequeue.Add(feed);
                        EnqueueFeedsForFetch(feedsToRequeue);
                    }

                    _ActivelyFetching.Remove(identifier_copy);
                    // The event is reset only when nothing is pending; DidFinishFetching also
                    // needs nothing active.
                    if(_PendingFetching.Count == 0) {
                        _FetchWorkAvailable.Reset();
                        if(_ActivelyFetching.Count == 0) {
                            DidFinishFetching();
                        }
                    }
                }

                if(next_step == PostFetchAction.Reschedule) {
                    // Taken outside the lock, so callers can still queue feeds while the worker
                    // waits.
                    await _Backoff.DelayAsync();
                }
            }
        }

        /// <summary>
        /// Gathers every !member message across continuation pages before writing, so one storage
        /// action processes them all; a failure on any page writes none of them.
        /// </summary>
        private async Task FetchFeedMembers(Feed feed) {
            if(feed == null) return;
            byte[] next = null;
            var mems = new List<Gartevia.LDMessage>();
            do {
                var req = new Gartevia.LDGetMessagesByTypeRequest {
                    Feed = feed.DecodedFeed,
                    Type = "!member",
                    NextResult = next
                };

                var resp = await _MsgClient.Call<Gartevia.LDGetMessagesWithContinuationResponse>(req);

                foreach(var mem in resp.Messages) {
                    mems.Add(mem);
                }

                // A null ContinuationKey marks the last page.
                next = resp.ContinuationKey;
            } while(next != null);

            await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                feed = storage.GetObjectById<Feed>(feed.Id);
                if(feed == null) return;
                // Marked changed first, as the state and details fetches do: the processors then
                // find this copy of the feed, and its write below keeps what they changed.
                storage.UpdateObject(feed);
                foreach(var mem in mems) {
                    _GarteviaClient.MessageProcessor.ProcessObj(commit, mem, _GarteviaClient.MessageProcessor.PersistentPipeline, null);
                }
                feed.FetchMask &= ~(1L << 4);
                feed.HasWriteAccess = true;
                feed.Expired = false;
                storage.UpdateObject(feed);
            });
        }

        /// <summary>
        /// Reloads the caller's feed from storage by Identifier, so a detached Feed object works; a
        /// feed not found makes the fetch do nothing.
        /// </summary>
        public async Task FetchFeedMessages(Feed feed) {
            await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                feed = storage.GetObjectByKey<Feed>(feed.Identifier);
            });

            await FetchFeedMessagesInternal(feed);
        }

        /// <summary>
        /// Pulls messages newer than NewestFromService in chunks, commits them in one storage
        /// action, and calls itself again while the service still reports more. A network error
        /// after at least one chunk commits what arrived and then rethrows; one on the first chunk
        /// is thrown at once.
        /// </summary>
        private async Task FetchFeedMessagesInternal(Feed feed) {
            if(feed == null) return;

            Exception partialError = null;
            var chunks = new List<Gartevia.LDGetMessagesResponse>();
            var retrieved = 0;
            var partial = true;

            var newest = feed.NewestFromService;
            do {
                Gartevia.LDGetMessagesResponse chunk;
                try {
                    chunk = await _MsgClient.Call<Gartevia.LDGetMessagesResponse>(new Gartevia.LDGetMessagesSinceRequest {
                        Feed = feed.DecodedFeed,
                        Timestamp = newest
                    });
                } catch(GarteviaNetworkException e) {
                    if(chunks.Count > 0) {
                        // if we already have some messages, go ahead and commit them
                        // then quit out
                        partialError = e;
                        break;
                    } else {
                        throw;
                    }
                }

                chunks.Add(chunk);
                retrieved += chunk.Messages.Count;
                // The loop ends on a non-Partial chunk or once 250 messages have gathered.
                // Example: Partial chunks of 100, 100 and 60 give 260, so those are committed and
                // the method recurses from the new NewestFromService.
                if(!chunk.Partial) {
                    partial = false;
                    break;
                }
                if(retrieved >= 250) {
                    break;
                }
                // The last message's timestamp in this chunk becomes the next Since bound.
                newest = chunk.Messages[chunk.Messages.Count - 1].Timestamp;
            } while(true);

            await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                feed = storage.GetObjectById<Feed>(feed.Id);
                if(feed == null) return;
                storage.UpdateObject(feed);

                foreach(var chunk in chunks) {
                    foreach(var msg in chunk.Messages) {
                        // NewestFromService only moves forward, to the newest committed timestamp.
                        feed.NewestFromService = Math.Max(feed.NewestFromService, msg.Timestamp);
                        _GarteviaClient.MessageProcessor.ProcessObj(commit, msg, _GarteviaClient.MessageProcessor.PersistentPipeline, null);
                    }
                }

                if(!partial) {
                    // Server time is local milliseconds plus ServerTimeDelta, multiplied by 1000
                    // to match ApproximateDirtyTime. While that time is not yet past the dirty
                    // time, bit 0 stays set on the stored feed.
                    if((JavaMilliTime.Now + _MsgClient.ServerTimeDelta) * 1000 > feed.ApproximateDirtyTime) {
                        // at this point, there might still be 'dirty' on the service.
                        // we're worried that the server might have done a write to the
                        // feed while we're in this method, but the dirty mark might not
                        // be there because we were fetching in the write window.
                        // so, don't mark the feed as clean if the server's write time
                        // is within the window that we could even be hitting this.
                        // the downside is that we frequently re-fetch.  the upside is
                        // that all clients sync to a server's timestamp, not theirs
                        feed.FetchMask &= ~(1L << 0);
                    }
                }

                feed.HasWriteAccess = true;
                feed.Expired = false;
                storage.UpdateObject(feed);
            });

            // Rethrown after the commit, so the worker still sees the network error and
            // reschedules the feed.
            if(partialError != null) throw partialError;
            // Recursion starts from the reloaded feed, whose NewestFromService now holds the
            // newest committed timestamp; a feed deleted meanwhile ends it at once.
            if(partial) {
                await FetchFeedMessagesInternal(feed);
            }
        }

        /// <summary>
        /// Returns false when the feed is gone or OldestFromService is 0, the value written once
        /// its older history has been fully fetched.
        /// </summary>
        public async Task<bool> FetchOlderFeedMessages(Feed feed, long? oldest = null) {
            await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                feed = storage.GetObjectById<Feed>(feed.Id);
            });
            if(feed == null) return false;
            if(feed.OldestFromService == 0) return false;
            return await FetchOlderFeedMessagesInternal(feed, oldest);
        }

        /// <summary>
        /// Pulls messages before OldestFromService in batches of roughly 100, walking backward. It
        /// returns true when no bound was given or the bound was reached, and false when nothing
        /// older remains. If the bound is not yet reached, it recurses for the next batch.
        /// </summary>
        private async Task<bool> FetchOlderFeedMessagesInternal(Feed feed, long? oldest) {
            if(feed == null) return false;

            // we have to fetch the resulting range backwards because new
            // messages are sequential
            Exception partialError = null;
            var chunks = new List<Gartevia.LDGetMessagesResponse>();
            var retrieved = 0;
            var partial = true;

            var last = feed.OldestFromService;
            do {
                Gartevia.LDGetMessagesResponse chunk;
                try {
                    chunk = await _MsgClient.Call<Gartevia.LDGetMessagesResponse>(new Gartevia.LDGetMessagesBeforeRequest {
                        Feed = feed.DecodedFeed,
                        Timestamp = last
                    });
                } catch(GarteviaNetworkException e) {
                    if(chunks.Count > 0) {
                        // if we already have some messages, go ahead and commit them
                        // then quit out
                        partialError = e;
                        break;
                    } else {
                        throw;
                    }
                }

                chunks.Add(chunk);
                retrieved += chunk.Messages.Count;
                if(!chunk.Partial) {
                    partial = false;
                    break;
                }
                if(retrieved >= 100) {
                    break;
                }
                // The last message's timestamp in this chunk becomes the next Before bound.
                last = chunk.Messages[chunk.Messages.Count - 1].Timestamp;
            } while(true);

            await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                feed = storage.GetObjectById<Feed>(feed.Id);
                if(feed == null) return;
                storage.UpdateObject(feed);

                foreach(var chunk in chunks) {
                    foreach(var msg in chunk.Messages) {
                        // OldestFromService only moves back, to the oldest committed timestamp.
                        feed.OldestFromService = Math.Min(feed.OldestFromService, msg.Timestamp);
                        _GarteviaClient.MessageProcessor.ProcessObj(commit, msg, _GarteviaClient.MessageProcessor.PersistentPipeline, null);
                    }
                }

                feed.HasWriteAccess = true;
                if(!partial) {
                    // 0 records that the whole history is stored; bit 5 is cleared with it.
                    feed.OldestFromService = 0;
                    feed.FetchMask &= ~(1L << 5);
                }
                feed.Expired = false;
                storage.UpdateObject(feed);
            });

            if(partialError != null) throw partialError;

            if(feed == null || feed.OldestFromService == 0) return false;
            // Example: with oldest 5000 and OldestFromService now 4200, the bound is reached and
            // true is returned; at 6000 it recurses for another batch.
            if(!oldest.HasValue || feed.OldestFromService <= oldest.Value) return true;
            return await FetchOlderFeedMessagesInternal(feed, oldest);
        }

        /// <summary>
        /// Refreshes Acceptance from the service and clears bit 1. The request is sent before the
        /// storage action, so a failed call leaves the bit set.
        /// </summary>
        private async Task FetchFeedState(Feed feed) {
            if(feed != null) {
                var resp = await _MsgClient.Call<Gartevia.LDFeedStateResponse>(new Gartevia.LDGetFeedStateRequest {
                    Feed = feed.DecodedFeed
                });

                await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                    feed = storage.GetObjectById<Feed>(feed.Id);
                    if(feed == null) return;
                    feed.Acceptance = Feed.AcceptanceFromString(resp.AcceptanceState);
                    feed.FetchMask &= ~(1L << 1);
                    feed.HasWriteAccess = true;
                    storage.UpdateObject(feed);
                });
            }
        }

        /// <summary>
        /// The details are one message of type !feed_details with an empty id; bit 2 is cleared
        /// even when the service returns no message.
        /// </summary>
        private async Task FetchFeedDetails(Feed feed) {
            if(feed != null) {
                var resp = await _MsgClient.Call<Gartevia.LDGetMessageResponse>(new Gartevia.LDGetMessageByIdRequest {
                    Feed = feed.DecodedFeed,
                    Id = new Gartevia.LDTypedId {
                        Type = "!feed_details",
                        Id = new byte[0]
                    }
                });

                await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                    feed = storage.GetObjectById<Feed>(feed.Id);
                    if(feed == null) return;
                    feed.FetchMask &= ~(1L << 2);
                    storage.UpdateObject(feed);

                    if(resp.Message != null)
                        _GarteviaClient.MessageProcessor.ProcessObj(commit, resp.Message, _GarteviaClient.MessageProcessor.PersistentPipeline, null);
                });
            }
        }

        /// <summary>
        /// Asks for this account's lastRead message, keyed by the UTF-8 bytes of _Account.
        /// ConsumeLoop sets _Account before it starts the worker.
        /// </summary>
        private async Task FetchLastRead(Feed feed) {
            if(feed != null) {
                var resp = await _MsgClient.Call<Gartevia.LDGetMessageResponse>(new Gartevia.LDGetMessageByIdRequest {
                    Feed = feed.DecodedFeed,
                    Id = new Gartevia.LDTypedId {
                        Type = "lastRead",
                        Id = Encoding.UTF8.GetBytes(_Account)
                    }
                });

                await _GarteviaClient.MessageProcessor.ProcessActionAsync((storage, commit) => {
                    feed = storage.GetObjectById<Feed>(feed.Id);
                    if(feed == null) return;
                    feed.FetchMask &= ~(1L << 3);
                    storage.UpdateObject(feed);

                    if(resp.Message != null)
                        _GarteviaClient.MessageProcessor.ProcessObj(commit, resp.Message, _GarteviaClient.MessageProcessor.PersistentPipeline, null);
                });
            }
        }

        /// <summary>
        /// Runs the subscription through _RealtimePool, passing the token both to the pool and to
        /// the subscription itself.
        /// </summary>
        public Task SubscribeForRealtime(Feed feed, CancellationToken cancel) {
            return _RealtimePool.Run(() => SubscribeForRealtimeInternal(feed, cancel), cancel);
        }

        /// <summary>
        /// Subscribes the feed for realtime messages and keeps it subscribed until the token is
        /// cancelled. A failed request is retried after a backoff delay, and an ended subscription
        /// is renewed at once. On cancellation it sends an unsubscribe; an AlreadySubscribed reply
        /// instead ends with OperationCanceledException and no unsubscribe.
        /// </summary>
        private async Task SubscribeForRealtimeInternal(Feed feed, CancellationToken cancel) {
            ExponentialBackoff backoff = Pipeline.CreateNetworkBackoff();
            bool needs_delay = false;
            var msgClient = await _GarteviaClient.MsgClient;

            // we can't use a token because the rpccall itself is earmarked with that token, and will unwire before we
            // can unsubscribe
            var aborted = new TaskCompletionSource<object>();
            cancel.Register(() => aborted.TrySetCanceled());

            Task<object> subscription;
            while(true) {
                if(needs_delay) {
                    await backoff.DelayAsync(cancel);
                    needs_delay = false;
                }
                cancel.ThrowIfCancellationRequested();

                try {
                    subscription = await msgClient.CallForSubscription(new Gartevia.LDSubscribeFeedRealtimeRequest {
                        Feed = feed.DecodedFeed
                    }, cancel);
                } catch(GarteviaNetworkException e) {
                    Logger.WriteLine("susbcribing for realtime failed {0}", e);
                    needs_delay = true;
                    continue;
                } catch(ApiException e) {
                    if(e.Reason == "AlreadySubscribed") {
                        Logger.WriteLine("already subscribed for realtime, need to be more careful");
                        throw new OperationCanceledException();
                    } else {
                        Logger.WriteLine("susbcribing for realtime failed {0}", e);
                        needs_delay = true;
                        continue;
                    }
                } catch(GarteviaException e) {
                    Logger.WriteLine("susbcribing for realtime failed {0}", e);
                    needs_delay = true;
                    continue;
                }

                // Only cancellation leaves the loop. If the subscription ends first, needs_delay
                // is false and the feed is resubscribed straight away.
                if(await Task.WhenAny(aborted.Task, subscription) == aborted.Task) break;
            }

            try {
                // Sent with the last subscription's task so the request goes through its session;
                // a failed unsubscribe is only logged.
                await msgClient.CallInSession(new Gartevia.LDUnsubscribeFeedRealtimeRequest {
                    Feed = feed.DecodedFeed
                }, subscription);
            } catch(GarteviaException e) {
                Logger.WriteLine("Unsubscribe realtime failed {0}", e);
            }
        }
    }
}
