/*
 * Queues blob uploads and downloads, runs them from one background loop, and keeps local copies on
 * disk at paths derived from each blob's MD5 hash. Callers add work through EnsureBlobInFeed for
 * uploads and PathForHashAsync for downloads. Each call records a request holding a
 * TaskCompletionSource under _QueueLock, then sets _QueueEvent to wake RunProcessor. RunProcessor
 * keeps at most one upload and four download hashes in flight, and the Perform*Task methods sort
 * exceptions into permanent failures, which drop the work, or temporary ones, which requeue it
 * after backoff. Start must be called before any queued work is processed.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using C5;
using Lucene.Net.Util.Cache;
using Core.AppModel;
using Core.Http;
using Core.Messaging;
using Core.Protocol;
using Core.Util;
using Core.QuadeliaModel;
using Newtonsoft.Json;

namespace Core
{
    public partial class YeouijuBlobProcessor
    {
        /// <summary>
        /// Maps a blob hash, compared by content through ByteArrayComparer, to every caller waiting
        /// for that blob. Several requests for one hash share a single download. SuccessfulDownload
        /// or PermanentDownloadFailure completes them all together and then removes the entry.
        /// </summary>
        private readonly Dictionary<byte[], List<MPendingBlobRequest>> _DownloadRequests
            = new Dictionary<byte[], List<MPendingBlobRequest>>(10, new ByteArrayComparer ());

        /// <summary>
        /// Uploads currently in flight. RunProcessor starts a new upload only while this list is
        /// empty.
        /// </summary>
        private List<MPendingBlobRequest> _PendingUploads = new List<MPendingBlobRequest>();

        /// <summary>
        /// Hashes currently being downloaded. RunProcessor caps this at four, and PathForHashAsync
        /// and BlobSourcesAvailable do not queue a hash again while it is here.
        /// </summary>
        private HashSet<byte[]> _PendingDownloads = new HashSet<byte[]>(new ByteArrayComparer());

        /// <summary>
        /// Holds up to 50 local blob paths. PathForHashAsync checks it before touching the file
        /// system, locking on the cache itself rather than _QueueLock, and OnTrimMemory empties it.
        /// </summary>
        private readonly SimpleLruCache<string, bool> _KnownBlobs = new SimpleLruCache<string, bool>(50);

        /// <summary>
        /// Set once by Start. While it is non-null, a second Start throws.
        /// </summary>
        private Task _ProcessingTask;

        /// <summary>
        /// Stop switches the state to Cancelled, and RunProcessor checks it to leave its loop.
        /// </summary>
        private enum ProcessorState
        {
            Running, Cancelled
        }

        public static string THUMBNAIL_CATEGORY = "thumbnails";

        /// <summary>
        /// Held whenever _ToUpload, _ToDownload, _DownloadRequests, _PendingUploads,
        /// _PendingDownloads or _UploadProgress are changed, so the queues and the in-flight sets
        /// stay consistent with each other.
        /// </summary>
        private readonly object _QueueLock = new object();
        /// <summary>
        /// Wake-up signal for RunProcessor, set by every change that might let more work start.
        /// Suppose a Set lands between RunProcessor's check and its wait: the event is already
        /// signalled, so WaitAsync returns at once and the loop checks again.
        /// </summary>
        private readonly AsyncManualResetEvent _QueueEvent = new AsyncManualResetEvent();

        /// <summary>
        /// Uploads waiting for the single upload slot. EnsureBlobInFeed adds to the front, while
        /// Start and TemporaryUploadFailure add to the back.
        /// </summary>
        private readonly LinkedList<MPendingBlobRequest> _ToUpload;
        /// <summary>
        /// Download hashes waiting for a slot, in order. Because it is a hashed list, Contains and
        /// Remove by hash do not walk the list.
        /// </summary>
        private readonly HashedLinkedList<byte[]> _ToDownload;

        private readonly YeouijuClient _YeouijuClient;

        private DateTime _AwsExpiration;
        private YJAWSKey _AwsInfo;

        /// <summary>
        /// Serializes the credential refresh in HandleBlobDownload_S3. When several downloads get
        /// 403 Forbidden at once, they fetch new credentials one at a time.
        /// </summary>
        private readonly SemaphoreSlim _AwsLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Database context opened in the constructor on the client's connection. It holds pending
        /// upload rows, blob sources and feed state, and every use goes through Locked.
        /// </summary>
        private readonly YeouijuStorageContext _SharedStorageContext;
        private ProcessorState _ProcessorState;

        /// <summary>
        /// Static, so it is shared by every instance. It serializes Start, DeleteAllBlobs and the
        /// directory creation and file moves into the blob store.
        /// </summary>
        private static readonly object _SyncLock = new object();

        /// <summary>
        /// Delays only after more than three consecutive failures. Start and each successful upload
        /// reset it.
        /// </summary>
        private readonly ExponentialBackoff _Backoff = Pipeline.CreateNetworkBackoff();

        /// <summary>
        /// Consecutive failures across uploads and downloads, changed through Interlocked because
        /// failure handlers run concurrently. Only SuccessfulUpload puts it back to zero.
        /// </summary>
        private int _ConsecutiveFailures;

        /// <summary>
        /// One progress reporter per upload hash. It is created when the upload is queued and kept
        /// across temporary failures, so a subscriber from GetProgressForHash keeps getting reports
        /// until success or permanent failure removes it.
        /// </summary>
        private Dictionary<byte[], Progress<BlobProgress>> _UploadProgress = new Dictionary<byte[], Progress<BlobProgress>>(new ByteArrayComparer());

        private UploadStatusDelegate StartedUpload = () => { };
        private UploadStatusDelegate FinishedUpload = () => { };

        public delegate void UploadStatusDelegate();

        /// <summary>
        /// Difference between the local clock and the SignedAt time of the last fetched AWS
        /// credentials. WebRequestForAwsBlob subtracts it from UtcNow before it signs.
        /// </summary>
        TimeSpan _AmazonTimeDelta = TimeSpan.FromMilliseconds(0);

        /// <summary>
        /// Thrown by SaveAndHashBlobAsync for blobs over 4 MiB. PerformUploadTask treats it as a
        /// permanent upload failure.
        /// </summary>
        public class FileTooLargeException : Exception
        {
            public FileTooLargeException(long length)
                : base(String.Format("File must be less that 4 MB.  It was {0}", length))
            {
            }
        }

        /// <summary>
        /// Created and started by Start, stopped and nulled by Stop. NoSourceAvailable hands it
        /// hashes for which no download source was found.
        /// </summary>
        private BlobSourceCleanupJob _BlobSourceCleanupJob;

        /// <summary>
        /// Filter parameters may contain only letters, digits, '-' and '.', so a parameter cannot
        /// add a path separator to the blob path. Lazy builds the regex on first use.
        /// </summary>
        private static Lazy<Regex> ALPHA_NUMERIC = new Lazy<Regex>(() =>
            new Regex("^[-.a-zA-Z0-9]+$")
        );

        /// <summary>
        /// Background consumer that deletes objects referring to a blob for which no download
        /// source exists, once those objects are old enough and their feed has nothing incomplete
        /// left around them.
        /// </summary>
        private class BlobSourceCleanupJob
        {
            /// <summary>
            /// Hashes queued by NoSourceAvailable, consumed one at a time by Start.
            /// </summary>
            readonly AsyncProducerConsumerCollection<byte[]> _BadBlobQueue
                = new AsyncProducerConsumerCollection<byte[]>();
            readonly CancellationTokenSource _CancellationSource = new CancellationTokenSource();

            /// <summary>
            /// Only enqueues the hash and returns without waiting; the deletion happens later on
            /// the Start loop.
            /// </summary>
            public void CleanupBlob(byte[] blob)
            {
                _BadBlobQueue.Add(blob);
            }

            /// <summary>
            /// Takes one hash at a time. Take is awaited without the cancellation token, so after
            /// Stop the loop ends only once another hash arrives and the check below sees the
            /// cancellation.
            /// </summary>
            public async void Start()
            {
                while (!_CancellationSource.IsCancellationRequested)
                {
                    var blobHash = await _BadBlobQueue.Take();

                    // Re-checked after waking so that a hash taken after Stop is not processed.
                    if (_CancellationSource.IsCancellationRequested)
                        return;

                    // The deletes run inside the message processor's action, so they use its
                    // storage context and commit handling.
                    await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync(
                        (yjStorage, commit) =>
                        {
                            var storage = (AppModel.AppStorageContext)yjStorage;

                            // A source recorded for the hash since it was queued means the blob
                            // can be fetched now, so no object is deleted.
                            MBlobSource shouldntExist = storage.Locked(sc => sc.Blob.GetBlobSources(blobHash)).FirstOrDefault();
                            if (shouldntExist != null)
                            {
                                return;
                            }

                            IEnumerable<DbObj> haveBadObj = storage.App.GetObjWithBadBlob(blobHash);
                            foreach (var obj in haveBadObj)
                            {
                                var objTimestamp = obj.ServerTimestamp;
                                // Objects whose server timestamp is less than three days old
                                // (259,200,000 ms) are kept, which leaves time for a source to
                                // arrive.
                                if (obj.ServerTimestamp > JavaMilliTime.Now - 3 * 24 * 3600 * 1000)
                                    continue;

                                // The window runs from 12 hours (43,200,000 ms) before the
                                // object's timestamp to three days after it.
                                var startTimestamp =
                                    objTimestamp - (3600 * 1000 * 12);
                                var endTimestamp =
                                    objTimestamp + (3 * 24 * 3600 * 1000);

                                // Counts the feed's incomplete pages inside that window. For an
                                // object at time T, pages between T−12h and T+3d are considered.
                                var pages = storage.Messaging.IncompletePagesForFeed(
                                    obj.FeedId,
                                    startTimestamp,
                                    endTimestamp).Count;

                                // The object is deleted only when no page in the window is
                                // incomplete. If even one is, the object stays and is looked at
                                // again the next time this hash is queued.
                                if (pages == 0)
                                {
                                    Logger.WriteLine("Removing non-discoverable obj[{0}] with hash {1}",
                                        obj.Type, CommonUtils.HashAsString(blobHash));
                                    storage.DeleteObject(obj, typeof(DbObj));
                                }
                            }
                        }
                    );

                }
            }

            public void Stop()
            {
                _CancellationSource.Cancel();
            }
        }

        private TaskPool _ResizePool = new TaskPool ( 1 );

        /// <summary>
        /// Creates the in-memory queues and opens a separate database connection through the
        /// client, with a type cache of 20 MBlobSource objects. No work is processed until Start
        /// runs.
        /// </summary>
        public YeouijuBlobProcessor(YeouijuClient client)
        {
            _YeouijuClient = client;
            _ToUpload = new LinkedList<MPendingBlobRequest>();
            _ToDownload = new HashedLinkedList<byte[]> ( new ByteArrayComparer () );

            _SharedStorageContext = YeouijuStorageContext.Create(_YeouijuClient.CreateDatabaseConnection(), true);
            _SharedStorageContext.CreateTypeCache(typeof(MBlobSource), 20);

        }

        /// <summary>
        /// Loads persisted uploads into the queue and starts RunProcessor and the cleanup job, all
        /// under the static lock. A second call throws because _ProcessingTask is already set.
        /// </summary>
        public void Start()
        {
            lock (_SyncLock)
            {
                if (_ProcessingTask != null)
                    throw new InvalidOperationException("Blob task already started");

                _Backoff.Reset();

                // The blob directory must exist before anything is saved or downloaded into it.
                Directory.CreateDirectory(BlobsPath);

                // Reloads the upload rows that EnsureBlobInFeed persisted and that were not yet
                // deleted by success or permanent failure. Each gets a fresh TaskCompletionSource
                // so the upload handlers have one to complete.
                lock (_QueueLock)
                {
                    foreach (var row in _SharedStorageContext.Locked(sc => sc.Blob.GetPendingBlobRequests().ToList()))
                    {
                        row.TaskCompletionSource = new TaskCompletionSource<string>();
                        _ToUpload.AddLast(row);
                        var hash = row.BlobHash;
                        // Two rows for the same hash share one progress entry, since the
                        // dictionary would throw on a duplicate key.
                        if (!_UploadProgress.ContainsKey(hash))
                        {
                            _UploadProgress.Add(hash, new Progress<BlobProgress>());
                        }
                    }
                }
                // Must be Running before the loop starts, or RunProcessor would leave its loop at
                // once.
                _ProcessorState = ProcessorState.Running;
                _ProcessingTask = Task.Run(() => RunProcessor());

                _BlobSourceCleanupJob = new BlobSourceCleanupJob();
                _BlobSourceCleanupJob.Start();
            }
        }

        /// <summary>
        /// Blocks until the pipeline's startup task has finished, then tells RunProcessor to stop
        /// and stops the cleanup job. Uploads and downloads already in flight are not cancelled.
        /// _ProcessingTask stays set, so calling Start again on this instance throws.
        /// </summary>
        public void Stop() 
        {
            Pipeline.SharedInstance.StartupTask.Wait();

            _ProcessorState = ProcessorState.Cancelled;

            lock (_QueueLock)
            {
                // Wakes RunProcessor so that it sees the Cancelled state and leaves its loop.
                _QueueEvent.Set();
            }

            _BlobSourceCleanupJob.Stop();
            _BlobSourceCleanupJob = null;
        }

        /// <summary>
        /// Each pass first waits until work can start. It then dequeues under _QueueLock everything
        /// that fits the one-upload and four-download limits, and only after releasing the lock
        /// starts those tasks. The tasks are not awaited here; their handlers report completion by
        /// changing the queues and setting _QueueEvent.
        /// </summary>
        private async Task RunProcessor()
        {
            // Start actions are collected under the lock and run after it is released, so the
            // synchronous start of each task never runs while _QueueLock is held.
            var actionsToRun = new List<Action>();

            while(_ProcessorState != ProcessorState.Cancelled)
            {
                while(true)
                {
                    lock(_QueueLock)
                    {
                        // For example, with one upload and three downloads in flight, a queued
                        // download may start but a queued upload has to wait.
                        bool okToProceed =
                            _ProcessorState == ProcessorState.Cancelled ||
                            ((_ToUpload.Count > 0 && _PendingUploads.Count < 1) ||
                             (_ToDownload.Count > 0 && _PendingDownloads.Count < 4));
                        if (okToProceed)
                            break;
                    }

                    // Reset comes after waking, and the loop then checks the queues again, so a
                    // Set that happens in between is not missed.
                    await _QueueEvent.WaitAsync();
                    _QueueEvent.Reset();
                }

                lock(_QueueLock)
                {
                    if(_ProcessorState == ProcessorState.Cancelled)
                        break;

                    // A request cancelled while it waited is finished as canceled and dropped
                    // without using the upload slot.
                    while(_ToUpload.Count > 0 && _PendingUploads.Count < 1)
                    {
                        var blob_request = _ToUpload.First.Value;
                        _ToUpload.RemoveFirst();

                        if (blob_request.CancellationToken.IsCancellationRequested)
                        {
                            blob_request.TaskCompletionSource.TrySetCanceled();
                            continue;
                        }

                        _PendingUploads.Add(blob_request);
                        // blob_request is declared inside the loop body, so each closure captures
                        // its own request.
                        actionsToRun.Add(() => PerformUploadTask(blob_request));
                    }

                    while(_ToDownload.Count > 0 && _PendingDownloads.Count < 4)
                    {
                        var hash = _ToDownload.First;
                        _ToDownload.RemoveFirst();

                        // Every hash in _ToDownload has a list here, because PathForHashAsync adds
                        // both at once and PermanentDownloadFailure removes both together.
                        var requests = _DownloadRequests[hash];
                        // Iterates over a copy so that cancelled requests can be removed from the
                        // live list during the loop.
                        foreach (var req in requests.ToList())
                        {
                            if (!req.CancellationToken.IsCancellationRequested)
                                continue;
                            requests.Remove(req);
                            req.TaskCompletionSource.TrySetCanceled();
                        }
                        // When every waiter has cancelled, the hash is forgotten entirely and
                        // nothing is downloaded.
                        if (requests.Count == 0)
                        {
                            _DownloadRequests.Remove(hash);
                            continue;
                        }

                        _PendingDownloads.Add(hash);
                        // The first request still waiting drives the download (its feed and cache
                        // path), but SuccessfulDownload serves every request for the hash.
                        var request = requests[0];
                        actionsToRun.Add(() => PerformDownloadTask (request));
                    }
                }

                // Each action starts an async method and discards the returned task, so the loop
                // goes straight back to waiting.
                foreach (Action action in actionsToRun)
                    action();
                actionsToRun.Clear();
            }
        }

        /// <summary>
        /// A null local copy means no source was found, which parks the hash through
        /// NoSourceAvailable. A YeouijuException with a 4xx status counts as permanent, so 404 is
        /// permanent and 503 is temporary. Exceptions of any other type also count as permanent for
        /// downloads.
        /// </summary>
        private async Task PerformDownloadTask(MPendingBlobRequest blob_request)
        {
            Task performFailure = null;
            try
            {
                var local_copy = await HandleBlobDownload(blob_request);
                if (local_copy == null)
                {
                    NoSourceAvailable(blob_request);
                    return;
                }

                await SuccessfulDownload(blob_request, local_copy);

            }
            catch (PermanentHttpException e)
            {
                performFailure = PermanentDownloadFailure(blob_request, e);
            }
            catch (CloudStorage.PermanentException e)
            {
                performFailure = PermanentDownloadFailure(blob_request, e);
            }
            catch (TemporaryHttpException e)
            {
                performFailure = TemporaryDownloadFailure(blob_request, e);
            }
            catch (CloudStorage.TemporaryException e)
            {
                performFailure = TemporaryDownloadFailure(blob_request, e);
            }
            catch (YeouijuException e)
            {
                if(e.Status >= 400 && e.Status < 500)
                {
                    performFailure = PermanentDownloadFailure(blob_request, e);
                }
                else
                {
                    performFailure = TemporaryDownloadFailure(blob_request, e);
                }
            }
            catch (Exception e)
            {
                performFailure = PermanentDownloadFailure(blob_request, e);
            }

            // The failure handler's task is awaited outside the catch blocks.
            if (performFailure != null)
                await performFailure;
        }

        /// <summary>
        /// First deletes every object that refers to the failed hash, through the message
        /// processor. It then fails every waiting request with the same exception and frees the
        /// download slot.
        /// </summary>
        private async Task PermanentDownloadFailure(MPendingBlobRequest blob_request, Exception e)
        {
            Logger.WriteLine("Permanent failure downloading blob {0}", e.Message);

            // This might be because we requested an old blob.  Clean it out
            var blobHash = blob_request.BlobHash;
            _YeouijuClient.MessageProcessor.ProcessAction((storage, commit) =>
            {
                foreach (var db_obj in ((AppModel.AppStorageContext)storage).App.GetObjWithBadBlob(blobHash))
                {
                    Logger.WriteLine("Removing dead obj[{0}] with hash {1}",
                        db_obj.Type, CommonUtils.HashAsString(blobHash));
                    storage.DeleteObject(db_obj, typeof(DbObj));
                }
            });

            // Each pass takes a snapshot of waiters not yet failed under the lock and fails them
            // outside it. Requests that join while this runs are caught by the next pass. The hash
            // leaves all three structures only once no new waiters remain.
            var handled = new HashSet<MPendingBlobRequest>();
            for (;;)
            {
                List<MPendingBlobRequest> unhandled;
                lock (_QueueLock)
                {
                    unhandled =
                        _DownloadRequests[blob_request.BlobHash]
                        .Where(x => !handled.Contains(x)).ToList();

                    if (unhandled.Count == 0)
                    {
                        _ToDownload.Remove(blob_request.BlobHash);
                        _DownloadRequests.Remove(blob_request.BlobHash);
                        _PendingDownloads.Remove(blob_request.BlobHash);
                        _QueueEvent.Set();
                        break;
                    }

                }

                foreach (var r in unhandled)
                {
                    handled.Add(r);
                    // Completed outside _QueueLock, because continuations of a
                    // TaskCompletionSource can run inline on the completing thread.
                    r.TaskCompletionSource.TrySetException(e);
                }
            }
        }

        /// <summary>
        /// Up to the third consecutive failure, the hash is requeued at once. From the fourth on,
        /// the backoff delay runs first. The hash moves from in flight to the back of the queue,
        /// and its requests stay in _DownloadRequests so the retry serves them.
        /// </summary>
        private async Task TemporaryDownloadFailure(MPendingBlobRequest blob_request, Exception e)
        {
            Logger.WriteLine("Temporary failure downloading blob {0}", e.Message);
            if (Interlocked.Add (ref _ConsecutiveFailures, 1) > 3)
                await _Backoff.DelayAsync();

            lock (_QueueLock)
            {
                _PendingDownloads.Remove(blob_request.BlobHash);
                _ToDownload.InsertLast(blob_request.BlobHash);
                _QueueEvent.Set();
            }
        }

        /// <summary>
        /// Deletes the persisted row so that Start will not reload the upload, resets the failure
        /// count and backoff, and completes the caller's task with the remote URL. It then drops
        /// the progress entry and frees the upload slot so RunProcessor can start the next upload.
        /// </summary>
        private void SuccessfulUpload(MPendingBlobRequest request, string remote)
        {
            _SharedStorageContext.Locked(sc =>
            {
                sc.DatabaseConnection.BeginTransaction();
                sc.DatabaseConnection.Delete(request);
                sc.DatabaseConnection.Commit();
            });

            Interlocked.Exchange(ref _ConsecutiveFailures, 0);
            _Backoff.Reset();

            Progress<BlobProgress> progress = null;
            lock (_QueueLock)
            {
                request.TaskCompletionSource.TrySetResult(remote);
                if (_UploadProgress.TryGetValue(request.BlobHash, out progress))
                {
                    _UploadProgress.Remove(request.BlobHash);
                }
                _PendingUploads.Remove(request);
                _QueueEvent.Set();
            }
            // The final report, at 1.0 and Complete, is made outside the lock, after the entry has
            // already been removed from _UploadProgress.
            if ( progress != null)
            {
                ((IProgress<BlobProgress>)progress).Report (new BlobProgress ()
                                     {
                                         Progress = 1.0f,
                                         Hash = request.BlobHash,
                                         Complete = true
                                     });
            }
        }

        /// <summary>
        /// Reports progress 0 but keeps both the progress entry and the persisted row, because the
        /// upload will run again. After the same more-than-three-failures backoff rule used for
        /// downloads, the request returns to the back of the upload queue and frees the slot.
        /// </summary>
        private async Task TemporaryUploadFailure(MPendingBlobRequest request, Exception e)
        {
            Logger.WriteLine("Temporary upload failure: {0}", e.Message);
            Progress<BlobProgress> progress = null;
            lock (_QueueLock)
            {
               _UploadProgress.TryGetValue(request.BlobHash, out progress);
            }
            if (progress != null)
            {
                ((IProgress<BlobProgress>)progress).Report(new BlobProgress()
                {
                    Progress = 0,
                    Hash = request.BlobHash,
                    Complete = false
                });
            }
    
            if (Interlocked.Add(ref _ConsecutiveFailures, 1) > 3)
                await _Backoff.DelayAsync();

            lock (_QueueLock)
            {
                _PendingUploads.Remove(request);
                _ToUpload.AddLast(request);
                _QueueEvent.Set();
            }
        }

        /// <summary>
        /// Deletes the persisted row and the progress entry, reports progress 0, and frees the
        /// upload slot so the queue moves on without retrying this request.
        /// </summary>
        private async Task PermanentUploadFailure(MPendingBlobRequest request, Exception e)
        {
            Logger.WriteLine("Permanent upload failure: {0}", e.Message);
            _SharedStorageContext.Locked(sc =>
            {
                sc.DatabaseConnection.BeginTransaction();
                sc.DatabaseConnection.Delete(request);
                sc.DatabaseConnection.Commit();
            });
            Progress<BlobProgress> progress = null;
            lock (_QueueLock)
            {
                if(_UploadProgress.TryGetValue(request.BlobHash, out progress))
                {
                    _UploadProgress.Remove(request.BlobHash);
                }
            }
            if(progress != null)
            {
                ((IProgress<BlobProgress>)progress).Report(new BlobProgress()
                {
                    Progress = 0,
                    Hash = request.BlobHash,
                    Complete = false
                });
            }
            lock (_QueueLock)
            {
                _PendingUploads.Remove(request);
                _QueueEvent.Set();
            }
        }

        /// <summary>
        /// Upload failures are classified like download failures, except that FileTooLargeException
        /// counts as permanent and exceptions of other types count as temporary, so those uploads
        /// are retried.
        /// </summary>
        private async Task PerformUploadTask(MPendingBlobRequest blob_request)
        {
            Task performFailure = null;
            try
            {
                var remote = await HandleBlobUpload(blob_request);
                SuccessfulUpload(blob_request, remote);
            }
            catch (FileTooLargeException e)
            {
                performFailure = PermanentUploadFailure(blob_request, e);
            }
            catch (PermanentHttpException e)
            {
                performFailure = PermanentUploadFailure(blob_request, e);
            }
            catch (CloudStorage.PermanentException e)
            {
                performFailure = PermanentUploadFailure(blob_request, e);
            }
            catch (TemporaryHttpException e)
            {
                performFailure = TemporaryUploadFailure(blob_request, e);
            }
            catch (CloudStorage.TemporaryException e)
            {
                performFailure = TemporaryUploadFailure(blob_request, e);
            }
            catch (YeouijuException e)
            {
                if(e.Status >= 400 && e.Status < 500)
                {
                    performFailure = PermanentUploadFailure(blob_request, e);
                }
                else
                {
                    performFailure = TemporaryUploadFailure(blob_request, e);
                }
            }
            catch (Exception e)
            {
                performFailure = TemporaryUploadFailure(blob_request, e);
            }

            if (performFailure != null)
                await performFailure;
        }

        /// <summary>
        /// Builds the URL of the local HTTP service for a blob: the service token, the "GetBlob"
        /// action and a path. With longEdge 512, the path is "LongEdge/512/" followed by the hash
        /// string, because the enum formats as its name. Without longEdge, the path is the hash
        /// string alone.
        /// </summary>
        public static string LocalHttpUrlForBlob(byte[] blobHash, int? longEdge = null)
        {
            string format =
                LocalHttpService.RoutedUrlFormat;

            string serviceToken = LocalHttpService.BlobServiceToken;
            // Always built, but used only when longEdge has a value.
            string filter = String.Format("{0}/{1}/",BlobFilter.LongEdge, longEdge);

            string first =
                (longEdge != null) ? filter : String.Empty;

            return String.Format(
                format,
                serviceToken,
                "GetBlob",
                first + CommonUtils.HashAsString (blobHash));
        }

        public static Uri LocalUrlForBlob(byte[] blobHash, int? longEdge, bool webKitSafe)
        {
            bool recentlyLoaded = false;
            
            if (webKitSafe) {
                recentlyLoaded = AppSupport.Shared.IsBlobRecentlyLoaded(blobHash);
            }
            
            var path = LocalPathForBlobWithQuery(
                blobHash,
                longEdge == null ? BlobFilter.None : BlobFilter.LongEdge,
                ! recentlyLoaded ? null : AppSupport.FetchBlobCount.ToString(),
                longEdge);
            return new Uri(String.Format("{0}{1}", "file://", path));
        }
            
        public static string LocalPathForBlob(byte[] blobHash, BlobFilter filter = BlobFilter.None,
            params object[] p)
        {
            return LocalPathForBlobWithQuery(blobHash, filter, null, p);
        }

        /// <summary>
        /// Without a filter, the path is BlobsPath/ab/&lt;hash&gt;, where "ab" stands for the hash
        /// string's first two characters. With a filter, it is BlobsPath/&lt;Filter&gt;/&lt;each
        /// parameter&gt;/ab/&lt;hash&gt;.dat; for example, LongEdge with parameter 512 gives
        /// BlobsPath/LongEdge/512/ab/&lt;hash&gt;.dat.
        /// </summary>
        private static string LocalPathForBlobWithQuery(byte[] blobHash, BlobFilter filter, string query, params object[] p)
        {
            var hash = CommonUtils.HashAsString(blobHash);

            StringBuilder sb = new StringBuilder(BlobsPath).Append ("/");
            if (filter == BlobFilter.None)
            {
                sb.Append(hash.Substring(0, 2))
                    .Append("/")
                    .Append(hash);
            }
            else
            {
                sb.Append(filter);
                foreach (var param in p)
                {
                    var paramStr = param.ToString();
                    // Throws before any path is returned, so a bad parameter from PathForHashAsync
                    // fails the call instead of queueing a download.
                    if (!ALPHA_NUMERIC.Value.IsMatch(paramStr))
                        throw new Exception("Bad path expression for blob filter parameters");
                    sb.Append("/");
                    sb.Append(paramStr);
                }
                sb.Append("/");
                sb.Append(hash.Substring(0, 2));
                sb.Append("/");
                sb.Append(hash); 
                sb.Append(".dat");
            }
            // Only LocalUrlForBlob passes a query; LocalPathForBlob always passes null.
            if (query != null)
            {
                sb.Append("?").Append(query);
            }

            return sb.ToString();
        }

        /// <summary>
        /// One temp file per hash in the external temp directory. Every caller that needs a temp
        /// file for a given hash gets this same path.
        /// </summary>
        private static string LocalPathForTempBlob(byte[] blobHash)
        {
            var hash = CommonUtils.HashAsString(blobHash);

            return String.Format ("{0}/tmp/{1}.dat", PlatformUtils.AppDataDirectoryExternalTmp, hash);
        }

        private static string BlobsPath
        {
            get
            {
                return Path.Combine(PlatformUtils.AppDataDirectoryExternalCache, "blobs");
            }
        }

        /// <summary>
        /// Deletes the whole blob tree recursively under _SyncLock, so it cannot interleave with
        /// SaveAndHashBlobAsync creating directories and moving files into the tree.
        /// </summary>
        public static void DeleteAllBlobs()
        {
            lock (_SyncLock)
            {
                if (Directory.Exists(BlobsPath))
                {
                    Directory.Delete(BlobsPath, true);
                }
            }
        }

        /// <summary>
        /// A null or empty MIME type gives "jpg", unknown types give "dat", and both audio/mp4 and
        /// video/mp4 give "mp4".
        /// </summary>
        public static string ExtensionForMimeType(string mimeType)
        {
            switch (mimeType)
            {
                case null:
                case "":
                    return "jpg";
                case "text/x-vcard":
                    return "vcf";
                case "audio/x-caf":
                    return "caf";
                case "application/vnd.openxmlformats-officedocument.presentationml.presentation":
                    return "pptx";
                case "application/vnd.android.package-archive":
                    return "apk";
                case "image/png":
                    return "png";
                case "image/jpeg":
                    return "jpg";
                case "video/mp4":
                    return "mp4";
                case "audio/mp4":
                    return "mp4";
                case "video/quicktime":
                    return "mov";
                case "image/gif":
                    return "gif";
                case "audio/aac":
                    return "aac";
                case "application/pdf":
                    return "pdf";
                case "audio/mpeg":
                    return "mp3";
                case "application/octet-stream":
                default:
                    return "dat";
            }
        }

        /// <summary>
        /// Persists the upload request and then puts it at the front of the upload queue. The
        /// returned task goes through Propagate, so callers see the original exception or a
        /// canceled task. The cancel token is checked only while the request waits in the queue.
        /// </summary>
        public Task<string> EnsureBlobInFeed(byte[] blobHash, string mimeType, string feedKey, string sender, string pushType, string category, bool noBackup, CancellationToken cancelToken = default(CancellationToken))
        {
            if (blobHash == null)
                throw new ArgumentNullException("blobHash");

            var task = new TaskCompletionSource<string>();
            var pbr = new MPendingBlobRequest()
                                {
                                    BlobHash = blobHash,
                                    Feed = feedKey,
                                    MimeType = mimeType,
                                    Category = category,
                                    PushType = pushType,
                                    NoBackup = noBackup,
                                    Requester = sender,
                                    Type = MPendingBlobRequest.RequestType.Upload,
                                    AtFront = true,
                                    TaskCompletionSource = task,
                                    CancellationToken = cancelToken
                                };

            // Inserted in its own transaction before the request is queued, so Start can reload it
            // if the process stops before the upload finishes.
            _SharedStorageContext.Locked(sc =>
            {
                sc.DatabaseConnection.BeginTransaction();
                sc.InsertObject(pbr);
                sc.DatabaseConnection.Commit();
            });

            lock (_QueueLock)
            {
                // Newest requests go first, ahead of uploads reloaded at Start or requeued after a
                // temporary failure.
                _ToUpload.AddFirst(pbr);

                if (!_UploadProgress.ContainsKey(pbr.BlobHash))
                {
                    _UploadProgress.Add(pbr.BlobHash, new Progress<BlobProgress>());
                }
                _QueueEvent.Set();
            }

            // Used only by Propagate, to end the continuation as canceled.
            var ct = new CancellationTokenSource();

            return task.Task.ContinueWith(t => Propagate(t, ct), ct.Token);
        }

        /// <summary>
        /// Turns the inner task's outcome into the continuation's outcome. A fault rethrows the
        /// first inner exception instead of an AggregateException. A cancellation cancels ct and
        /// throws on its token, and because the continuation was registered with that token it ends
        /// Canceled rather than Faulted.
        /// </summary>
        private static string Propagate(Task<string> t, CancellationTokenSource ct)
        {
            if (t.Exception != null)
                throw t.Exception.InnerException;

            if (t.IsCanceled)
            {
                ct.Cancel();
                ct.Token.ThrowIfCancellationRequested();
            }

            return t.Result;
        }

        /// <summary>
        /// Blocks on the async version and rethrows its first inner exception, so callers see
        /// FileTooLargeException rather than an AggregateException.
        /// </summary>
        public byte[] SaveAndHashBlob(Stream blob, bool ignoreSizeLimitBecauseIamNotUploadingToElvoraService = false)
        {
            try
            {
                return SaveAndHashBlobAsync(blob, ignoreSizeLimitBecauseIamNotUploadingToElvoraService).Result;
            }
            catch (AggregateException e)
            {
                throw e.InnerExceptions[0];
            }
        }

        /// <summary>
        /// Copies the stream into a temp file while computing its MD5 through a CryptoStream, then
        /// puts the file at the hash-derived path. If a file with that hash is already there, the
        /// temp file is deleted instead, since content that hashes the same gets the same path. The
        /// input stream must be seekable.
        /// </summary>
        public async Task<byte[]> SaveAndHashBlobAsync(Stream blob, bool ignoreSizeLimitBecauseIamNotUploadingToElvoraService = false)
        {
            var tempPath = PlatformUtils.TemporaryFileName();

            // 4,194,304 bytes, the same limit HandleBlobUpload checks before uploading.
            const int MAX_CLOUD_BLOB_LENGTH = 4*1024*1024;

            byte[] hash;

            long length;

            using (var md5 = MD5.Create())
            {
                Stream writeOut = null;
                CryptoStream cs = null;
                
                FileStream fs = new FileStream (tempPath, FileMode.Create, FileAccess.Write, FileShare.None);
                
                try {
                
                try
                {
                    writeOut = fs;
                    
                    cs = new CryptoStream (writeOut, md5, CryptoStreamMode.Write);
                    // Rewinds the stream so that the whole content is hashed even if the caller
                    // has already read part of it.
                    blob.Seek(0, SeekOrigin.Begin);
                    await blob.CopyToAsync(cs).ConfigureAwait(false);
                    // Finishing the final block completes the MD5 computation, so md5.Hash is
                    // available below.
                    cs.FlushFinalBlock ();
                    
                    // The file stream's position after the copy equals the number of bytes
                    // written.
                    length = writeOut.Position;
                }
                finally
                {
                    // Closing the file here releases it before the size check and before it is
                    // moved.
                    writeOut.Dispose ();
                    writeOut = null;
                    cs = null;
                }

                // Checked after writing. A 5,000,000-byte stream exceeds 4,194,304 and throws, and
                // the catch below deletes the temp file.
                if (!ignoreSizeLimitBecauseIamNotUploadingToElvoraService)
                {
                    if (length > MAX_CLOUD_BLOB_LENGTH)
                        throw new FileTooLargeException(length);
                }

                hash = md5.Hash;
                
                } catch (Exception) {
                    // No one needs the file
                    fs.Dispose ();
                    // Deleting is best effort, and the original exception is rethrown either way.
                    try {
                        File.Delete (tempPath);
                    } catch (Exception) { }
                    throw;
                }
            }

            var blobPath = LocalPathForBlob(hash);
            if (!File.Exists(blobPath))
            {
                // The two-character hash subdirectory is created under _SyncLock so it cannot race
                // DeleteAllBlobs.
                lock (_SyncLock)
                {
                    var parentDir = new FileInfo(blobPath).Directory;
                    if (parentDir == null)
                        throw new InvalidOperationException("no parent dir");
                    if (!parentDir.Exists)
                        parentDir.Create();
                }

                lock (_SyncLock)
                {
                    // The temp file is placed at the final path and AppSupport is told about it,
                    // both under the same lock.
                    CommonUtils.Overwrite (tempPath, blobPath);
                    AppSupport.Shared.SaveAndHashBlob(blobPath);
                }
            }
            else
            {
                File.Delete(tempPath);
            }

            return hash;
        }

        /// <summary>
        /// Fails permanently if the local file is missing or over 4 MiB. Otherwise it asks the
        /// client for an upload ticket sized to the file and POSTs a multipart form built from the
        /// ticket's fields plus the file to the ticket's URL. On success, it reports the Location
        /// path and MD5 string back to the client, records the resulting remote URL as a blob
        /// source and returns it.
        /// </summary>
        private async Task<string> HandleBlobUpload(MPendingBlobRequest request)
        {
            var storedHash = request.BlobHash;
            var hash = CommonUtils.HashAsString(storedHash);
            var file = LocalPathForBlob(storedHash);
            var fileInfo = new FileInfo(file);

            if (!fileInfo.Exists)
                throw new PermanentUploadException("file is missing");

            // A file of exactly 4,194,304 bytes still passes; only longer files are rejected.
            if (fileInfo.Length > 4 * 1024 * 1024)
                throw new PermanentUploadException("This blob is too large to upload. The maximum size is 4MB.");

            HttpResponseMessage response = null;
            long blobSize = 0;
            do
            {
                YJBlobUploadRequest yjBlobUploadRequest = new YJBlobUploadRequest();
                yjBlobUploadRequest.Filesize = (int) fileInfo.Length;
                YJBlobTicket blobTicket = await _YeouijuClient.BlobUploadRequest(yjBlobUploadRequest);

                var uploadForm = new MultipartFormDataContent();
                var uploadFormData = blobTicket.UploadFormData;
                // Each field of the ticket becomes its own form-data part, added before the file
                // parts.
                foreach (var pair in uploadFormData)
                {
                    var formItem = new StringContent(pair.Value);
                    formItem.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                     {
                         Name = pair.Key
                     };
                    uploadForm.Add(formItem);
                }

                using (var fileStream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var content5 = new ByteArrayContent(new byte[0]);
                    content5.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "file",
                        FileName = hash.Substring(0, 10)
                    };
                    uploadForm.Add(content5);

                    // Sums the lengths of the upload URL, the form's header text, the boundary and
                    // the content type with fixed constants. ProgressStream receives this as the
                    // byte count beyond the file itself.
                    var extraSize = blobTicket.UploadUrl.Length + uploadForm.Headers.ToString().Length + 2 + uploadForm.Headers.ContentType.Parameters.First(x => x.Name == "boundary").Value.Length + 4 + uploadForm.Headers.ContentType.ToString().Length + 4 + 4;

                    // The indexer throws KeyNotFoundException when the hash has no entry. The
                    // entry is created when the upload is queued and is only removed by success or
                    // permanent failure.
                    IProgress<BlobProgress> progress = _UploadProgress[storedHash];
                    blobSize = fileStream.Length;

                    var progStream = new ProgressStream(fileStream, extraSize);
                    EventHandler<ProgressStreamReportEventArgs> progressHandler = (_, args) =>
                    {
                        // Scaled to 95%, so the file transfer tops out at 0.95 and only
                        // SuccessfulUpload reports 1.0. Halfway through the stream gives 0.5 ×
                        // 0.95 = 0.475.
                        var frac = 0.95f * (args.StreamPosition / (float)args.StreamLength);
                        progress.Report(new BlobProgress
                        {
                            Progress = frac,
                            Hash = storedHash,
                            Complete = false
                        });
                    };

                    progStream.ProgressReported += progressHandler;

                    var content = new StreamContent(progStream);

                    content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "file",
                        FileName = hash.Substring(0, 10)
                    };
                    uploadForm.Add(content);

                    try
                    {
                        // Create the HttpRequest object
                        HttpRequestMessage httpMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(blobTicket.UploadUrl));
                        httpMessage.Content = uploadForm;

                        response = await _YeouijuClient.HTTP_Client.SendAsync(httpMessage, HttpCompletionOption.ResponseContentRead);
                    }
                    finally
                    {
                        // Detached in finally, so a failed send does not leave the handler
                        // attached to the stream.
                        progStream.ProgressReported -= progressHandler;
                    }
                }

            } while (false);

            // A 412 PreconditionFailed response is permanent and is not retried. Any other
            // non-success status is temporary, so RunProcessor queues the upload again.
            if (response.IsSuccessStatusCode == false)
            {
                AppSupport.Shared.HandleBlobUploadError_YJ();

                if (response.StatusCode == HttpStatusCode.PreconditionFailed)
                    // File already exists on S3, do not retry
                    throw new PermanentUploadException("Blob already exists in Elvora's cloud storage, skipping upload.");
                else
                    throw new TemporaryUploadException(response.StatusCode);
            }

            YJBlobCompletion blobCompletionRequest = new YJBlobCompletion();
            blobCompletionRequest.ServerBlobPath = response.Headers.Location.AbsolutePath;
            blobCompletionRequest.SHA256Hash = null;
            // The MD5 hash string goes to the server; SHA256Hash is sent as null.
            blobCompletionRequest.MD5Hash = hash;
            blobCompletionRequest.BlobContentType = request.MimeType;
            blobCompletionRequest.Filesize = (int)fileInfo.Length;
            blobCompletionRequest.Category = request.Category;
            blobCompletionRequest.Feed = request.Feed;
            blobCompletionRequest.NoBackup = request.NoBackup;
            blobCompletionRequest.PushType = request.PushType;
            blobCompletionRequest.TransportNumber = _YeouijuClient.Transport.IncrementAndGetTransportId();

            var blobCompletionResult = await _YeouijuClient.BlobCompletion(blobCompletionRequest);
            YJBlobReference blobReference = blobCompletionResult.Result.BlobReference;
            YJPersistedObjectData persistedObjectData = blobCompletionResult.Result.PersistedObjectData;

            var remote = blobReference.ToRawUrl();

            // Recording the remote URL as a source lets later downloads of this hash use it, with
            // the length taken from the file stream.
            _SharedStorageContext.Locked(sc => sc.Blob.EnsureBlobSource(
                JavaMilliTime.Now, request.Feed, request.BlobHash, remote, request.MimeType,
                request.Category, blobSize));
            return remote;
        }

        /// <summary>
        /// Returns null for a null hash or for a hash with no upload queued. The same Progress
        /// object is returned until success or permanent failure removes it.
        /// </summary>
        public Progress<BlobProgress> GetProgressForHash(byte[] blobHash)
        {
            if (blobHash == null)
                return null;
            lock (_QueueLock)
            {
                Progress<BlobProgress> progress = null;
                _UploadProgress.TryGetValue(blobHash, out progress);
                return progress;
            }
        }

        /// <summary>
        /// Uses the same snapshot loop as PermanentDownloadFailure, so requests that join during
        /// processing are also served. For each request, the configured filter is applied to the
        /// downloaded copy and the result is moved to the request's CachePath before the request is
        /// completed. The hash is forgotten and the slot freed only once every waiter is handled.
        /// </summary>
        private async Task SuccessfulDownload(MPendingBlobRequest blob_request,
                                              string local_copy)
        {
            HashSet<MPendingBlobRequest> handled = new HashSet<MPendingBlobRequest>();
            for (; ; )
            {
                List<MPendingBlobRequest> unhandled;
                lock (_QueueLock)
                {
                    var requests = _DownloadRequests[blob_request.BlobHash];
                    unhandled = requests.Where(x => !handled.Contains(x)).ToList();
                    if (unhandled.Count == 0)
                    {
                        var hash = blob_request.BlobHash;

                        _PendingDownloads.Remove(hash);

                        // Cleanup
                        _DownloadRequests.Remove(hash);

                        _QueueEvent.Set();
                        break;
                    }
                }

                foreach (var request in unhandled)
                {
                    // we never cleanup the blob source - just the blob
                    // so if at this point the file has been cleaned up - deleted.
                    if (local_copy != null && File.Exists (local_copy) == false) {
                        handled.Add(request);
                        if (File.Exists(request.CachePath))
                            request.TaskCompletionSource.TrySetResult(request.CachePath);
                        else
                            request.TaskCompletionSource.TrySetException(
                                new FileNotFoundException("Downloaded blob is no longer available", local_copy));
                        continue;
                    }

                    // Filtering runs on the thread pool. Its inner catch blocks complete the
                    // request with an error, so the await below normally does not throw.
                    var callback = Task.Run(() =>
                    {
                        try
                        {
                            // Output is written to the temp path and moved to CachePath only after
                            // it succeeds, so a failed filter leaves CachePath untouched.
                            var processed_path = LocalPathForTempBlob(request.BlobHash);

                            var parentDir = new FileInfo(processed_path).Directory.FullName;

                            // Checked again under _SyncLock, so two concurrent filters do not both
                            // try to create the directory.
                            if (!Directory.Exists(parentDir))
                            {
                                lock (_SyncLock)
                                {
                                    if (!Directory.Exists(parentDir))
                                    {
                                        Directory.CreateDirectory(parentDir);
                                    }
                                }
                            }
                            using (var outStream = new FileStream(processed_path,
                                                                  FileMode.OpenOrCreate, FileAccess.Write,
                                                                  FileShare.None))
                            {

                                try
                                {

                                    ImageReference imageRef = null;
                                    switch (request.Filter)
                                    {
                                        case BlobFilter.LongEdge:
                                            // The first filter parameter must be a boxed int. Any
                                            // other type fails the cast, and the catch below fails
                                            // the request.
                                            imageRef = PlatformUtils.ResizeImage(
                                                new Uri(local_copy),
                                                (int)request.FilterParameters[0],
                                                /* fillCrop: */ false,
                                                /* webKitSafe: */ false);
                                            if (imageRef == null)
                                                throw new Exception("Failed to resize image in blob download");
                                            imageRef.Image.CopyTo(outStream);
                                            break;

                                        case BlobFilter.Circle:
                                            imageRef = PlatformUtils.MakeCircleImage(
                                                new Uri(local_copy),
                                                (int)request.FilterParameters[0]);
                                            if (imageRef == null)
                                                throw new Exception(
                                                    "Failed to make circle image in blob download");
                                            imageRef.Image.CopyTo(outStream);
                                            break;
                                    }

                                    // Cleanup runs only after the image has been copied into the
                                    // output stream.
                                    if (imageRef != null)
                                        imageRef.Cleanup();

                                    lock (_SyncLock)
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(request.CachePath));
                                    }
                                    // The stream is closed before Overwrite, so the file is
                                    // flushed and no longer held open when it is moved.
                                    outStream.Close();

                                    CommonUtils.Overwrite (processed_path, request.CachePath);
                                    
                                    request.TaskCompletionSource.TrySetResult(request.CachePath);
                                }
                                catch (Exception e)
                                {
                                    Logger.WriteLine(
                                        "failed applying blob filter {0}: {1}", request.Filter, e);
                                    request.TaskCompletionSource.TrySetException(e);

                                    // We made a half-created file.  Nuke it from orbit
                                    outStream.Close();
                                    File.Delete(processed_path);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors outside the filter step, such as creating the temp directory
                            // or opening the output file, are only logged here.
                            Logger.WriteLine(
                                "Fatal error performing transformation on downloaded blob: {0}", e);
                        }
                    });

                    try
                    {
                        await callback;
                    }
                    catch
                    {
                        // If awaiting the callback throws, the request gets the unfiltered local
                        // copy, and this pass stops. The next pass of the outer loop picks up the
                        // remaining requests.
                        request.TaskCompletionSource.TrySetResult(local_copy);
                        break;
                    }
                    // Marked only after its filter task has finished, so the snapshot loop does
                    // not serve it twice.
                    handled.Add(request);
                }
            }
        }

        /// <summary>
        /// Frees the download slot but leaves the hash's requests in _DownloadRequests without
        /// requeueing it. They wait until BlobSourcesAvailable puts the hash back, while the
        /// cleanup job checks whether objects referring to it should be deleted.
        /// </summary>
        private void NoSourceAvailable(MPendingBlobRequest blob_request)
        {
            var blobhash = blob_request.BlobHash;

            lock (_QueueLock)
            {
                _PendingDownloads.Remove(blobhash);
                _QueueEvent.Set();
            }

            _BlobSourceCleanupJob.CleanupBlob(blobhash);
        }

        /// <summary>
        /// Prefix that marks a blob source as an S3 object, recognised by HandleBlobDownload.
        /// </summary>
        private const string SS3_SCHEME = "str-s3";

        /// <summary>
        /// Downloads a signed S3 object into temp_path and updates the stored source's length from
        /// the downloaded file. A 403 Forbidden refreshes the credentials under _AwsLock and
        /// retries with a newly signed request. Any other non-success status, or a 403 when no
        /// credentials can be had, fails permanently.
        /// </summary>
        private async Task<string> HandleBlobDownload_S3(string source,
                                                         string temp_path,
                                                         string file_path)
        {
            var prefs = new AppPreferences();
            var awsInfo = await GetAwsCredentialsAsync(prefs);
            var request = WebRequestForAwsBlob(source, awsInfo);

            bool successfullyDownloaded = false;

            while (request != null)
            {
                try
                {
                    using (var response = await
                            _DownloadHttpClient
                            .SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // Non-success statuses go into PermanentHttpException together with any
                        // Retry-After date, so the 403 case below can tell them apart.
                        if (!response.IsSuccessStatusCode)
                            throw new PermanentHttpException(
                                response.StatusCode, response.Headers.RetryAfter == null ? null : response.Headers.RetryAfter.Date);

                        // A 4 MiB async buffer; the body is copied as a stream rather than read
                        // fully into memory.
                        using (var fileStream = new FileStream(
                            temp_path,
                            FileMode.Create,
                            FileAccess.Write,
                            FileShare.None,
                            /* bufferSize: */ 4 * 1024 * 1024,
                            /* useAsync */ true))
                        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            await stream.CopyToAsync(fileStream).ConfigureAwait(false);
                        }
                    }

                    successfullyDownloaded = true;
                    break;
                }
                catch (PermanentHttpException e)
                {
                    // Only 403 is retried here. Any other status propagates to PerformDownloadTask
                    // as a permanent failure.
                    if (e.Status != HttpStatusCode.Forbidden)
                        throw;

                    await _AwsLock.WaitAsync();
                    try
                    {
                        awsInfo = await GetAwsCredentialsAsync(prefs);

                        if (awsInfo != null)
                            request = WebRequestForAwsBlob(source, awsInfo);
                    }
                    finally
                    {
                        _AwsLock.Release();
                    }

                    // Without new credentials, the 403 is rethrown and the loop ends instead of
                    // retrying forever with the same request.
                    if (awsInfo == null)
                        throw;
                }
            }

            if (!successfullyDownloaded)
                throw new PermanentDownloadException(String.Format(
                    "unsupported source: {0}", source));

            // The stored source's length is updated from the file just written.
            await _SharedStorageContext.Locked(sc =>
                sc.Blob.UpdateBlobSourceLength(source, temp_path));

            return temp_path;
        }

        private async Task<string> HandleBlobDownload(MPendingBlobRequest request)
        {
            var blobSources = _SharedStorageContext.Locked(
                sc => sc.Blob.GetBlobSources(request.BlobHash)
                .OrderByDescending(x => x.Timestamp).ToList());

            foreach (var source in blobSources.Select(x => x.Source))
            if (source.StartsWith("file://"))
            {
                return await Task.Run(() => HandleBlobDownload_File(request, source));
            }
            foreach (var source in blobSources.Select(x => x.Source))
            if (source.StartsWith(SS3_SCHEME))
            {
                var local = LocalPathForTempBlob(request.BlobHash);

                return await HandleBlobDownload_S3(
                    source, local, request.CachePath);
            }

            foreach(var source in blobSources.Select(x => x.Source))
            {
                if(source.StartsWith("http"))
                {
                    return await HandleCloudBlobDownload(request, source);
                }
            }

            // No direct source worked, so the feed's restore settings are the last option.
            var feedState = _SharedStorageContext.Locked(
                sc => sc.GetObjectByKey<MFeedState>(request.Feed));

            if (feedState == null || feedState.RestoreTransferState == null)
            {
                string bucket;

                // Migrate old restore stuff to new restore stuff
                if(feedState != null && feedState.S3Bucket != null && feedState.S3AccessKey != null && feedState.S3Secret != null)
                {
                    var transfer = new S3RestoreTransferState();

                    bucket = transfer.S3Bucket = feedState.S3Bucket;
                    string key = transfer.S3AccessKey = feedState.S3AccessKey;
                    string secret = transfer.S3Secret = feedState.S3Secret;
                
                    string token = Guid.NewGuid().ToString("N");
                    var lower = token.ToLowerInvariant();
                
                    var s3restore = new S3CloudRestore(bucket, key, secret ,lower);

                    feedState.RestoreMimeType = S3CloudRestore.MIME_TYPE;
                    feedState.RestoreExpiration = feedState.S3Expiration;
                    feedState.RestoreTransferState = CloudRestore.PackTransferState(s3restore.PackedMembers());
                    feedState.S3Bucket = feedState.S3AccessKey = feedState.S3Secret = null;
                    _SharedStorageContext.Locked(sc =>
                    {
                        sc.DatabaseConnection.BeginTransaction();

                        sc.UpdateObjects<MFeedState>(
                            "ClientState=? WHERE Key=?",
                            (int)ClientState.Complete,
                            feedState.Key);

                        sc.DatabaseConnection.Commit();

                        sc.ClearCache<MFeedState>();
                    });
                }
                else
                {
                    // With neither restore state nor legacy S3 credentials, the download fails
                    // permanently.
                    throw new PermanentDownloadException("Restore Expiration");
                }
            }

                Logger.WriteLine("For s3 download {0} from {1}",
                                 CommonUtils.HashAsString(request.BlobHash),
                                 feedState.S3Bucket);

                // The restored file lands at the temp path and is returned, so SuccessfulDownload
                // applies filters to it like any other download.
                var final = LocalPathForTempBlob(request.BlobHash);

                try
                {
                    // A missing restore MIME type falls back to S3CloudRestore's MIME type.
                    string mimeType = feedState.RestoreMimeType == null ? S3CloudRestore.MIME_TYPE : feedState.RestoreMimeType;
                    var restore = CreateBackupRestore(feedState, mimeType);
                    if (restore == null)
                    {
                        throw new PermanentDownloadException("Restore Error");
                    }

                    await restore.DownloadFileAsync(
                        CommonUtils.HashAsString(request.BlobHash), final);

                    await CompleteHandleBlobDownloadFile(request, request.BlobHash, request.Velocity, request.CachePath);
                }
                catch (CloudStorage.NotFoundException)
                {
                    // A not-found response from cloud storage is turned into a permanent download
                    // failure.
                    throw new PermanentDownloadException("Cloud Restore 404");
                }
                catch
                {
                    // On any failure, a partly written temp file is deleted as best effort and the
                    // original exception is rethrown.
                    try
                    {
                        if (File.Exists(final))
                        {
                            Logger.WriteLine(
                                "For s3 download {0} from {1}, deleting cached file due to error",
                                CommonUtils.HashAsString(request.BlobHash), feedState.S3Bucket);
                            File.Delete(final);
                        }
                    }
                    catch
                    {
                        // We tried
                    }
                    throw;
                }
                return final;
        }

        /// <summary>
        /// Fetches AWS credentials and stores how far the local clock is ahead of their SignedAt
        /// time. For example, local time 1,000,500 ms against SignedAt 1,000,000 ms gives a delta
        /// of 500 ms, which signing then subtracts. Errors are logged, not thrown.
        /// </summary>
        private async Task GetAmazonCredentialsAsync()
        {
            try
            {
                var prefs = new AppPreferences();
                while (true)
                {
                    Logger.WriteLine("Getting new amazon credentials");
                    var awsInfo = await GetAwsCredentialsAsync(prefs);
                    if (awsInfo == null)
                        return;

                    var delta = JavaMilliTime.Now - awsInfo.SignedAt;
                    _AmazonTimeDelta = TimeSpan.FromMilliseconds(delta);
                    return;
                }
            }
            catch
            {
                Logger.WriteLine("Failure getting amazon credentials");
            }
        }

        private HttpRequestMessage WebRequestForAwsBlob(string source, YJAWSKey awsInfo)
        {
            var uri = new Uri(source);
            var bucket = uri.Fragment.Substring(1);
            var blob = uri.Segments[uri.Segments.Length - 1];

            var elvoraUri = "https://" + bucket + ".s3.amazonaws.com/blobs/" + blob;

            var req = new HttpRequestMessage(HttpMethod.Get, new Uri(elvoraUri));

            var secret = Encoding.UTF8.GetBytes(awsInfo.Secret);

            var hmac = new HMACSHA1(secret);

            // Local time corrected by _AmazonTimeDelta, so the Date header matches the clock of
            // the credentials' signer.
            var amazonTime = DateTime.UtcNow - _AmazonTimeDelta;
            // Formatted with the invariant culture, so day and month names stay in English
            // whatever the device locale.
            String timeStamp = String.Format("{0}{1}",
                amazonTime.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture), "GMT");

            // The security token must appear both here and as a request header, with the same
            // value.
            String canonicalizedAmzHeaders =
                String.Format("x-amz-security-token:{0}\n", awsInfo.SessionToken);
            String canonicalizedResource = "/" + bucket + "/blobs/" + blob;

            // For a GET, the Content-MD5 and Content-Type lines are empty but must still be
            // present in the string to sign.
            var signString = String.Format(
                "{0}\n{1}\n{2}\n{3}\n{4}{5}",
                "GET", // method
                "", // contentMd5
                "", // contentType
                timeStamp,
                canonicalizedAmzHeaders,
                canonicalizedResource);

            var signBytes = hmac.ComputeHash(
                Encoding.UTF8.GetBytes(signString));
            var hashString =
                String.Format(
                    "AWS {0}:{1}",
                    awsInfo.AccessKey,
                    Convert.ToBase64String(signBytes));

            // The same timeStamp and token used in the signature are sent; any difference would
            // make the signature invalid.
            req.Headers.TryAddWithoutValidation("Date", timeStamp);
            req.Headers.Add("x-amz-security-token", awsInfo.SessionToken);
            req.Headers.TryAddWithoutValidation("Authorization", hashString);

            return req;
        }

        /// <summary>
        /// Puts back, at the front of the queue, each listed hash that has waiting requests but is
        /// neither queued nor downloading, such as hashes parked by NoSourceAvailable. Hashes
        /// nobody is waiting for are ignored.
        /// </summary>
        public void BlobSourcesAvailable(IEnumerable<byte[]> hashes)
        {
            lock (_QueueLock)
            {
                foreach (var hash in hashes)
                {
                    if (_DownloadRequests.ContainsKey(hash) &&
                        !_ToDownload.Contains(hash) &&
                        !_PendingDownloads.Contains(hash))
                    {
                        _ToDownload.InsertFirst(hash); 
                    }
                }
                _QueueEvent.Set();
            }
        }

        /// <summary>
        /// Returns at once when the path is in _KnownBlobs or already exists on disk. Otherwise the
        /// request is added to the hash's waiters, and the hash is queued unless it is already
        /// downloading. The token cancels the returned task directly, and RunProcessor also drops
        /// cancelled requests before starting a download.
        /// </summary>
        public Task<string> PathForHashAsync(string feed, byte[] blobHash, BlobFilter filter, bool frontOfQueue, CancellationToken cancelToken, params object[] p)
        {
            TaskCompletionSource<string> task = new TaskCompletionSource<string>();
            
            // A token equal to CancellationToken.None can never be cancelled, so nothing is
            // registered for it.
            if (cancelToken != CancellationToken.None)
            {
                cancelToken.Register(() => { task.TrySetCanceled(); });
            }

            // Computed first, so invalid filter parameters throw before anything is queued.
            var myPath = LocalPathForBlob(blobHash, filter, p);

            bool blobInCache = false;

            lock (_KnownBlobs)
            {
                blobInCache = _KnownBlobs.ContainsKey(myPath);
            }

            var ct = new CancellationTokenSource();

            if (blobInCache)
            {
                task.TrySetResult(myPath);
                return task.Task.ContinueWith(t => Propagate(t, ct), ct.Token);
            }

            if (File.Exists(myPath))
            {
                task.TrySetResult(myPath);
                return task.Task.ContinueWith(t => Propagate(t, ct), ct.Token);
            }

            // The first owned identity from messaging storage is recorded as the requester.
            var pbr = new MPendingBlobRequest()
                                {
                                    Type = MPendingBlobRequest.RequestType.Download,
                                    BlobHash = blobHash,
                                    Requester = _SharedStorageContext.Locked( sc => sc.Messaging.OwnedIdentities.FirstOrDefault() ),
                                    Filter = filter,
                                    FilterParameters = p,
                                    AtFront = frontOfQueue,
                                    Feed = feed,
                                    TaskCompletionSource = task,
                                    CancellationToken = cancelToken
                                };

            lock (_QueueLock)
            {
                if (!_DownloadRequests.ContainsKey(blobHash))
                {
                    _DownloadRequests[blobHash] = new List<MPendingBlobRequest>();
                }
                _DownloadRequests[blobHash].Add(pbr);

                // For a hash already downloading, the new request only joins the list, and
                // SuccessfulDownload's snapshot loop serves it.
                if (!_PendingDownloads.Contains(blobHash))
                {
                    // A front-of-queue request moves an already queued hash to the front; any
                    // other request appends the hash only if it is not already queued.
                    if (frontOfQueue)
                    {
                        _ToDownload.Remove(blobHash);
                        _ToDownload.InsertFirst(blobHash);
                    }
                    else if (!_ToDownload.Contains(blobHash))
                    {
                        _ToDownload.Add(blobHash);
                    }
                }
                _QueueEvent.Set();
            }

            return task.Task.ContinueWith(t => Propagate(t, ct), ct.Token);
        }

        /// <summary>
        /// At the UiHidden trim level or above, empties the known-path cache and the storage
        /// context's caches. The next lookups go back to the file system and database.
        /// </summary>
        public void OnTrimMemory(int level)
        {
            if(level >= (int)Android.Content.TrimMemory.UiHidden)
            {
                lock (_KnownBlobs)
                {
                    _KnownBlobs.Clear();
                }
                _SharedStorageContext.Locked(sc => sc.ClearCache());
            }
        }
    }

}
