/*
 * Runs all database work on one background loop that drains a queue of storage actions in batches
 * and saves each batch in a single commit. Callers queue work through ProcessAction,
 * ProcessActionAsync or GetObject. Each action gets the shared storage context and the batch's
 * commit task, which completes or faults once the batch is saved, so follow-up work can wait for
 * it. SetPipelineProvider has to run before Start, because the loop uses the storage and
 * persistent pipeline it builds. Incoming messages pass through ProcessObj, which drops duplicates
 * and echoes of pending sends before handing them to the pipeline, where blob references are
 * collected per batch and announced after saving.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core.Model;
using Core.Protocol;
using Gartevia;
using System;
using System.Collections.Generic;


namespace Core.Messaging
{
    public partial class GarteviaMessageProcessor
    {
        private readonly Stopwatch _BatchTimer = new Stopwatch();
        /// <summary>
        /// Pending actions, run in FIFO order by the loop and guarded by _ProcessingLock. The Task
        /// each one receives is the commit task of the batch it runs in.
        /// </summary>
        private readonly Queue<Action<YeouijuStorageContext, Task>> _DatabaseActions = new Queue<Action<YeouijuStorageContext, Task>>();
        /// <summary>
        /// Wakes the loop when work is queued or Stop is called. The loop resets it after waking
        /// and then rechecks the queue under the lock.
        /// </summary>
        private readonly AsyncManualResetEvent _ProcessingEvent = new AsyncManualResetEvent();
        /// <summary>
        /// Stays unset until Start has started the timer and set the state, so the loop cannot
        /// begin before then.
        /// </summary>
        private readonly AsyncManualResetEvent _StartedEvent = new AsyncManualResetEvent();
        private readonly Stopwatch _TotalTimer = new Stopwatch();

        private readonly object _ProcessingLock = new object();

        /// <summary>
        /// Throws unless the given storage is the processor's own context, which
        /// SetPipelineProvider tags by setting its connection's OwningComponent to this same
        /// string.
        /// </summary>
        public static void CheckProcessorThread(YeouijuStorageContext storage)
        {
            if (storage.DatabaseConnection.OwningComponent != "GarteviaMessageProcessor")
            {
                throw new InvalidProgramException("You are trying to do something very bad! I have punished you accordingly.");
            }
        }

        /// <summary>
        /// Each constructor call overwrites it, so it refers to the most recently built processor.
        /// </summary>
        internal static GarteviaMessageProcessor Instance;

        private ProcessorState _ProcessorState;

        private Task _ProcessingTask;

        public GarteviaMessageProcessor(GarteviaClient client)
        {
            _GarteviaClient = client;
            Instance = this;
        }

        /// <summary>
        /// Repeated calls return the stored task without starting a second loop.
        /// </summary>
        public Task Start()
        {
            if (_ProcessingTask != null)
                return _ProcessingTask;

            _ProcessingTask = Task.Run(() => RunProcessor());

            _TotalTimer.Start();
            _ProcessorState = ProcessorState.Running;

            _StartedEvent.Set();
            _ProcessingEvent.Set();

            return _ProcessingTask;
        }

        /// <summary>
        /// Sets Cancelled and wakes an idle loop so it sees the new state and exits. A batch
        /// already under way runs to the end of its inner loop, and actions still queued after that
        /// stay unrun.
        /// </summary>
        public void Stop()
        {
            _ProcessorState = ProcessorState.Cancelled;
            lock (_ProcessingLock)
            {
                _ProcessingEvent.Set();
            }
        }

        /// <summary>
        /// Clears the cache as an ordinary queued action, so it runs on the processor's loop
        /// between other actions; level is not used.
        /// </summary>
        public void OnTrimMemory(int level)
        {
            ProcessAction((storage, commit) =>
            {
                storage.ClearCache();
            });
        }

        private long _TotalBatchTime;
        private int _TotalCount;

        private async void RunProcessor()
        {
            await _StartedEvent.WaitAsync();

            // The pipeline is read once, after the start signal. A PersistentPipeline assigned
            // later does not reach this loop.
            IMessageProcessor<YeouijuStorageContext> persistentProc = PersistentPipeline;

            while (_ProcessorState != ProcessorState.Cancelled)
            {
                var exitWhenNothingMore = false;
                var stuff = false;
                lock (_ProcessingLock)
                {
                    stuff = StuffToProcess();
                }

                if (!stuff)
                {
                    // nothing left? wait for more
                    await _ProcessingEvent.WaitAsync();
                    // The continue below rechecks the queue under the lock before waiting again.
                    _ProcessingEvent.Reset();
                    continue;
                }

                if (_ProcessorState == ProcessorState.Cancelled)
                    break;

                var actionBatchCount = 0;
                var localCount = 0;

                // tcs is the batch's commit signal. sampleTask, passed to the pipeline and to
                // every action, rethrows tcs's outcome, so it completes after the save or faults
                // with the save error.
                var tcs = new TaskCompletionSource<object>();
                var sampleTask = tcs.Task.ContinueWith(t =>
                {
                    t.GetAwaiter().GetResult();
                });

                try
                {
                    _BatchTimer.Restart();

                    // BeginChanges opens the change set that SaveChanges commits below. BeginBatch
                    // lets pipeline processors reset per-batch state, such as BlobRefProcessor's
                    // hash list.
                    _Storage.BeginChanges();
                    persistentProc.BeginBatch(_Storage, sampleTask);

                    _ActionProcessingTimer.Restart();
                    while (true)
                    {
                        Action<YeouijuStorageContext, Task> lump;
                        // The lock is taken for each dequeue separately, so other threads can
                        // enqueue while actions run. Actions queued meanwhile can join this same
                        // batch.
                        lock (_ProcessingLock)
                        {
                            if (_DatabaseActions.Count == 0)
                                break;

                            lump = _DatabaseActions.Dequeue();
                        }

                        actionBatchCount++;
                        try
                        {
                            lump(_Storage, sampleTask);
                        } catch (Exception ex)
                        {
                            // An action that throws goes to ExceptionSupport.ReportAndExit instead
                            // of being skipped. ProcessActionAsync wraps its actions so their
                            // errors reach the caller's task instead.
                            ExceptionSupport.ReportAndExit(ex);
                        }

                        // Caps a batch at about 200 ms of action time; whatever remains is handled
                        // on the next pass. _ActionProcessingTimer is restarted for each batch.
                        if (_ActionProcessingTimer.ElapsedMilliseconds > 200)
                            break;
                    }
                    _ActionProcessingTimer.Stop();

                    _EndBatchTimer.Start();
                    // EndBatch runs before the save, so anything it writes is part of this commit.
                    // PostBatch runs only after a successful SaveChanges.
                    persistentProc.EndBatch(_Storage);
                    _EndBatchTimer.Stop();

                    _CommitTimer.Start();

                    _Storage.SaveChanges();
                    _CommitTimer.Stop();

                    persistentProc.PostBatch();
                    // What the batch's actions changed and queued with the event coordinator is
                    // told now that it is stored.
                    App.AppPipelineProvider.Instance.EventCoordinator.ReleaseEvents();
                    // Completing tcs releases the commit continuations registered by this batch's
                    // actions, such as ProcessActionAsync completions and the feed fetches queued
                    // by ProcessObj.
                    tcs.SetResult(null);
                } catch (Exception ex)
                {
                    Logger.WriteLine("SEVERE: Error saving processing batch\n{0}", ex);
                    // The commit signal faults when saving fails, so waiters are released with the
                    // error and continuations still run.
                    tcs.SetException(ex);
                } finally
                {
                    _BatchTimer.Stop();
                    // These totals are updated even when the batch fails.
                    _TotalCount += actionBatchCount;
                    _TotalBatchTime += _BatchTimer.ElapsedMilliseconds;

                    // exitWhenNothingMore is always true at this point, so every batch is followed
                    // by a yield before the queue is checked again.
                    exitWhenNothingMore = true;
                }

                if (exitWhenNothingMore)
                {
                    await Task.Yield();
                }
            }
        }

        /// <summary>
        /// Uses _Storage directly, so it has to run inside a queued action; commit is that batch's
        /// commit task. Returns null when the message is rejected as a duplicate, matches a pending
        /// send, or fails in the pipeline. Otherwise it returns the message reference plus, for
        /// non-deletes, the pipeline's result.
        /// </summary>
        public ProcessedRecord ProcessObj(Task commit, LDMessage raw, IMessageProcessor<YeouijuStorageContext> proc, long? hashForSend = null)
        {
            _DeduplicatingTimer.Start();
            var feed = _Storage.GetObjectByKey<Feed>(raw.EncodedFeed);
            if (feed == null)
            {
                feed = _Storage.Messaging.AddFeed(raw.EncodedFeed);
                // A new feed is queued for fetching only after the commit task ends, so the feed
                // row is saved first. The continuation has no condition, so it also runs when the
                // save fails.
                commit.ContinueWith((task) => Pipeline.SharedInstance.Client.MessageConsumer.EnqueueFeedForFetch(feed));
            }
            MMessage reference = null;

            // A null result from ShouldProcessMessage drops the message here.
            reference = _Storage.Messaging.ShouldProcessMessage(raw, feed, hashForSend);
            _DeduplicatingTimer.Stop();

            if (reference == null)
                return null;

            //############################################
            // Send/Receive sychronization
            //############################################
            // We ignore all messages if they are sends which we are waiting on
            if (!hashForSend.HasValue)
            {
                // Applies only to received messages, which have no hashForSend. If the stored
                // message carries a send hash and the sender still reports this id and hash as
                // pending, the incoming copy is skipped.
                if (reference.LastHashForSend.HasValue)
                {
                    if (_GarteviaClient.MessageSender.CheckPending(reference.Id, raw.HashForSend))
                        return null;
                }
            }
            //############################################

            var retval = new ProcessedRecord
            {
                Message = reference
            };

            try
            {
                _MessageProcessingTimer.Start();
                _TotalCount++;
                if (raw.Deleted == true)
                {
                    proc.ProcessDeleteMessage(_Storage, feed, raw, reference);
                }
                else
                {
                    retval.Obj = proc.ProcessMessage(_Storage, feed, raw, reference);
                }
                return retval;
            } catch (Exception ex)
            {
                Logger.WriteLine("Error processing msg: {0}", ex);
                return null;
            } finally
            {
                _MessageProcessingTimer.Stop();
            }
        }

        public static bool? OkForExternalChannel { get; set; }
        /// <summary>
        /// Reads the "fullyRegisteredForPush" preference once, defaulting to false, and caches it
        /// in OkForExternalChannel. Setting that property back to null forces a reload on the next
        /// read.
        /// </summary>
        public static bool IsOkForExternalChannel
        {
            get
            {
                if (OkForExternalChannel == null)
                    OkForExternalChannel = AppPreferences.Load().Get<bool>("fullyRegisteredForPush", false);

                return OkForExternalChannel.GetValueOrDefault();
            }
        }

        public class ProcessedRecord
        {
            public MMessage Message;
            public object Obj;
        }
        private static Stack<LDMessage> _ReceivedExternally = new Stack<LDMessage>();

        /// <summary>
        /// Waits for application startup before queuing. The returned task completes after the
        /// batch holding the message is saved, or faults if saving fails.
        /// </summary>
        public static async Task ReceivedFromExternalChannel(LDMessage obj)
        {
            await AppSupport.StartupApplicationTask;
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessLiveReceived(obj);
        }

        private readonly GarteviaClient _GarteviaClient;

        private Stopwatch _ActionProcessingTimer = new Stopwatch();
        private Stopwatch _DeduplicatingTimer = new Stopwatch();
        private Stopwatch _MessageProcessingTimer = new Stopwatch();
        private Stopwatch _EndBatchTimer = new Stopwatch();
        private Stopwatch _CommitTimer = new Stopwatch();
        public TypedMessageProcessor<YeouijuStorageContext> PersistentPipeline { get; set; }

        private bool StuffToProcess()
        {
            return _DatabaseActions.Count > 0;
        }

        public void ProcessAction(Action<YeouijuStorageContext, Task> action)
        {
            lock (_ProcessingLock)
            {
                _DatabaseActions.Enqueue(action);
                _ProcessingEvent.Set();
            }
        }

        /// <summary>
        /// Starts an asynchronous job with the processor's storage (the app's storage context), on
        /// its thread between batches; the task completes when the job does.
        /// </summary>
        public Task ProcessAction(Func<AppModel.AppStorageContext, Task> action)
        {
            // The queued action only starts the job and records its task, and Unwrap turns that
            // into a task tracking the job itself. Only the part of the job before its first await
            // runs inside the batch. The storage must be an AppStorageContext, or the cast throws
            // inside the action.
            var started = new TaskCompletionSource<Task>();
            ProcessAction((storage, commit) => started.SetResult(action((AppModel.AppStorageContext)storage)));
            return started.Task.Unwrap();
        }

        /// <summary>
        /// Reads a value through the processor's storage, on its thread, between batches.
        /// </summary>
        public async Task<T> GetObject<T>(Func<YeouijuStorageContext, T> accessor)
        {
            T result = default(T);
            // result is written by the action on the loop but returned only after the batch
            // commits. An accessor exception or a failed save is thrown from this await instead.
            await ProcessActionAsync((storage, commit) => result = accessor(storage));
            return result;
        }

        /// <summary>
        /// Unlike the plain ProcessAction, errors from action go to the returned task rather than
        /// to ReportAndExit. Success is reported only once the batch is committed.
        /// </summary>
        public Task ProcessActionAsync(Action<YeouijuStorageContext, Task> action)
        {
            var completion = new TaskCompletionSource<object>();
            lock (_ProcessingLock)
            {
                _DatabaseActions.Enqueue((storage, commit) =>
                {
                    try
                    {
                        action(storage, commit);
                        // Mirrors the commit outcome, so a failed save faults the returned task
                        // with the save's exceptions.
                        commit.ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                                completion.SetException(t.Exception.InnerExceptions);
                            else
                                completion.SetResult(null);
                        }).DieOnException();
                    } catch (Exception ex)
                    {
                        completion.SetException(ex);
                    }
                });
                _ProcessingEvent.Set();
            }
            return completion.Task;
        }

        /// <summary>
        /// Runs the realtime pipeline on the caller's thread, with no queueing and no storage;
        /// errors are only logged.
        /// </summary>
        public void ProcessLiveReceived(LDRealtimeMessage received)
        {
            try
            {
                _RealtimePipeline.ProcessMessage(received);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Error processing realtime message msg: {0}", ex);
            }
        }

        /// <summary>
        /// Passes no send hash, so the pending-send check in ProcessObj applies to these messages.
        /// </summary>
        public Task ProcessLiveReceived(LDMessage received)
        {
            return ProcessActionAsync((storage, commit) =>
            {
                ProcessObj(commit, received, PersistentPipeline, null);
            });
        }

        /// <summary>
        /// Creates the processor's own storage on a new connection and builds both pipelines.
        /// ContextConvertingProcessor gets that same storage object, so the provider's processors
        /// receive it typed as TStorageContext.
        /// </summary>
        public void SetPipelineProvider<TStorageContext>(IPipelineProvider<TStorageContext> provider)
            where TStorageContext : YeouijuStorageContext
        {
            var storage = provider.CreateStorageContext(DatabaseHelpers.Connect());
            _Storage = storage;
            // CheckProcessorThread compares against this tag.
            _Storage.DatabaseConnection.OwningComponent = "GarteviaMessageProcessor";

            _RealtimePipeline = new RealtimeTypedMessageProcessor(provider.RealtimeProcessor);

            IMessageProcessor<YeouijuStorageContext> proc = new ContextConvertingProcessor<YeouijuStorageContext, TStorageContext>(storage, provider.PersistentProcessor);
            PersistentPipeline = new TypedMessageProcessor<YeouijuStorageContext>(proc);
            // The eref and ref entries each get their own BlobRefProcessor instance, so each keeps
            // a separate hash list.
            PersistentPipeline["eref"] = new BlobRefProcessor(_GarteviaClient);
            PersistentPipeline["ref"] = new BlobRefProcessor(_GarteviaClient);
        }

        private RealtimeTypedMessageProcessor _RealtimePipeline;
        private YeouijuStorageContext _Storage;

        private enum ProcessorState
        {
            Running,
            Cancelled
        }
    }


    /// <summary>
    /// Registers blob sources from blob-reference messages and, after the batch is saved, hands the
    /// collected hashes to the client's BlobProcessor. BeginBatch must come before ProcessMessage
    /// and PostBatch, because it creates the list they use.
    /// </summary>
    class BlobRefProcessor : IMessageProcessor<YeouijuStorageContext>
    {
        private readonly GarteviaClient _Client;
        private List<byte[]> _Batch;

        public BlobRefProcessor(GarteviaClient client)
        {
            _Client = client;
        }

        public void BeginBatch(YeouijuStorageContext storage, Task commit)
        {
            _Batch = new List<byte[]>();
        }

        public object ProcessMessage(YeouijuStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
        {
            try
            {
                var stringBody = System.Text.Encoding.UTF8.GetString(msg.Body);
                var blobref = JsonUtils.DeserializeObject<YJBlobReference>(stringBody);

                if (blobref.Hash == null || blobref.Source == null)
                    throw new Exception("Missing fields on blob ref");

                if (blobref.Source.StartsWith("http://", StringComparison.Ordinal)
                    || blobref.Source.StartsWith("https://", StringComparison.Ordinal)
                    || blobref.Source.StartsWith("gartevia://", StringComparison.Ordinal))
                {
                    storage.Blob.EnsureBlobSource(msg.Timestamp / 1000, msg.Feed.Encoded, blobref.Hash, blobref.Source, blobref.MimeType, blobref.Category, blobref.Length, blobref.Encrypted);
                    _Batch.Add(blobref.Hash);
                }
                else if (blobref.Source.StartsWith("hosted://", StringComparison.Ordinal))
                {
                    storage.Blob.EnsureBlobSource(msg.Timestamp / 1000, msg.Feed.Encoded, blobref.Hash, blobref.Source + "#" + CommonUtils.ToWebSafeBase64(blobref.Hash), blobref.MimeType, blobref.Category, blobref.Length, blobref.Encrypted);
                    _Batch.Add(blobref.Hash);
                }

                AppSupport.Shared.SetRefNotification((AppModel.AppStorageContext)storage, msg, blobref, msg.Timestamp / 1000);
            } catch (Exception ex)
            {
                Logger.WriteLine("Failed to decode blobRef: {0}", ex);
            }
            return null;
        }

        public void ProcessDeleteMessage(YeouijuStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
        {
        }

        public void EndBatch(YeouijuStorageContext storage)
        {
        }

        /// <summary>
        /// Runs only after SaveChanges succeeds, so hashes are announced only for committed
        /// sources. The list is then dropped until the next BeginBatch.
        /// </summary>
        public void PostBatch()
        {
            if (_Batch.Count > 0)
                _Client.BlobProcessor.BlobSourcesAvailable(_Batch);
            _Batch = null;
        }
    }

    /// <summary>
    /// Adapts a processor built for TContextOut to a TContextIn pipeline. It ignores the storage
    /// passed to each call and uses the context given at construction; batch calls are forwarded
    /// unchanged.
    /// </summary>
    class ContextConvertingProcessor<TContextIn, TContextOut> : IMessageProcessor<TContextIn>
    {
        private readonly IMessageProcessor<TContextOut> _Processor;
        private readonly TContextOut _Context;

        public ContextConvertingProcessor(TContextOut context, IMessageProcessor<TContextOut> processor)
        {
            _Context = context;
            _Processor = processor;
        }

        public void BeginBatch(TContextIn storage, Task commit)
        {
            _Processor.BeginBatch((TContextOut)_Context, commit);
        }

        public object ProcessMessage(TContextIn storage, Feed feed, LDMessage msg, MMessage reference)
        {
            return _Processor.ProcessMessage(_Context, feed, msg, reference);
        }

        public void ProcessDeleteMessage(TContextIn storage, Feed feed, LDMessage msg, MMessage reference)
        {
            _Processor.ProcessDeleteMessage(_Context, feed, msg, reference);
        }

        public void EndBatch(TContextIn storage)
        {
            _Processor.EndBatch(_Context);
        }

        public void PostBatch()
        {
            _Processor.PostBatch();
        }
    }
}
