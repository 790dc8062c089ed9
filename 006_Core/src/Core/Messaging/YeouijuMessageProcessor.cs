/*
 * Serialises all message-store work onto one background loop that commits to the database in
 * batches. Producers (received messages, delivery receipts, discovered pages and queued storage
 * actions) add to in-memory queues and set _ProcessingEvent under the lock on
 * _PersistentToProcess. RunProcessor drains realtime messages, receipts and pages, runs queued
 * actions, then feeds up to about 50 persistent objects through PersistentPipeline before one
 * SaveChanges. Each batch exposes a commit task, so callers can run follow-up work only after
 * their changes are saved. SetPipelineProvider must run before Start, and Start releases the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

using Xamarin.Auth;

using Core.Messaging;
using Core.QuadeliaModel;
using Core.AppModel;
using Core.Protocol;



namespace Core.Messaging {
    /// <summary>
    /// Holds the queues, pipelines and timers for one processing loop; the newest instance is
    /// exposed through Instance.
    /// </summary>
    public class YeouijuMessageProcessor {
        /// <summary>
        /// Overrun is set when the persistent queue passes its limit and the consumer is paused;
        /// the loop returns to Running once that queue is empty.
        /// </summary>
        enum ProcessorState {
            Running,
            Overrun,
            Cancelled
        }

        /// <summary>
        /// Overwritten by every constructor call, so it refers to the most recently built
        /// processor.
        /// </summary>
        internal static YeouijuMessageProcessor Instance;
        
        /// <summary>
        /// The loop task is started here but blocks on _StartedEvent, so nothing is processed until
        /// SetPipelineProvider has built the pipelines and Start has loaded the backlog.
        /// </summary>
        public YeouijuMessageProcessor(YeouijuClient client) {
            _YeouijuClient = client;
            Instance = this;
            
            _DatabaseConnection = _YeouijuClient.CreateDatabaseConnection();
            _ProcessingTask = Task.Run((Func<Task>)(async () => RunProcessor()));
        }
        
        public static void CheckProcessorThread() {
        }
        
        /// <summary>
        /// Built by SetPipelineProvider; the loop reads it once, after _StartedEvent fires, so
        /// replacing it after Start has no effect on the running loop.
        /// </summary>
        public TypedMessageProcessor<YeouijuStorageContext> PersistentPipeline { get; private set; }
        
        /// <summary>
        /// Reads the state without a lock, so the value may lag a transition made on the loop.
        /// </summary>
        public bool IsOverrun {
            get {
                return (_ProcessorState == ProcessorState.Overrun);
            }
        }
        
        /// <summary>
        /// Counts only persistent objects waiting to be processed, not realtime items, receipts,
        /// pages or queued actions.
        /// </summary>
        public int Pending {
            get {
                lock (_PersistentToProcess) {
                    return _PersistentToProcess.Count;
                }
            }
        }
        
        /// <summary>
        /// Caches the "fullyRegisteredForPush" preference; null means it has not been read yet, and
        /// ReceivedFromExternalChannel loads it on first use.
        /// </summary>
        public static bool? OkForExternalChannel {get; set;}

        /// <summary>
        /// Needs _Storage, so SetPipelineProvider must have been called first. The steps run in
        /// order: load the stored backlog, start feed and page refreshes, then open the loop.
        /// </summary>
        public void Start() {
            // Restores objects still marked as needing processing, plus anything buffered from the
            // external channel, so work survives a restart.
            lock (_PersistentToProcess) {
                var messages = GetMessagesNeedingProcessing();
                foreach (var msg in messages) {
                    _PersistentToProcess.AddLast(msg);
                }
            }

            var feeds = GetFeedsNeedingFetching();
            foreach (var feed in feeds) {
                // Refreshes are started without being awaited, and their exceptions are swallowed
                // so one failing feed does not stop startup.
                ExceptionSupport.IgnoreExceptions(App.FeedRefresher.RefreshAsync(feed.Identifier));
            }

            var pageFeeds = GetFeedsNeedingPageSync();
            foreach (var feed in pageFeeds) {
                // A feed state with a null or empty key cannot be synced, so it is logged,
                // reported and deleted rather than refreshed.
                if (feed.Key == null || feed.Key.Length == 0) {
                    Logger.WriteLine("Requesting page sync, but feed found with empty key!");
                    GA.TrackEvent(GA.Category.Exception, GA.Action.NullFeedInPageRefresher);
                    _DatabaseConnection.Delete(feed);
                    continue;
                }
                ExceptionSupport.IgnoreExceptions(App.PageListRefresher.RefreshAsync(feed.Key));
            }

            _TotalTimer.Start();
            // _StartedEvent wakes the loop for the first time, and _ProcessingEvent makes it check
            // the queues at once instead of waiting for the next producer.
            _ProcessorState = ProcessorState.Running;
            _StartedEvent.Set();
            _ProcessingEvent.Set();
        }

        /// <summary>
        /// The loop checks the state at the top of each pass, so a batch already running finishes
        /// and the loop exits afterwards; the event wakes it if it is idle.
        /// </summary>
        public void Stop() {
            _ProcessorState = ProcessorState.Cancelled;
            lock (_PersistentToProcess) {
                _ProcessingEvent.Set();
            }
        }
        
        /// <summary>
        /// Queues the cache clear as a storage action, so it runs on the loop between batches like
        /// all other storage access.
        /// </summary>
        public void OnTrimMemory(int level) {
            ProcessAction((storage, commit) => storage.ClearCache());
        }
        
        /// <summary>
        /// Both pipelines send unlisted message types to the provider's realtime or persistent
        /// processor, wrapped so it sees the provider's own storage context type. Listed keys are
        /// mapped to the built-in handlers, and ":end" maps to a processor that does nothing.
        /// </summary>
        public void SetPipelineProvider<TStorageContext>(IPipelineProvider<TStorageContext> provider) where TStorageContext : YeouijuStorageContext {
            // The same storage context serves both pipelines and every later batch.
            var storage = provider.CreateStorageContext(_DatabaseConnection);
            _Storage = storage;
            
            var ndp = new DoNothingProcessor<YeouijuStorageContext>();
            var rtConverting = new ContextConvertingProcessor<YeouijuStorageContext, TStorageContext>(storage, provider.RealtimeProcessor);
            _RealtimePipeline = new TypedMessageProcessor<YeouijuStorageContext>(rtConverting);
            _RealtimePipeline[":io"]        = new PageCompleteProcessor(_YeouijuClient);
            _RealtimePipeline[":page"]      = new PageProcessor(_YeouijuClient);
            
            var pConverting = new ContextConvertingProcessor<YeouijuStorageContext, TStorageContext>(storage, provider.PersistentProcessor);
            PersistentPipeline = new TypedMessageProcessor<YeouijuStorageContext>(pConverting);
            PersistentPipeline[":end"]      = ndp;
            PersistentPipeline[":deleted"]  = new DeleteProcessor(_YeouijuClient);
            PersistentPipeline["ref"]       = new BlobRefProcessor(_YeouijuClient);
            PersistentPipeline[":page"]     = new PageProcessor(_YeouijuClient);

            _DeliveryHandler = provider.DeliveryHandler;
        }
        
        readonly Task _ProcessingTask;
        readonly YeouijuClient _YeouijuClient;
        readonly Stopwatch _BatchTimer = new Stopwatch();
        /// <summary>
        /// Running totals across all batches: milliseconds spent in batches and the number of
        /// objects that processed successfully.
        /// </summary>
        long _TotalBatchTime = 0;
        int _TotalCount = 0;
        
        /// <summary>
        /// Outbound sends reported as delivered, guarded by their own lock and drained in the
        /// receipt step of each batch.
        /// </summary>
        readonly Queue<YeouijuOutboundMessage> _ObjectsDelivered = new Queue<YeouijuOutboundMessage>();
        /// <summary>
        /// Work that must run on the loop inside a batch. Each action receives the storage context
        /// and the batch commit task.
        /// </summary>
        readonly Queue<System.Action<YeouijuStorageContext, Task>> _DatabaseActions = new Queue<System.Action<YeouijuStorageContext, Task>>();
        readonly List<DiscoveredPage> _DiscoveredPages = new List<DiscoveredPage>();
        /// <summary>
        /// Producers set this event while holding the lock on _PersistentToProcess; the loop resets
        /// it after waking and rechecks the queues.
        /// </summary>
        readonly AsyncManualResetEvent _ProcessingEvent = new AsyncManualResetEvent();
        readonly AsyncManualResetEvent _StartedEvent = new AsyncManualResetEvent();
        /// <summary>
        /// Messages without a slot; these go through the realtime pipeline and are never counted
        /// toward the overrun limit.
        /// </summary>
        readonly Queue<YJPersistedObjectData> _RealtimeToProcess = new Queue<YJPersistedObjectData>();
        readonly Stopwatch _TotalTimer = new Stopwatch();
        
        /// <summary>
        /// The lock on this list also guards _RealtimeToProcess, _DatabaseActions,
        /// _PageSawObjActions and the event signals.
        /// </summary>
        LinkedList<YJPersistedObjectData> _PersistentToProcess = new LinkedList<YJPersistedObjectData>();
        SQLite.SQLiteConnection _DatabaseConnection;
        ProcessorState _ProcessorState;
        YeouijuStorageContext _Storage;
        TypedMessageProcessor<YeouijuStorageContext> _RealtimePipeline;
        readonly Stopwatch _RealtimeProcessingTimer = new Stopwatch();
        readonly Stopwatch _DeliveredProcessingTimer = new Stopwatch();
        readonly Stopwatch _ActionProcessingTimer = new Stopwatch();
        readonly Stopwatch _AddPageProcessingTimer = new Stopwatch();
        readonly Stopwatch _CommunicatePageProcessingTimer = new Stopwatch();
        readonly Stopwatch _DeduplicatingTimer = new Stopwatch();
        readonly Stopwatch _MessageProcessingTimer = new Stopwatch();
        readonly Stopwatch _PageSlotBookkeepingTimer = new Stopwatch();
        readonly Stopwatch _EndBatchTimer = new Stopwatch();
        readonly Stopwatch _CommitTimer = new Stopwatch();
        
        /// <summary>
        /// Called once per delivered outbound object that carries an app id, with the receipt that
        /// was built or received for it.
        /// </summary>
        Action<YeouijuStorageContext, byte[], MessageSentReceipt> _DeliveryHandler;

        /// <summary>
        /// Each pass either waits for a signal or runs one batch. A batch runs in fixed order:
        /// realtime messages, delivery receipts, discovered pages, queued actions, then persistent
        /// objects. All of this work shares one BeginChanges/SaveChanges pair and one commit task.
        /// </summary>
        async void RunProcessor() {
            await _StartedEvent.WaitAsync();
            // Captured once, so the pipeline built before Start is the one used for the life of
            // the loop.
            var pipeline = PersistentPipeline;

            while (_ProcessorState != ProcessorState.Cancelled) {
                bool everythingProcessed = false;
                // Resumes the consumer paused by ProcessReceived once the persistent backlog has
                // fully drained.
                if (_ProcessorState == ProcessorState.Overrun && _PersistentToProcess.Count == 0) {
                    _ProcessorState = ProcessorState.Running;
                    _YeouijuClient.MessageConsumer.Start();
                }

                bool shouldWait = false;
                lock (_PersistentToProcess) {
                    // Checked under the lock so a producer cannot add work between the check and
                    // the wait without also setting the event.
                    shouldWait = !StuffToProcess();
                }

                if (shouldWait) {
                    await _ProcessingEvent.WaitAsync();
                    // If a signal arrives between waking and Reset it is lost, but no work is
                    // lost: the next pass rechecks the queues under the lock before waiting again.
                    _ProcessingEvent.Reset();
                }
                else if (_ProcessorState != ProcessorState.Cancelled) {
                    int batchCount = 0;
                    int totalCount = 0;
                    var pageCompletion = new TaskCompletionSource<object>();
                    // Handed to processors and actions as the commit signal. It faults when the
                    // batch throws, because pageCompletion is then given the exception.
                    var storageTask = pageCompletion.Task;
                    
                    try {
                        _BatchTimer.Restart();
                        _Storage.BeginChanges();

#region realtimeToProcess
                        _RealtimeProcessingTimer.Start();
                        bool realtimeBatchStarted = false;
                        // Each realtime message is taken off the queue under the lock, but
                        // processed outside it so producers are not blocked. A failing message is
                        // logged and skipped.
                        while (true) {
                            YJPersistedObjectData rtObj;
                            lock (_PersistentToProcess) {
                                if (_RealtimeToProcess.Count == 0) break;
                                rtObj = _RealtimeToProcess.Dequeue();
                            }

                            // The realtime batch is opened only when at least one realtime message
                            // exists, so empty passes skip BeginBatch, EndBatch and PostBatch.
                            if (!realtimeBatchStarted) {
                                _RealtimePipeline.BeginBatch(_Storage, storageTask);
                                realtimeBatchStarted = true;
                            }

                            try {
                                _RealtimePipeline.ProcessMessage(_Storage, rtObj);
                            }
                            catch (Exception ex) {
                                Logger.WriteLine("Error processing realtime message msg: {0}", ex);
                            }
                        }

                        if (realtimeBatchStarted) {
                            _RealtimePipeline.EndBatch(_Storage);
                            _RealtimePipeline.PostBatch();
                        }
                        _RealtimeProcessingTimer.Stop();
#endregion

#region objectsDelivered
                        _DeliveredProcessingTimer.Start();
                        lock (_ObjectsDelivered) {
                            while (_ObjectsDelivered.Count > 0) {
                                var outboundProcessed = _ObjectsDelivered.Dequeue();
                                MessageSentReceipt receipt = null;
                                if (outboundProcessed.Obj == null) {
                                    Logger.WriteLine("ERROR: objState is null while dequeuing outbound");
                                } else {
                                    // A null receipt means no server reference came back, so a
                                    // local reference is made with page "-", slot -1 and the
                                    // current time, and the object is marked delivered.
                                    if (outboundProcessed.Receipt == null) {
                                        _Storage.Messaging.MarkObjectDelivered(outboundProcessed.SendId, outboundProcessed.Obj);
                                        receipt = new MessageSentReceipt {
                                            Timestamp = CommonUtils.CurrentTimeMillis()
                                        };
                                        receipt.YeouijuReference = GetLocalServerIdentifier(outboundProcessed.Obj.FeedKey, receipt.Timestamp);
                                    } else {
                                        receipt = outboundProcessed.Receipt;

                                        if (receipt.YeouijuReference != null) {
                                            var pref    = receipt.YeouijuReference;
                                            var ts      = FeedPage.TimestampForPageKey(pref.Page);
                                            // The expiry is the page key's timestamp plus
                                            // 259200000. For example, a page timestamp of 1000
                                            // gives an expiry of 259201000.
                                            var exp     = ts + 259200000L;
                                            // Records the confirmed slot on its page with no
                                            // timestamp and not done; a missing slot is stored as
                                            // -1.
                                            _Storage.Messaging.AddObjToPage(pref.Feed, pref.Page, pref.Slot ?? -1, null, exp, false);
                                        }

                                        _Storage.Messaging.MarkObjectDelivered(outboundProcessed.SendId, outboundProcessed.Obj);
                                    }

                                    // The handler runs only when a receipt exists, the object has
                                    // an app id and a provider has set a handler.
                                    if (receipt != null && outboundProcessed.Obj.AppObjId != null && _DeliveryHandler != null) {
                                        _DeliveryHandler(_Storage, outboundProcessed.Obj.AppObjId, receipt);
                                    }
                                }
                            }
                        }
                        _DeliveredProcessingTimer.Stop();
#endregion

#region discoveredPages
                        _AddPageProcessingTimer.Start();
                        var pageStates = new List<MPageState>();
                        lock (_DiscoveredPages) {
                            foreach (var dp in _DiscoveredPages) {
                                // A page is added to pageStates only when AddPage returns a state.
                                // The identity state is updated whether or not a state came back.
                                var page = _Storage.Messaging.AddPage(dp.PageKey, dp.FeedKey, dp.Identity, dp.Priority);
                                if (page != null) {
                                    pageStates.Add(page);
                                }
                                if (dp.IdentityState != null) {
                                    _Storage.DatabaseConnection.Update(dp.IdentityState);
                                }
                            }

                            // Cleared while still locked, so pages added during the loop are kept
                            // for the next batch instead of being lost.
                            _DiscoveredPages.Clear();
                        }
                        _AddPageProcessingTimer.Stop();

                        if (pageStates.Count > 0) {
                            _CommunicatePageProcessingTimer.Start();
                            _YeouijuClient.MessageConsumer.AddDiscoveredPages(pageStates);
                            _CommunicatePageProcessingTimer.Stop();
                        }
#endregion

                        // The persistent batch opens before queued actions run, so actions execute
                        // inside the same pipeline batch and the same commit.
                        pipeline.BeginBatch(_Storage, storageTask);
                        
#region databaseActions
                        _ActionProcessingTimer.Start();
                        while (true) {
                            Action<YeouijuStorageContext, Task> action;
                            lock (_PersistentToProcess) {
                                if (_DatabaseActions.Count == 0) break;
                                action = _DatabaseActions.Dequeue();
                            }
                            try {
                                // An action that throws ends the process through ReportAndExit
                                // rather than being skipped.
                                action(_Storage, storageTask);
                            }
                            catch (Exception ex) {
                                ExceptionSupport.ReportAndExit(ex);
                            }
                        }
                        _ActionProcessingTimer.Stop();
#endregion
                        
                        // With no persistent objects, the batch commits only the receipt, page and
                        // action work, then completes the commit task. The continue skips
                        // Task.Yield, and the finally block still runs.
                        if (_PersistentToProcess.Count == 0) {
                            _EndBatchTimer.Start();
                            pipeline.EndBatch(_Storage);
                            _EndBatchTimer.Stop();

                            _CommitTimer.Start();
                            _Storage.SaveChanges();
                            _CommitTimer.Stop();
                            pipeline.PostBatch();
                            
                            pageCompletion.SetResult(null);
                            
                            continue;
                        }

                        var sendable = new List<YJPersistedObjectData>();
                        var local = new List<YJPersistedObjectData>();
                        var pages = new List<MPageState>();
                        // Objects are taken one at a time under the lock, and each wakes any
                        // trigger registered for its page before it is processed.
                        do {
                            YJPersistedObjectData obj;
                            bool lastInPage;
                            lock (_PersistentToProcess) {
                                obj = _PersistentToProcess.First.Value;
                                _PersistentToProcess.RemoveFirst();
                                // The flag is true when the next queued object is on the same page
                                // as this one.
                                lastInPage = _PersistentToProcess.Count > 0 && _PersistentToProcess.First.Value.Page == obj.Page;

                                if (obj.Page != null) SawObjOnPage(obj.Page, storageTask);
                            }

                            if (ProcessObj(obj, sendable, local, pipeline, pages))
                                ++totalCount;

                            // The batch stops after 50 objects, but only at a page boundary. If
                            // objects 50 and 51 share a page, the loop keeps going until the next
                            // object is on a different page or the queue is empty.
                            if (++batchCount >= 50 && !lastInPage) {
                                break;
                            }
                        } while (_PersistentToProcess.Count > 0);

                        _EndBatchTimer.Start();
                        pipeline.EndBatch(_Storage);
                        _EndBatchTimer.Stop();

                        // Sendable and local objects are marked processed in the same commit as
                        // the pipeline's changes.
                        if (sendable.Count > 0) {
                            _Storage.Messaging.MarkOutboundAsProcessed(sendable);
                        }
                        
                        if (local.Count > 0) {
                            _Storage.Messaging.MarkLocalAsProcessed(local);
                        }

                        _CommitTimer.Start();
                        _Storage.SaveChanges();
                        _CommitTimer.Stop();
                        
                        // Page states are handed to the consumer and outbound objects are sent
                        // only after SaveChanges, so both act on committed rows.
                        pipeline.PostBatch();
                        
                        if (pages.Count > 0) {
                            _YeouijuClient.MessageConsumer.AddDiscoveredPages(pages);
                        }
                        
                        if (sendable.Count > 0) {
                            _YeouijuClient.MessageSender.SendProcessed(sendable, _Storage);
                        }
                        // Completing the commit task last releases continuations from
                        // ProcessActionAsync, AddMessageNeedingProcessing and page triggers, and
                        // they see the saved state.
                        pageCompletion.SetResult(null);
                    }
                    catch (Exception innerEx) {
                        // A failed batch is logged and dropped. Objects already dequeued are not
                        // re-queued, and pageCompletion is faulted so waiters on the commit are
                        // released and see the failure.
                        Logger.WriteLine("SEVERE: Error saving processing batch\n{0}", innerEx);
                        pageCompletion.TrySetException(innerEx);
                    }
                    finally {
                        _BatchTimer.Stop();
                        _TotalCount += totalCount;
                        _TotalBatchTime += _BatchTimer.ElapsedMilliseconds;
                        // Set on both success and failure, so the loop yields after every batch
                        // that began.
                        everythingProcessed = true;
                    }
                    
                    if (everythingProcessed) {
                        // Yielding between batches lets other continuations, such as those
                        // released by the commit, run before the next batch starts.
                        await Task.Yield();
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the object by slot: null goes to the sendable list, -1 to the local list, and any
        /// other value is a page slot that is checked for duplicates. It returns true only when the
        /// pipeline processed the object without throwing.
        /// </summary>
        public bool ProcessObj(YJPersistedObjectData obj, List<YJPersistedObjectData> sendable, List<YJPersistedObjectData> local, IMessageProcessor<YeouijuStorageContext> proc, List<MPageState> pages) {
            bool dedup = false;
            if (obj.Slot == null) {
                // Sendable and local objects are listed before processing, so they are marked
                // processed with the batch even if ProcessMessage throws below.
                sendable.Add(obj);
            } else if (obj.Slot == -1) {
                local.Add(obj);
            } else {
                _DeduplicatingTimer.Start();
                // A page slot already filled means the object was seen before. For objects sent by
                // one of our own identities, DidProcessObj is also checked.
                dedup = _Storage.Messaging.PageSlotFilled(obj.Page, obj.Slot ?? -1);
                if (!dedup && _Storage.Messaging.OwnedIdentities.Contains(obj.Sender)) {
                    dedup = _Storage.Messaging.DidProcessObj(obj);
                }
                
                _DeduplicatingTimer.Stop();
            }

            if (!dedup) {
                try {
                    if (obj.Slot != null && obj.Slot != -1) {
                        _PageSlotBookkeepingTimer.Start();

                        //add the page if it's not already in the database
                        var ts     = FeedPage.TimestampForPageKey(obj.Page);
                        // The expiry is the page key timestamp plus 259200000, as for delivery
                        // receipts. Reaching an ":end" object marks the page done.
                        var exp    = ts + 259200000L;
                        var ps     = _Storage.Messaging.AddObjToPage(obj.Feed, obj.Page, obj.Slot ?? -1, timestamp: null, expires: exp, done: obj.Type == ":end");
                        // A returned page state is passed on to the consumer after the commit.
                        if (ps != null) {
                            pages.Add(ps);

                            // as a convenience, add a feed if we don't have one...
                            var f = _Storage.GetObjectByKey<Feed>(obj.Feed);
                            if (f == null) {
                                f = new Feed { Identifier = obj.Feed };
                                _Storage.InsertObject(f);
                            }
                        }

                        _PageSlotBookkeepingTimer.Stop();
                    }

                    _MessageProcessingTimer.Start();
                    proc.ProcessMessage(_Storage, obj);
                    _MessageProcessingTimer.Stop();
                    return true;
                } catch (Exception ex) {
                    Logger.WriteLine("Error processing msg: {0}", ex);
                }
                finally {
                    _MessageProcessingTimer.Stop();
                    _PageSlotBookkeepingTimer.Stop();
                }
            }

            return false;
        }
        
        /// <summary>
        /// Callers hold the lock on _PersistentToProcess. _ObjectsDelivered and _DiscoveredPages
        /// are read here without their own locks.
        /// </summary>
        bool StuffToProcess() {
            return _PersistentToProcess.Count > 0
                || _RealtimeToProcess.Count > 0
                || _ObjectsDelivered.Count > 0
                || _DiscoveredPages.Count > 0
                || _DatabaseActions.Count > 0;
        }
        
        /// <summary>
        /// Fire-and-forget form. The action runs on the loop during the next batch, and the commit
        /// task it receives lets it attach work that should follow the save.
        /// </summary>
        public void ProcessAction(Action<YeouijuStorageContext, Task> action) {
            lock (_PersistentToProcess) {
                _DatabaseActions.Enqueue(action);
                _ProcessingEvent.Set();
            }
        }
        
        /// <summary>
        /// The returned task completes only after the batch that ran the action has committed. It
        /// faults with the action's own exception, or with the commit failure.
        /// </summary>
        public Task ProcessActionAsync(Action<YeouijuStorageContext, Task> action) {
            var completion = new TaskCompletionSource<object>();
            lock (_PersistentToProcess) {
                _DatabaseActions.Enqueue((storage, commit) => {
                    try {
                        action(storage, commit);
                        commit.ContinueWith(t => {
                            // Unwraps the AggregateException, so callers see the exception that
                            // faulted the batch.
                            if (t.IsFaulted) completion.SetException(t.Exception.InnerException);
                            else completion.SetResult(null);
                        }).DieOnException();
                    } catch (Exception ex) {
                        completion.SetException(ex);
                    }
                });
                _ProcessingEvent.Set();
            }
            return completion.Task;
        }
        
        /// <summary>
        /// Stores the object and a pending-processing row inside a batch. Only after that commit
        /// succeeds is the object queued for the pipeline, so a failed save never reaches
        /// processing.
        /// </summary>
        public Task AddMessageNeedingProcessing(YJPersistedObjectData obj, byte[] appIdentifier, bool outbound=true) {
            return ProcessActionAsync((storage, commit) => {
                // The exception is thrown inside the queued action, so it faults the task returned
                // to the caller.
                if (obj.Type == null) {
                    throw new ArgumentNullException("obj", "Can't send message without a type");
                }
                var hash = storage.Messaging.ComputeHashForObj(obj);
                var objState = new MObjState {
                    FeedKey= obj.Feed,
                    ObjHash= hash,
                    Sender = obj.Sender,
                    Type   = obj.Type,
                    Message= obj.Message,
                    AppObjId= appIdentifier,
                    Outbound= outbound
                };
                
                storage.InsertObject(objState);

                var otp = new MObjToProcess {ObjId = objState.Id};
                storage.InsertObject(otp);

                commit.ContinueWith(t => {
                    // A faulted or cancelled commit does not queue the object; only a successful
                    // one does.
                    if (t.Status == TaskStatus.RanToCompletion)
                        ProcessOutboundPersistent(obj);
                }).DieOnException();
            });
        }
        
        /// <summary>
        /// Adds to the end of the persistent queue, behind any received backlog.
        /// </summary>
        void ProcessOutboundPersistent(YJPersistedObjectData outbound) {
            lock (_PersistentToProcess) {
                _PersistentToProcess.AddLast(outbound);
                _ProcessingEvent.Set();
            }
        }
        
        public void MarkOutboundAsDelivered(YeouijuOutboundMessage send) {
            lock (_ObjectsDelivered) {
                _ObjectsDelivered.Enqueue(send);
            }
            lock (_PersistentToProcess) {
                _ProcessingEvent.Set();
            }
            // The sender's completion is signalled at once, before the loop has recorded the
            // delivery in storage.
            if (send.Completion != null) {
                send.Completion.SetResult(null);
            }
        }
        
        /// <summary>
        /// Waits for pipeline startup, then splits the incoming objects under the lock: those with
        /// a slot go to the persistent queue and those without go to the realtime queue. Items
        /// arriving after Stop are dropped.
        /// </summary>
        public async Task ProcessReceived(IList<YJPersistedObjectData> received) {
            await Pipeline.SharedInstance.StartupTask;
            lock (_PersistentToProcess) {
                if (_ProcessorState == ProcessorState.Cancelled) return;

                bool overrun = false;
                foreach (var o in received) {
                    if (o.Slot != null) {
                        // The limit is checked before each add, and the object is queued anyway.
                        // With 2499 queued and three slotted arrivals, the second one sees 2500,
                        // so overrun is set and the consumer is paused.
                        if (_PersistentToProcess.Count >= 2500) {
                            overrun = true;
                        }
                        _PersistentToProcess.AddLast(o);
                    } else {
                        _RealtimeToProcess.Enqueue(o);
                    }
                }
                
                if (overrun) {
                    _ProcessorState = ProcessorState.Overrun;
                    _YeouijuClient.MessageConsumer.Pause();
                }
                
                _ProcessingEvent.Set();
            }
        }
        
        /// <summary>
        /// Takes the _DiscoveredPages lock first, then the processing lock just to signal; the loop
        /// never holds them in the opposite order.
        /// </summary>
        public void ProcessNewPages(IEnumerable<DiscoveredPage> pages) {
            lock (_DiscoveredPages) {
                _DiscoveredPages.AddRange(pages);
                
                lock (_PersistentToProcess) {
                    _ProcessingEvent.Set();
                }
            }
        }
        
        /// <summary>
        /// Both lookups assume the storage context is an AppStorageContext.
        /// </summary>
        IEnumerable<Feed> GetFeedsNeedingFetching() {
            return (_Storage as AppStorageContext).App.FeedsNeedingFetch();
        }
        
        IEnumerable<MFeedState> GetFeedsNeedingPageSync() {
            return (_Storage as AppStorageContext).App.FeedsNeedingPageSync();
        }

        /// <summary>
        /// One-shot actions keyed by page, guarded by the lock on _PersistentToProcess.
        /// </summary>
        readonly Dictionary<string, List<Action>> _PageSawObjActions = new Dictionary<string, List<Action>>();
        
        /// <summary>
        /// Rebuilds work items from stored rows. Non-outbound rows get slot -1 so they follow the
        /// local path, and outbound rows keep a null slot so they are sent.
        /// </summary>
        LinkedList<YJPersistedObjectData> GetMessagesNeedingProcessing() {
            var ret = new LinkedList<YJPersistedObjectData>();
            var received = _Storage.Messaging.GetObjectsNeedingProcessing();
            foreach (var obj in received) {
                var yobj = new YJPersistedObjectData {
                    Feed    = obj.FeedKey,
                    Sender  = obj.Sender,
                    Type    = obj.Type,
                    Message = obj.Message
                };
                if (!obj.Outbound)
                    yobj.Slot = -1;
                ret.AddLast(yobj);
            }

            // Setting the field to null marks the buffer as drained, so later external messages go
            // directly to ProcessReceived.
            var toProcessLast = _ReceivedExternally;
            if (toProcessLast != null) {
                lock (toProcessLast) {
                    _ReceivedExternally = null;
                    while (toProcessLast.Count > 0) {
                        // Popping from the stack and adding to the front keeps arrival order. For
                        // pushes A, B, C: pop C gives [C], pop B gives [B, C], pop A gives [A, B,
                        // C], all ahead of the stored rows.
                        ret.AddFirst(toProcessLast.Pop());
                    }
                }
            }
            
            return ret;
        }
        
        /// <summary>
        /// Buffers external-channel messages that arrive before Start has drained them.
        /// </summary>
        private static Stack<YJPersistedObjectData> _ReceivedExternally = new Stack<YJPersistedObjectData>();

        public static void ReceivedFromExternalChannel(YJPersistedObjectData obj) {
            // Messages are dropped until the push-registration preference is true; the value is
            // read once and then cached.
            if (OkForExternalChannel == null) OkForExternalChannel = AppPreferences.Load().Get<bool>("fullyRegisteredForPush", false);

            if (!OkForExternalChannel.Value) {
                return;
            }
            
            
            var toProcessLast = _ReceivedExternally;
            if (toProcessLast != null) {
                lock (toProcessLast) {
                    // Rechecked under the lock, because GetMessagesNeedingProcessing may have
                    // nulled the field after it was read above.
                    if (_ReceivedExternally != null) {
                        _ReceivedExternally.Push(obj);
                        return;
                    }
                }
            }

            // The returned task is not awaited, so this method returns before the object is
            // queued.
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessReceived(new List<YJPersistedObjectData>(new [] { obj }));
        }

        /// <summary>
        /// The reference always uses page "-" and slot -1; the timestamp defaults to the current
        /// time.
        /// </summary>
        public static YJObjectReference GetLocalServerIdentifier(string feedKey, long? timestamp = null) {
            return new YJObjectReference {
                Feed = feedKey,
                Page = "-",
                Slot = -1,
                Timestamp = timestamp ?? CommonUtils.CurrentTimeMillis()
            };
        }

        /// <summary>
        /// Registers an action to run once, after the commit of the batch in which an object for
        /// this page is next processed. Several actions can be registered for the same page.
        /// </summary>
        public void AddPageSawObjTrigger(string page, Action action) {
            lock (_PersistentToProcess) {
                if (!_PageSawObjActions.ContainsKey(page))
                    _PageSawObjActions[page] = new List<Action>();

                _PageSawObjActions[page].Add(action);
            }
        }

        void SawObjOnPage(string page, Task storageCommitTask) {
            List<Action> actions;

            lock (_PersistentToProcess) {
                // The list is removed under the lock, so each set of actions runs at most once
                // even if more objects for the page follow.
                if (!_PageSawObjActions.ContainsKey(page)) return;
                actions = _PageSawObjActions[page];
                _PageSawObjActions.Remove(page);
            }

            // ContinueWith runs the actions once the commit task finishes, whether the batch
            // committed or faulted.
            storageCommitTask.ContinueWith(t => {
                foreach (Action action in actions) action();
            });
        }
    }
}
