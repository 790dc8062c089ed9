/*
 * Keeps blobs as local files named by the MD5 hash of their bytes, and moves them to and from the
 * network. On the download side, a caller asks for a hash's path. If the file is known or present,
 * the path comes back at once. Otherwise a request is stored under the hash and the hash is
 * queued, and the loop started by Start runs up to four downloads at a time. Each outcome handler
 * then completes every request waiting on that hash, applies image filters and clears the queue
 * state. On the upload side, requests go to the message sender, and PerformUploadTask gets a
 * ticket, PUTs the file, verifies it and reports through per-hash progress objects. _QueueLock
 * guards the shared queues, and _QueueEvent wakes the loop after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lucene.Net.Util.Cache;
using System.Security.Cryptography;
using System.IO;
using Core.Model;
using System.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.Http;
using Core.Util;
using System.Net.Http;
using Core.Messaging;
using Gartevia;
using Newtonsoft.Json.Linq;

namespace Core
{
    public class GarteviaBlobProcessor
    {
        /// <summary>
        /// Category value that makes the upload handlers send inline; feed uploads also need a feed
        /// key for that, direct uploads do not.
        /// </summary>
        public static string THUMBNAIL_CATEGORY = "thumbnails";

        /// <summary>
        /// Result of an upload; HandleBlobUpload fills BlobLinkString from the upload ticket's
        /// link.
        /// </summary>
        public class BlobUploadRecord {
            public string BlobLinkString = null;
            public byte[] DecryptedHash = null;
        }

        /// <summary>
        /// The 4 MB in the message is the same figure SaveAndHashBlobAsync passes as its read
        /// limit.
        /// </summary>
        public class FileTooLargeException : Exception
        {
            public FileTooLargeException(long length)
                : base(String.Format("File must be less that 4 MB.  It was {0}", length))
            {

            }
        }

        /// <summary>
        /// Pass-through stream that forwards every call to innerStream and keeps running totals of
        /// bytes read and written.
        /// </summary>
        public class CountingStream : Stream {
            private Stream innerStream;
            public long BytesWritten { get; private set; }
            public long BytesRead { get; private set; }

            public override bool CanRead { get { return innerStream.CanRead; } }

            public override bool CanSeek { get { return innerStream.CanSeek; } }

            public override bool CanWrite { get { return innerStream.CanWrite; } }

            public override void Flush() { innerStream.Flush(); }

            public override long Length { get { return innerStream.Length; }
            }

            public override long Position
            {
                get { return innerStream.Position; }
                set { innerStream.Position = value; }
            }

            /// <summary>
            /// Adds the count actually returned, not the count asked for: a read that asks for 4096
            /// bytes and gets 100 adds 100, and a read at the end adds 0. The lock keeps increments
            /// from concurrent callers from being lost.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                var read = innerStream.Read(buffer, offset, count);
                lock (this) {
                    BytesRead += read;
                }
                return read;
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                return innerStream.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                innerStream.SetLength(value);
            }

            /// <summary>
            /// Counts only after the inner write returns, so a write that throws adds nothing.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                innerStream.Write(buffer, offset, count);
                lock (this) {
                    BytesWritten += count;
                }
            }

            /// <summary>
            /// Disposing the wrapper also disposes the wrapped stream, so the wrapper owns it.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
              innerStream.Dispose();
              base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Waits on a queue of hashes and stops once Stop has cancelled its source.
        /// </summary>
        private class BlobSourceCleanupJob
        {
            private readonly AsyncProducerConsumerCollection<byte[]> _BadBlobQueue;

            private readonly CancellationTokenSource _CancellationSource;

            public BlobSourceCleanupJob() {
                _BadBlobQueue = new AsyncProducerConsumerCollection<byte[]>();
                _CancellationSource = new CancellationTokenSource();
            }

            /// <summary>
            /// Being async void, Start returns to the caller at the first await, and the caller
            /// gets nothing to await or to observe errors through.
            /// </summary>
            public async void Start()
            {
                while (!_CancellationSource.IsCancellationRequested)
                {
                    // Take is not given the cancellation token, so after Stop the loop only ends
                    // once another item arrives.
                    var blobHash = await _BadBlobQueue.Take();

                    // Checked again after the wait, because Stop may have run while Take was
                    // pending.
                    if (_CancellationSource.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }

            public void Stop()
            {
                _CancellationSource.Cancel();
            }
        }

        /// <summary>
        /// Every request still waiting on a hash, keyed by hash. ByteArrayComparer is supplied so
        /// that arrays are matched by that comparer rather than by reference. The first request in
        /// a list drives the download, and the outcome handlers complete the whole list.
        /// </summary>
        private readonly Dictionary<byte[], List<PendingBlobDownloadRequest>> _DownloadRequests = new Dictionary<byte[], List<PendingBlobDownloadRequest>>(10, new ByteArrayComparer());
        /// <summary>
        /// Hashes whose download is running now. RunProcessor keeps their count below four before
        /// it dispatches more.
        /// </summary>
        private HashSet<byte[]> _PendingDownloads = new HashSet<byte[]>(new ByteArrayComparer());
        /// <summary>
        /// Paths taken as present without a disk check; PathForHashSourceConditionalAsync reads it
        /// under its own lock, and OnTrimMemory clears it.
        /// </summary>
        private readonly SimpleLruCache<string, bool> _KnownBlobs = new SimpleLruCache<string, bool>(50);
        /// <summary>
        /// Set once by Start; every later Start returns this same task.
        /// </summary>
        private Task _ProcessingTask;

        /// <summary>
        /// Static, so it is shared by all instances. It guards Start and Stop, DeleteAllBlobs and
        /// directory creation during filtering.
        /// </summary>
        private readonly static object _SyncLock = new object();
        /// <summary>
        /// Guards _ToDownload, _DownloadRequests and _PendingDownloads together, and the state
        /// change in Stop.
        /// </summary>
        private readonly object _QueueLock = new object();
        /// <summary>
        /// Producers Set this after changing the queues; RunProcessor waits on it and then Resets
        /// it.
        /// </summary>
        private readonly AsyncManualResetEvent _QueueEvent = new AsyncManualResetEvent();
        /// <summary>
        /// Ordered hashes waiting for a download slot; callers that want priority insert at the
        /// front.
        /// </summary>
        private readonly DownloadList _ToDownload;
        private readonly GarteviaClient _GarteviaClient;
        private WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> _MsgClient;

        private readonly SemaphoreSlim _AwsLock = new SemaphoreSlim(1, 1);

        private enum ProcessorState
        {
            Running,
            Cancelled,
        }

        /// <summary>
        /// Stop sets Cancelled; RunProcessor checks it both outside and inside the queue lock.
        /// </summary>
        private ProcessorState _ProcessorState;

        // Backoff timer to use for network requests retry across all tasks
        private readonly ExponentialBackoff _Backoff = Pipeline.CreateNetworkBackoff();

        /// <summary>
        /// Raised with Interlocked by each temporary download failure; past three, every further
        /// failure waits on the shared backoff first.
        /// </summary>
        private int _ConsecutiveFailures;
        /// <summary>
        /// One progress object per hash being uploaded. Success and permanent failure remove it; a
        /// temporary failure keeps it, so a retry reports through the same object.
        /// </summary>
        private Dictionary<byte[], Progress<BlobProgress>> _UploadProgress = new Dictionary<byte[], Progress<BlobProgress>>(new ByteArrayComparer());
        private string _MyAccount = null;
        private Aes _Cipher;

        public delegate void UploadStatusDelegate();
        /// <summary>
        /// Starting with empty delegates lets these be invoked without a null check.
        /// </summary>
        UploadStatusDelegate StartedUpload = delegate { };
        UploadStatusDelegate FinishedUpload = delegate { };

        public delegate void DownloadStatusDelegate();
        DownloadStatusDelegate StartedDownload = delegate { };
        DownloadStatusDelegate FinishedDownload = delegate { };

        private TimeSpan _AmazonTimeDelta = TimeSpan.FromMilliseconds(0);

        private BlobSourceCleanupJob _BlobSourceCleanupJob = null;
        /// <summary>
        /// Only sets up state and an AES cipher with a 128-bit key, CBC mode and PKCS7 padding. No
        /// downloads are dispatched until Start runs.
        /// </summary>
        public GarteviaBlobProcessor(GarteviaClient client)
        {
            _GarteviaClient = client;
            _ToDownload = new DownloadList();

            _Cipher = Aes.Create();
            _Cipher.KeySize = 128;
            _Cipher.Mode = CipherMode.CBC;
            _Cipher.Padding = PaddingMode.PKCS7;
        }

        /// <summary>
        /// Removes the whole blob tree, recursively, under the static lock so it cannot interleave
        /// with Start creating the directory.
        /// </summary>
        public static void DeleteAllBlobs()
        {
            lock(_SyncLock) {
                if (Directory.Exists(BlobsPath)) {
                    Directory.Delete(BlobsPath, true);
                }
            }
        }

        /// <summary>
        /// Get-or-add: repeated calls with equal hashes return the same progress object. It locks
        /// the dictionary itself, as the other upload-progress methods do.
        /// </summary>
        public Progress<BlobProgress> RegisterUploadProgress(byte[] hash)
        {
            lock (_UploadProgress)
            {
                if (!_UploadProgress.ContainsKey(hash))
                {
                    _UploadProgress.Add(hash, new Progress<BlobProgress>());
                }
                return _UploadProgress[hash];
            }
        }

        /// <summary>
        /// Idempotent under the static lock. It makes sure the blob directory exists, then starts
        /// the download loop and the cleanup job, and returns the loop's task.
        /// </summary>
        public Task Start()
        {
            lock(_SyncLock) {
                if (_ProcessingTask != null) {
                    return _ProcessingTask;
                }
                
                // Reached only on the first call, since later calls return above.
                _Backoff.Reset();

                bool blobsDirExists = Directory.Exists(BlobsPath);
                int createCount = 0;
                // Up to five attempts, 20 ms apart: createCount is 0 through 4 on the tries, and
                // the check 5 < 5 then ends the loop. If all five fail, Start throws.
                while(!blobsDirExists && createCount++ < 5) {
                    try {
                        Directory.CreateDirectory(BlobsPath);
                        blobsDirExists = true;
                    } catch(Exception e) {
                        Logger.WriteLine("Failed to create blob directory! {0}", e);
                        Thread.Sleep(20);
                    }
                }

                if(!blobsDirExists) {
                    throw new System.InvalidProgramException("Failed to create blob directory, not running blob processor!");
                }

                // Set before Task.Run so the loop sees Running on its first check.
                _ProcessorState = ProcessorState.Running;
                _ProcessingTask = Task.Run(() => RunProcessor());

                _BlobSourceCleanupJob = new BlobSourceCleanupJob();
                _BlobSourceCleanupJob.Start();

                return _ProcessingTask;
            }
        }

        /// <summary>
        /// Start must have run first, since it creates the cleanup job used here. Setting the event
        /// wakes a waiting loop so it sees Cancelled. Stop leaves _ProcessingTask set, so a Start
        /// after this returns that same task.
        /// </summary>
        public void Stop()
        {
            lock (_SyncLock) {
                _ProcessorState = ProcessorState.Cancelled;
                lock (_QueueLock) {
                    _QueueEvent.Set();
                }

                _BlobSourceCleanupJob.Stop();
            }
        }


        /// <summary>
        /// Main download loop. It connects the message client first, then repeats: wait until there
        /// is work and a free slot, move queued hashes into the running set, and dispatch their
        /// downloads outside the lock.
        /// </summary>
        private async Task RunProcessor()
        {
            // Get a ws_rpc client to use for all blob connections
            // Connecting first avoids a herd stampede when we use it
            _MsgClient = await _GarteviaClient.MsgClient;
            // The account is fetched once per run and kept for the processor's use.
            _MyAccount = (await _GarteviaClient.GetAccountClusterAsync()).Account;

            // Tracks whether this loop holds an interest count on the message client, so each
            // IncrementInterest is matched by one DecrementInterest.
            var active_downloads = false;
            var to_dispatch = new List<Action>();

            while (_ProcessorState != ProcessorState.Cancelled)
            {
                // Wait if we're not good to fire off new downloads, either because there's no downloads to do OR because we have too many downloads in progress
                while (true)
                {
                    // Leaves the wait when the state is no longer Running, or when work is queued
                    // and fewer than four downloads run. For example, ten queued hashes with four
                    // running keeps waiting; with three running it leaves.
                    lock (_QueueLock)
                    {
                        if (_ProcessorState != ProcessorState.Running || (_ToDownload.Count > 0 && _PendingDownloads.Count < 4))
                        {
                            break;
                        }
                    }

                    // Once nothing is queued or running, the loop gives up its interest in the
                    // connection, once, until new work arrives.
                    if (active_downloads && _ToDownload.Count == 0 && _PendingDownloads.Count == 0) {
                        active_downloads = false;
                        _MsgClient.DecrementInterest();
                    }

                    // Reset after waking so the next wait blocks until a producer Sets again; the
                    // condition above is re-checked on each pass.
                    await _QueueEvent.WaitAsync();
                    _QueueEvent.Reset();
                }

                // Interest is raised before any download is dispatched, and only once per busy
                // period.
                if(!active_downloads) {
                    active_downloads = true;
                    _MsgClient.IncrementInterest();
                }

                lock (_QueueLock)
                {
                    // Checked again under the lock, because Stop may have run after the wait
                    // ended.
                    if (_ProcessorState == ProcessorState.Cancelled)
                    {
                        break;
                    }

                    // Fills free slots from the front of the queue. For each hash it drops
                    // requests whose token is cancelled, completing them as cancelled. If none
                    // remain, the hash is forgotten; otherwise the hash is marked running and its
                    // first remaining request is scheduled. Example: with two running and five
                    // queued, two hashes are taken.
                    while (_ToDownload.Count > 0 && _PendingDownloads.Count < 4)
                    {
                        var blob_hash = _ToDownload.First;
                        _ToDownload.RemoveFirst();

                        // Relies on every queued hash having an entry here; the indexer throws if
                        // it does not.
                        var requests = _DownloadRequests[blob_hash];
                        // Iterates a copy so that removing from the live list during the loop is
                        // allowed.
                        foreach (PendingBlobDownloadRequest condemned in requests.ToList())
                        {
                            if (condemned.CancellationToken.IsCancellationRequested)
                            {
                                requests.Remove(condemned);
                                condemned.TaskCompletionSource.TrySetCanceled();
                            }
                        }

                        if (requests.Count == 0)
                        {
                            _DownloadRequests.Remove(blob_hash);
                            continue;
                        }

                        _PendingDownloads.Add(blob_hash);
                        // Only this request drives the transfer; the others on the same hash are
                        // completed by whichever outcome handler runs.
                        var request = requests[0];
                        // Work is collected under the lock and started after it is released.
                        // PerformDownloadTask returns a task that the loop does not await, so the
                        // loop goes straight on.
                        to_dispatch.Add(() => { PerformDownloadTask(request); });
                    }
                }

                foreach (var action in to_dispatch)
                {
                    action();
                }
                
                to_dispatch.Clear();
            } 
        }

        /// <summary>
        /// Runs one download and sends it to one outcome. A missing source goes to
        /// NoSourceAvailable, a GarteviaException to permanent failure, and any other exception to
        /// temporary failure; success then completes the waiting requests.
        /// MissingBlobSourceException is caught first, so it takes its own path whatever its base
        /// type.
        /// </summary>
        private async Task PerformDownloadTask(PendingBlobDownloadRequest blob_request)
        {
            string local_copy = null;
            Task failure = null;
            Logger.WriteLine("attempt download: {0}\n{1}", Util.Encode.Base64(blob_request.BlobHash), new System.Diagnostics.StackTrace());
            try
            {
                local_copy = await HandleBlobDownload(blob_request);
            }
            catch (MissingBlobSourceException e)
            {
                Logger.WriteLine("No blob source: {0}", e.Message);
                NoSourceAvailable(blob_request);
            }
            catch (GarteviaException e)
            {
                failure = PermanentDownloadFailure(blob_request, e);
            }
            catch (Exception e)
            {
                failure = TemporaryDownloadFailure(blob_request, e);
            }

            if (failure != null)
            {
                await failure;
            }

            if (local_copy != null)
            {
                await SuccessfulDownload(blob_request, local_copy);
            }
        }

        /// <summary>
        /// Hands a storage action to the message processor that deletes every object referring to
        /// the hash. It then fails every waiting request with the same exception and forgets the
        /// hash.
        /// </summary>
        private async Task PermanentDownloadFailure(PendingBlobDownloadRequest blob_request, Exception e)
        {
            Logger.WriteLine("Permanent failure downloading blob {0}", e.Message);

            var blobHash = blob_request.BlobHash;

            // Mark object as having failed blob transfer
            _GarteviaClient.MessageProcessor.ProcessAction(delegate (YeouijuStorageContext storage, Task commit)
            {
                // Assumes the storage context is an AppModel.AppStorageContext.
                var badObjects = ((AppModel.AppStorageContext)storage).App.GetObjWithBadBlob(blobHash);

                foreach (var obj in badObjects)
                {
                    Logger.WriteLine("Removing dead obj[{0}] with hash {1}", obj.Type, CommonUtils.HashAsString(blobHash));
                    storage.DeleteObject(obj, typeof(DbObj));
                }
            });

            // Clear out all other requests waiting for this same download
            var handled = new HashSet<PendingBlobDownloadRequest>();
            // Takes a snapshot of not-yet-failed requests under the lock and fails them outside
            // it. This repeats until a pass finds none, so requests added meanwhile are failed
            // too. Only then is the hash removed from all three structures and the loop woken.
            while (true)
            {
                List<PendingBlobDownloadRequest> new_problems;
                lock (_QueueLock)
                {
                    new_problems = _DownloadRequests[blob_request.BlobHash].Where(x => !handled.Contains(x)).ToList();
                    if (new_problems.Count == 0)
                    {
                        _ToDownload.Remove(blob_request.BlobHash);
                        _DownloadRequests.Remove(blob_request.BlobHash);
                        _PendingDownloads.Remove(blob_request.BlobHash);

                        // Wake up the processing task
                        _QueueEvent.Set();
                        break;
                    }
                }

                foreach (var problem in new_problems)
                {
                    handled.Add(problem);
                    // TrySetException leaves a request that was already cancelled or completed as
                    // it was.
                    problem.TaskCompletionSource.TrySetException(e);
                }
            }
        }

        /// <summary>
        /// Keeps every request registered and only moves the hash from the running set to the back
        /// of the queue, so other hashes get a turn first.
        /// </summary>
        private async Task TemporaryDownloadFailure(PendingBlobDownloadRequest blob_request, Exception e)
        {
            Logger.WriteLine("Temporary failure downloading blob: {0}", e.Message);

            // Not a hard failure, push to back of queue and try again after sufficient failures
            if (Interlocked.Add(ref _ConsecutiveFailures, 1) > 3) {
                await _Backoff.DelayAsync();
            }

            lock (_QueueLock)
            {
                _PendingDownloads.Remove(blob_request.BlobHash);
                _ToDownload.InsertLast(blob_request.BlobHash);
                _QueueEvent.Set();
            }
        }

        /// <summary>
        /// Removes the hash's progress object under the lock, then reports completion at 1.0
        /// outside it. Progress&lt;T&gt; posts each report to the context it captured when it was
        /// made.
        /// </summary>
        private void SuccessfulUpload(PendingBlobUploadRequest request, BlobUploadRecord remote)
        {
            // Mark as complete
            Progress<BlobProgress> progress = null;
            lock (_UploadProgress) {
                if (_UploadProgress.TryGetValue(request.BlobHash, out progress)) {
                    _UploadProgress.Remove(request.BlobHash);
                }
            }

            if (progress != null) {
                progress.Report(new BlobProgress {
                    Progress = 1f,
                    Hash = request.BlobHash,
                    Complete = true,
                });
            }
        }

        /// <summary>
        /// Keeps the progress object and reports 0 and not complete, so watchers reset while a
        /// retry can still report through the same object.
        /// </summary>
        private void TemporaryUploadFailure(PendingBlobUploadRequest request, Exception e)
        {
            Logger.WriteLine("Temporary upload failure: {0}", e.Message);

            Progress<BlobProgress> progress = null;
            lock (_UploadProgress) {
                _UploadProgress.TryGetValue(request.BlobHash, out progress);
            }

            if (progress != null) {
                progress.Report(new BlobProgress {
                    Progress = 0f,
                    Hash = request.BlobHash,
                    Complete = false,
                });
            }
        }

        /// <summary>
        /// Reports the same 0 and not complete as a temporary failure; the difference is that the
        /// entry is removed, so a later RegisterUploadProgress makes a new one.
        /// </summary>
        private void PermanentUploadFailure(PendingBlobUploadRequest request, Exception e)
        {
            Logger.WriteLine("Permanent upload failure: {0}", e.Message);

            Progress<BlobProgress> progress = null;
            lock (_UploadProgress) {
                if (_UploadProgress.TryGetValue(request.BlobHash, out progress)) {
                    _UploadProgress.Remove(request.BlobHash);
                }
            }
                
            if (progress != null) {
                progress.Report(new BlobProgress {
                    Progress = 0f,
                    Hash = request.BlobHash,
                    Complete = false,
                });
            }
        }

        /*
         * This runs in a blob processing thread
         * */
        public async Task<BlobUploadRecord> PerformUploadTask(PendingBlobUploadRequest blob_request)
        {
            // Only a GarteviaException with IsPermanent set counts as permanent. Any other
            // exception, including a non-permanent GarteviaException, goes to the temporary path.
            // Both paths rethrow with the original stack.
            try
            {
                var remote = await HandleBlobUpload(blob_request);
                SuccessfulUpload(blob_request, remote);
                return remote;
            }
            catch (GarteviaException e) when (e.IsPermanent)
            {
                PermanentUploadFailure(blob_request, e);
                throw;
            }
            catch (Exception e)
            {
                TemporaryUploadFailure(blob_request, e);
                throw;
            }
        }

        /// <summary>
        /// Route on the local HTTP service. With longEdge 512 the last part is "LongEdge/512/"
        /// followed by the hash string; without it, just the hash string. The enum is concatenated
        /// by name.
        /// </summary>
        public static string LocalHttpUrlForBlob(byte[] blobHash, int? longEdge = null) {
            return string.Format(LocalHttpService.RoutedUrlFormat, LocalHttpService.BlobServiceToken, "GetBlob", (longEdge != null ? (BlobFilter.LongEdge + "/" + longEdge + "/") : string.Empty) + CommonUtils.HashAsString(blobHash));
        }

        /// <summary>
        /// File URI of the local path, filtered by long edge when one is given. When webKitSafe is
        /// set and the blob was loaded recently, FetchBlobCount is appended as a query, so the URI
        /// text changes whenever that count changes.
        /// </summary>
        public static Uri LocalUrlForBlob(byte[] blobHash, int? longEdge, bool webKitSafe) {
            bool fresh = false;
            if (webKitSafe) {
                fresh = AppSupport.Shared.IsBlobRecentlyLoaded(blobHash);
            }
            var blobPath = LocalPathForBlobWithQuery(blobHash, longEdge == null ? BlobFilter.None : BlobFilter.LongEdge, fresh ? AppSupport.FetchBlobCount.ToString() : null, longEdge);
            return new Uri(string.Format("{0}{1}", "file://", blobPath));
        }

        /// <summary>
        /// Turns a blob link back into hash bytes. Null gives null. A hosted link yields the text
        /// after its last '#', and a gartevia link yields the last path segment, both
        /// Base64-decoded. Any other scheme throws ArgumentException, and text that is not a URI
        /// already throws in the Uri constructor.
        /// </summary>
        public static byte[] HashForGarteviaUrl(string blobLinkString)
        {
            if (blobLinkString == null)
            {
                return null;
            }

            var blobUri = new Uri(blobLinkString);
            if (blobUri.Scheme == "hosted") {
                var colonSplit = blobLinkString.Split('#');
                var hash = colonSplit[colonSplit.Length - 1];
                return CommonUtils.FromBase64String(hash);
            } else if (blobUri.Scheme == "gartevia") {
                var path = blobUri.AbsolutePath;
                var split = path.Split('/');
                var filenameSplit = split[split.Length - 1];
                // In gartevia links the padding '=' arrives percent-encoded as %3D and must be
                // restored before Base64 decoding.
                filenameSplit = filenameSplit.Replace("%3D", "=");
                return CommonUtils.FromBase64String(filenameSplit);
            } else {
                throw new ArgumentException("wrong scheme for ld url " + blobLinkString);
            }
        }

        /// <summary>
        /// The hash a blob of the stream's bytes is stored under (MD5 of the whole stream, read
        /// from its start).
        /// </summary>
        public static byte[] HashForStream(Stream stream)
        {
            // A stream that cannot seek is hashed from its current position, not from its start.
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);
            using (var md5 = MD5.Create())
                return md5.ComputeHash(stream);
        }

        /// <summary>
        /// The blob's local file through the filter, fetched or made when it is not there yet.
        /// </summary>
        public static Task<string> LocalPathForBlobAsync(byte[] blobHash, BlobFilter filter, params object[] p)
        {
            // Goes through the shared pipeline's processor, at the front of the queue and with no
            // cancellation. Because PathForHashAsync does not fail on a missing source, the
            // request then waits until BlobSourcesAvailable queues its hash again.
            return Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, blobHash, filter, true, CancellationToken.None, p);
        }

        public static string LocalPathForBlob(byte[] blobHash, BlobFilter filter = BlobFilter.None, params object[] p)
        {
            return LocalPathForBlobWithQuery(blobHash, filter, null, p);
        }

        /// <summary>
        /// Builds the blob's path under BlobsPath. A hash string shorter than two characters gives
        /// "badpath.dat". Unfiltered, the path is BlobsPath/ab/abcd…, where ab is the first two
        /// characters, with no extension. Filtered by LongEdge with 512, it is
        /// BlobsPath/LongEdge/512/ab/abcd….dat. A query is appended after '?'.
        /// </summary>
        private static string LocalPathForBlobWithQuery(byte[] blobHash, BlobFilter filter, string query, params object[] p)
        {
            string blobHashString = CommonUtils.HashAsString(blobHash);
            if(blobHashString.Length < 2) {
                Logger.WriteLine("Invalid blob hash {0}", blobHashString);
                return "badpath.dat"; // Possibly being shut down, other inputs valid ?
            }
            StringBuilder builder = new StringBuilder(GarteviaBlobProcessor.BlobsPath).Append("/");
            if (filter == BlobFilter.None)
            {
                builder.Append(blobHashString.Substring(0, 2)).Append("/").Append(blobHashString);
            }
            else
            {
                builder.Append(filter);
                // Each parameter becomes one directory level via ToString, in the order given, so
                // different parameters give different files.
                foreach (var parameter in p)
                {
                    var paramString = parameter.ToString();

                    builder.Append("/");

                    builder.Append(paramString);
                }

                builder.Append("/");
                builder.Append(blobHashString.Substring(0, 2));
                builder.Append("/");
                builder.Append(blobHashString);
                builder.Append(".dat");
            }

            if (query != null)
            {
                builder.Append("?").Append(query);
            }

            return builder.ToString();
        }

        /// <summary>
        /// One temporary path per hash, under the external tmp directory, named as the hash string
        /// with .dat.
        /// </summary>
        private static string LocalPathForTempBlob(byte[] blobHash)
        {
            string blobHashString = CommonUtils.HashAsString(blobHash);

            return string.Format("{0}/tmp/{1}.dat", PlatformUtils.AppDataDirectoryExternalTmp, blobHashString);
        }

        /// <summary>
        /// Recomputed on each read from the platform cache directory.
        /// </summary>
        public static string BlobsPath {
            get {
                return Path.Combine(PlatformUtils.AppDataDirectoryExternalCache, "blobs");
            }
        }

        /// <summary>
        /// Ensure that the blob is in local storage, and queue for upload on our messaging connection
        /// It's assumed the caller takes responsibility for making sure it is accessible by the intended recipients
        /// </summary>
        /// <param name="blobStream">Blob stream.</param>
        /// <param name="mimeType">Mime type.</param>
        /// <param name="cancelToken">Cancel token.</param>
        public async Task<BlobUploadRecord> EnsureBlob(Stream blobStream, string mimeType, CancellationToken cancelToken = default(CancellationToken))
        {
            // Saves the stream locally and hashes it, then queues an upload with no feed or
            // category, so the handler does not send it inline.
            var blobHash = AppSupport.Shared.SaveAndHashBlob(blobStream);
            return await EnsureBlobInFeed(blobHash, mimeType, null, null, null, false, cancelToken);
        }

        /// <summary>
        /// Returns two layers of tasks. The outer one completes once the upload is scheduled; the
        /// inner one completes when the handler sets the completion source. A null hash throws
        /// before anything is scheduled.
        /// </summary>
        public async Task<Task<BlobUploadRecord>> EnsureBlobQueuedInFeed(byte[] blobHash, string mimeType, string feedKey, string pushType, string category, bool noBackup, CancellationToken cancelToken = default(CancellationToken))
        {
            if (blobHash == null)
            {
                throw new ArgumentNullException("blobHash");
            }

            var task = new TaskCompletionSource<BlobUploadRecord>();
            var request = new PendingFeedBlobUploadRequest
            {
                BlobHash = blobHash,
                Feed = feedKey,
                MimeType = mimeType,
                Category = category,
                PushType = pushType,
                NoBackup = noBackup,
                TaskCompletionSource = task,
                CancellationToken = cancelToken,
            };

            // we want to inline thumbnails so that we have one message send transaction instead of two for every feed item, to save battery life
            await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new BlobUploadHandler { Request = request, Inline = (category == GarteviaBlobProcessor.THUMBNAIL_CATEGORY) && (feedKey != null) });

            return task.Task;
        }

        /// <summary>
        /// Awaits both layers, so the record arrives only after the upload itself finishes.
        /// </summary>
        public async Task<BlobUploadRecord> EnsureBlobInFeed(byte[] blobHash, string mimeType, string feedKey, string pushType, string category, bool noBackup, CancellationToken cancelToken = default(CancellationToken)) {
            var task = await EnsureBlobQueuedInFeed(blobHash, mimeType, feedKey, pushType, category, noBackup, cancelToken);
            return await task;
        }

        /// <summary>
        /// Same as the feed form, but a thumbnail is inlined whether or not there is a feed.
        /// </summary>
        public async Task<Task<BlobUploadRecord>> EnsureBlobQueuedForDirect(byte[] blobHash, string mimeType, LDIdentity sender, List<LDIdentity> recipients, string feedKind, string pushType, string category, bool noBackup, CancellationToken cancelToken = default(CancellationToken))
        {
            if (blobHash == null)
            {
                throw new ArgumentNullException("blobHash");
            }

            var task = new TaskCompletionSource<BlobUploadRecord>();
            var request = new PendingDirectBlobUploadRequest
            {
                BlobHash = blobHash,
                Sender = sender,
                Recipients = recipients,
                FeedKind = feedKind,
                MimeType = mimeType,
                Category = category,
                PushType = pushType,
                NoBackup = noBackup,
                TaskCompletionSource = task,
                CancellationToken = cancelToken,
            };
            await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new DirectBlobUploadHandler { Request = request, Inline = (category == GarteviaBlobProcessor.THUMBNAIL_CATEGORY) });
            return task.Task;
        }

        /// <summary>
        /// Body of the continuations returned by PathForHashSourceConditionalAsync. A faulted task
        /// rethrows its first inner exception. A cancelled task cancels ct and throws on its token,
        /// which ends the continuation as cancelled. Otherwise it returns the path.
        /// </summary>
        private static string Propagate(Task<string> t, CancellationTokenSource ct) {
            if (t.Exception != null)
                throw t.Exception.InnerException;
            if (t.IsCanceled) {
                ct.Cancel();
                ct.Token.ThrowIfCancellationRequested();
            }
            return t.Result;
        }

        /// <summary>
        /// Built on first use; it matches a whole string of letters, digits, '-' and '.' only.
        /// </summary>
        private static Lazy<Regex> ALPHA_NUMERIC = new Lazy<Regex>(() => new Regex("^[-.a-zA-Z0-9]+$"));

        /// <summary>
        /// Exact, case-sensitive match, so "IMAGE/PNG" gives "dat". Null and unknown types give
        /// "dat", and the empty string gives "jpg" along with image/jpeg.
        /// </summary>
        public static string ExtensionForMimeType(string mimeType) {
            if (mimeType == null) {
                return "dat";
            } else switch (mimeType) {
                    case "":
                    case "image/jpeg":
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
                    case "video/mp4":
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
        /// Blocks on the async version and unwraps the AggregateException to its first inner
        /// exception, so callers see the same exception types as from the async form.
        /// </summary>
        public byte[] SaveAndHashBlob(Stream blob, bool ignoreSizeLimitBecauseIamNotUploadingToOmletService = false) {
            try {
                return SaveAndHashBlobAsync(blob, ignoreSizeLimitBecauseIamNotUploadingToOmletService).Result;
            } catch (AggregateException e) {
                throw e.InnerExceptions[0];
            }
        }

        /*
         * Reads a blob stream and saves it as a hash/filename pairing in public storage
         * */
        public async Task<byte[]> SaveAndHashBlobAsync(Stream blob, bool ignoreSizeLimitBecauseIamNotUploadingToOmletService = false) {
            // The temp path is named by a new Guid, so blobs saved at the same time never share it.
            var tempFile = await Task.Run(() => 
                GarteviaBlobProcessor.LocalPathForTempBlob(Guid.NewGuid().ToByteArray())).ConfigureAwait(false);
            // The temp and blob folders are made on first use, as the transform path makes them.
            Directory.CreateDirectory(Path.GetDirectoryName(tempFile));

            // Save this stream to a temp file
            byte[] hash = null;

            // The whole stream is read into memory, capped at 4 MB unless the flag lifts the cap;
            // the bytes are then hashed and written. FileShare.ReadWrite lets others open the temp
            // file meanwhile. On any error the temp file is deleted and the exception rethrown.
            using (var md5 = MD5.Create())
            using (var destinationStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                try {
                    // Read all of the stream into a buffer
                    var data = await StreamExtensions.ReadFullyAsync(blob, ignoreSizeLimitBecauseIamNotUploadingToOmletService ? (int?)null : 4*1024*1024).ConfigureAwait(false);

                    // Compute hash
                    hash = md5.ComputeHash(data, 0, data.Length);

                    // Copy data to destination
                    await destinationStream.WriteAsync(data, 0, data.Length, CancellationToken.None).ConfigureAwait(false);
                } catch(Exception e) {
                    Logger.WriteLine("Exception caught during blob write to futureBlobs, {0}", e);
                    File.Delete(tempFile);

                    throw;
                }
            }

            // Move temp blob to hash blob location, overwriting if existing, it's not a big deal if this fails, it just means we'll re-download when needed.
            try
            {
                // Moves the temp file to the hash's path, making its folder first. If anything
                // here fails, the temp file is deleted, with errors from that delete ignored, and
                // the exception is rethrown.
                var blobHandlePath = GarteviaBlobProcessor.LocalPathForBlob(hash);
                Directory.CreateDirectory(Path.GetDirectoryName(blobHandlePath));
                blobHandlePath = await Task.Run(() => 
                    CommonUtils.Overwrite(tempFile, blobHandlePath)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.WriteLine("Exception caught writing to futureBlobs, {0}", e); 
                try
                {
                    File.Delete(tempFile);
                }
                catch { }

                throw;
            }

            // MD5 of exactly the bytes read, so it equals HashForStream of the same bytes.
            return hash;
        }

        /// <summary>
        /// Asks the cluster for an upload ticket for the blob, puts the blob's file to the ticket's
        /// url with its headers (unless the service already holds it) and has the cluster verify
        /// the upload. The record carries the ticket's link to the blob.
        /// </summary>
        private async Task<BlobUploadRecord> HandleBlobUpload(PendingBlobUploadRequest request)
        {
            // The size sent is the local file's length, so the blob must already be saved under
            // its hash; FileInfo.Length throws FileNotFoundException otherwise.
            var client = await _GarteviaClient.MsgClient;
            var file = LocalPathForBlob(request.BlobHash);
            var ticket = (await client.Call<LDGetUploadTicketResponse>(new LDGetUploadTicketRequest
            {
                Metadata = new LDBlobMetadata { Hash = request.BlobHash, Size = new FileInfo(file).Length, MimeType = request.MimeType },
            })).BlobUploadTicket;
            if (!ticket.AlreadyUploaded)
            {
                using (var stream = File.OpenRead(file))
                {
                    var put = new HttpRequestMessage(HttpMethod.Put, ticket.UploadUrl) { Content = new StreamContent(stream) };
                    // Each ticket header is tried as a request header first. Ones
                    // HttpRequestHeaders rejects, such as content headers, go on the content
                    // instead. A null header map counts as empty.
                    foreach (var header in ticket.UploadHeaders ?? new Dictionary<string, string>())
                        if (!put.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            put.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    HttpResponseMessage response;
                    try
                    {
                        response = await StallableHttp.Client.SendAsync(put);
                    }
                    catch (HttpRequestException e)
                    {
                        // Transport errors become GarteviaNetworkException. A non-success status
                        // throws with the numeric code in its message.
                        throw new GarteviaNetworkException(e);
                    }
                    if (!response.IsSuccessStatusCode)
                        throw new UnkownServerException(String.Format("Blob upload to {0} answered {1}", ticket.UploadUrl, (int)response.StatusCode));
                }
                // Verification runs only when the file was PUT in this call; when the ticket says
                // it is already uploaded, both steps are skipped.
                await client.Call(new LDVerifyUploadCompletedRequest { BlobUploadTicket = ticket });
            }
            return new BlobUploadRecord { BlobLinkString = ticket.BlobLinkString };
        }

        private Dictionary<byte[], long> _InitialFailure = new Dictionary<byte[], long>(new ByteArrayComparer());
        private TaskPool _ResizePool = new TaskPool(1);

        /// <summary>
        /// Lookup only: null for a null hash or an unregistered one. Unlike RegisterUploadProgress,
        /// it never creates an entry.
        /// </summary>
        public Progress<BlobProgress> GetProgressForHash(byte[] blobHash)
        {
            if (blobHash == null)
            {
                return null;
            }

            lock (_UploadProgress)
            {
                Progress<BlobProgress> progress = null;
                _UploadProgress.TryGetValue(blobHash, out progress);
                return progress;
            }

        }

        /// <summary>
        /// Completes every request waiting on the hash, repeating snapshots as
        /// PermanentDownloadFailure does, so requests added during the work are served too.
        /// Unfiltered requests get the raw path. Filtered ones are transformed one at a time on the
        /// thread pool, each awaited before the next. Only after a pass finds nothing new is the
        /// hash removed from all three structures.
        /// </summary>
        private async Task SuccessfulDownload(PendingBlobDownloadRequest blob_request, string local_copy)
        {
            Logger.WriteLine("Downloaded successfully blobhash={0} request.originalPath={1} request.filter={2} request.parameters={3}", Util.Encode.Base64(blob_request.BlobHash), blob_request.OriginalPath, blob_request.Filter, blob_request.FilterParameters);
            try
            {
                var handled = new HashSet<PendingBlobDownloadRequest>();
                while (true) {
                    // Handle all requests waiting for this same download
                    List<PendingBlobDownloadRequest> _handle;
                    lock (_QueueLock) {
                        // Relies on the hash's entry still existing; the outer catch below logs
                        // the exception if it does not.
                        _handle = _DownloadRequests[blob_request.BlobHash].Where(x => !handled.Contains(x)).ToList();
                        if (_handle.Count == 0) {
                            _DownloadRequests.Remove(blob_request.BlobHash);
                            _PendingDownloads.Remove(blob_request.BlobHash);
                            _ToDownload.Remove(blob_request.BlobHash);

                            // Wake up the processing task
                            _QueueEvent.Set();
                            break;
                        }
                    }

                    foreach (var request in _handle) {
                        Logger.WriteLine("TBN{0}", request.GetHashCode());

                        handled.Add(request);
                        if (request.Filter == BlobFilter.None)
                        {
                            request.TaskCompletionSource.TrySetResult(local_copy);
                            continue;
                        }
                        // Target path depends on the filter and its parameters, so each size or
                        // shape is cached as its own file.
                        var processed_path = GarteviaBlobProcessor.LocalPathForBlob(request.BlobHash, request.Filter, request.FilterParameters);
                        await Task.Run(() =>
                        {
                            try
                            {
                                string temporaryPath = GarteviaBlobProcessor.LocalPathForTempBlob(request.BlobHash);
                                var directory = new FileInfo(temporaryPath).Directory.FullName;
                                // Checked once without the lock and again under it, so concurrent
                                // transforms create the folder once.
                                if (!Directory.Exists(directory))
                                {
                                    lock (_SyncLock)
                                    {
                                        if (!Directory.Exists(directory))
                                        {
                                            Directory.CreateDirectory(directory);
                                        }
                                    }
                                }
                                // FileShare.None keeps others from opening the temp file while the
                                // transform writes it.
                                using(var tempFile = new FileStream(temporaryPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                                {
                                    try
                                    { 
                                        ImageReference img = null;
                                        // Only LongEdge and Circle write anything. For any other
                                        // filter, img stays null, yet the file at the temp path is
                                        // still moved to the filtered path and returned.
                                        switch(request.Filter) {
                                            case BlobFilter.LongEdge:
                                                // The first filter parameter must be a boxed int;
                                                // anything else throws InvalidCastException, which
                                                // is caught below and fails only this request.
                                                img = PlatformUtils.ResizeImage(new Uri(local_copy), (int)request.FilterParameters[0], false, false);
                                                if(img == null) {
                                                    throw new Exception("Failed to resize image in blob download");
                                                }
                                                img.Image.CopyTo(tempFile);
                                                break;
                                            case BlobFilter.Circle:
                                                img = PlatformUtils.MakeCircleImage(new Uri(local_copy), (int)request.FilterParameters[0]);
                                                if(img == null) {
                                                    throw new Exception("Failed to make circle image in blob download");
                                                }
                                                img.Image.CopyTo(tempFile);
                                                break;
                                        }
                                        
                                        // Cleanup runs after the image has been copied into the
                                        // temp file.
                                        if(img != null) {
                                            img.Cleanup();
                                        }
                                        lock (_SyncLock)
                                        {
                                            Directory.CreateDirectory(Path.GetDirectoryName(processed_path));
                                        }
                                        // Closed before the move so the file is complete and not
                                        // held open; the later Dispose by the using is then a
                                        // no-op.
                                        tempFile.Close();
                                        CommonUtils.Overwrite(temporaryPath, processed_path);
                                        request.TaskCompletionSource.TrySetResult(processed_path);
                                    }
                                    catch(Exception e)
                                    {
                                        // On a transform failure the partial temp file is removed
                                        // and this request's task fails.
                                        Logger.WriteLine("failed applying blob filter {0}: {1}", request.Filter, e);
                                        request.TaskCompletionSource.TrySetException(e);
                                        tempFile.Close();
                                        File.Delete(temporaryPath);
                                    }
                                }
                            }
                            catch(Exception e)
                            {
                                // Errors outside the inner try, such as failing to create the
                                // folder or open the temp file, are only logged here; this
                                // request's task is not completed in this catch.
                                Logger.WriteLine("Fatal error performing transformation on downloaded blob: {0}", e);
                            }
                        });
                    }
                }
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine("FILTERING FFUUUUCK {0}", e);
            }
        }

        /// <summary>
        /// Frees the download slot and wakes the loop in both modes. With FailOnNoSource, only this
        /// request is removed and failed, and the hash entry goes once its list is empty. Without
        /// it, the request stays registered but unqueued until BlobSourcesAvailable pushes the hash
        /// back. Only the request that drove the download is judged by its flag.
        /// </summary>
        private void NoSourceAvailable(PendingBlobDownloadRequest blob_request)
        {
            var blobHash = blob_request.BlobHash;

            lock (_QueueLock)
            {
                if (blob_request.FailOnNoSource)
                {
                    List<PendingBlobDownloadRequest> _handle = _DownloadRequests[blob_request.BlobHash];
                    _handle.Remove(blob_request);

                    if (!_handle.Any())
                    {
                        _DownloadRequests.Remove(blob_request.BlobHash);
                    }
                }

                _PendingDownloads.Remove(blobHash);

                // Wake up the processing task
                _QueueEvent.Set();
            }
            
            if (!blob_request.FailOnNoSource)
            {
                // No-op, we're intending to send the retry later, don't want to kill the retry process
                return;
            }

            blob_request.TaskCompletionSource.TrySetException(new MissingBlobSourceException());
        }

        /// <summary>
        /// This method is where the 'real' work gets done for download
        /// </summary>
        private async Task<string> HandleBlobDownload(PendingBlobDownloadRequest request)
        {
            // The newest source first; a link of the service is fetched through a download ticket.
            var source = App.Shared.Storage.Locked(sc => sc.Blob.GetBlobSources(request.BlobHash).OrderByDescending(x => x.Timestamp).Select(x => x.Source).FirstOrDefault());
            // Sources are ordered newest first by timestamp; no source at all throws
            // MissingBlobSourceException.
            if (source == null)
                throw new MissingBlobSourceException();
            var get = new HttpRequestMessage(HttpMethod.Get, source);
            // Ordinal prefix check: http and https sources are fetched as they are, and anything
            // else is exchanged for a download ticket first.
            if (!source.StartsWith("http", StringComparison.Ordinal))
            {
                LDBlobDownloadTicket ticket;
                try
                {
                    var client = await _GarteviaClient.MsgClient;
                    ticket = (await client.Call<LDGetDownloadTicketResponse>(new LDGetDownloadTicketRequest { BlobLinkString = source })).BlobDownloadTicket;
                }
                catch (GarteviaNetworkException e)
                {
                    // A lost connection is tried again later; only the service's refusal fails the
                    // download for good.
                    throw new IOException(e.Message, e);
                }
                get = new HttpRequestMessage(HttpMethod.Get, ticket.Url);
                // Ticket headers go only on the request; one that TryAddWithoutValidation rejects
                // is dropped.
                foreach (var header in ticket.Headers ?? new Dictionary<string, string>())
                    get.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            using (var response = await StallableHttp.Client.SendAsync(get))
            {
                // A non-success status throws HttpRequestException, which also takes the
                // temporary-failure path.
                response.EnsureSuccessStatusCode();
                // Kept where every blob is kept: written to a temporary file, then moved under its hash.
                var tempFile = LocalPathForTempBlob(request.BlobHash);
                Directory.CreateDirectory(Path.GetDirectoryName(tempFile));
                // The using closes the file before the move below.
                using (var file = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                    await response.Content.CopyToAsync(file);
                var path = LocalPathForBlob(request.BlobHash);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                return CommonUtils.Overwrite(tempFile, path);
            }
        }

        /// <summary>
        /// Pushes each hash to the front of the queue if requests wait on it and it is neither
        /// queued nor running. Other hashes are ignored. Example: a hash whose request lost its
        /// source earlier is queued again at the front. The loop is woken once, even when nothing
        /// was added.
        /// </summary>
        public void BlobSourcesAvailable(IEnumerable<byte[]> hashes)
        {
            lock (_QueueLock)
            {
                foreach (var hash in hashes)
                {
                    if (_DownloadRequests.ContainsKey(hash)
                        && !_ToDownload.Contains(hash)
                        && !_PendingDownloads.Contains(hash))
                    {
                        _ToDownload.InsertFirst(hash);
                    }
                }

                _QueueEvent.Set();
            }
        }

        /// <summary>
        /// Never fails for a missing source; such a request waits for BlobSourcesAvailable.
        /// </summary>
        public Task<string> PathForHashAsync(string feed, byte[] blobHash, BlobFilter filter, bool frontOfQueue, CancellationToken cancelToken, params object[] p)
        {
            return PathForHashSourceConditionalAsync(feed, blobHash, filter, frontOfQueue, false, cancelToken, p);
        }

        /// <summary>
        /// Returns the local path through the filter. It completes at once when the file is known
        /// or present; otherwise it registers a request and schedules the hash, and the returned
        /// continuation passes on the result, fault or cancellation.
        /// </summary>
        public Task<string> PathForHashSourceConditionalAsync(string feed, byte[] blobHash, BlobFilter filter, bool frontOfQueue, bool failIfNoSource, CancellationToken cancelToken, params object[] p)
        {
            var task = new TaskCompletionSource<string>();
            if (cancelToken != CancellationToken.None)
            {
                // Only a real token is registered. Cancelling completes the task at once; the
                // request itself is discarded when its hash is next dequeued, and a result set
                // later is ignored.
                cancelToken.Register(() => { task.TrySetCanceled(); });
            }

            string localPath = GarteviaBlobProcessor.LocalPathForBlob(blobHash, filter, p);

            bool exists = false;

            lock (_KnownBlobs)
            {
                exists = _KnownBlobs.ContainsKey(localPath);
            }

            // A fresh source per call, cancelled only from inside Propagate when the inner task
            // was cancelled.
            var ct = new CancellationTokenSource();
            if (exists)
            {
                // return result if local file is known to be available - no file sizes checked
                task.TrySetResult(localPath);
                return task.Task.ContinueWith(t => Propagate(t,ct), ct.Token);
            }
            else if (System.IO.File.Exists(localPath))
            {
                // return result if local file is known to be available - no file sizes checked
                task.TrySetResult(localPath);
                return task.Task.ContinueWith(t => Propagate(t,ct), ct.Token);
            }

            PendingBlobDownloadRequest request = new PendingBlobDownloadRequest
            {
                BlobHash = blobHash,
                Filter = filter,
                FilterParameters = p,
                AtFront = frontOfQueue,
                Feed = feed,
                FailOnNoSource = failIfNoSource,
                TaskCompletionSource = task,
                CancellationToken = cancelToken,
            };

            // Schedule the download
            lock (_QueueLock)
            {
                // The request is always added to the hash's list. If the hash is already running,
                // the outcome handler will pick this request up.
                if (!_DownloadRequests.ContainsKey(blobHash))
                {
                    _DownloadRequests[blobHash] = new List<PendingBlobDownloadRequest>();
                }
                _DownloadRequests[blobHash].Add(request);

                // If we're already fetching it, or have it pending, then we don't need to schedule it - it's already in progress
                if (!_PendingDownloads.Contains(blobHash))
                {
                    // A front request moves the hash to the front even if it is already queued; a
                    // normal request appends it only when absent. Example: queue [x, y] with a
                    // front request for y becomes [y, x].
                    if (frontOfQueue)
                    {
                        _ToDownload.Remove(blobHash);
                        _ToDownload.InsertFirst(blobHash);
                    }
                    else if (!_ToDownload.Contains(blobHash))
                    {
                        _ToDownload.InsertLast(blobHash);
                    }
                }

                _QueueEvent.Set();
            }

            return task.Task.ContinueWith(t => Propagate(t,ct), ct.Token);
        }

        /// <summary>
        /// At level 20 or higher, clears the known-path cache and the storage cache; lower levels
        /// do nothing.
        /// </summary>
        public  void OnTrimMemory(Int32 level)
        {
            if (level >= /* ComponentCallbacks2.TrimMemoryUiHidden */ 20)
            {
                lock(_KnownBlobs)
                {
                    _KnownBlobs.Clear();
                }
                App.Shared.Storage.Locked(sc => sc.ClearCache());
            }
        }

    }
}
