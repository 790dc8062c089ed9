using System.Threading;
using System.Threading.Tasks;

namespace Core {
    /// <summary>
    /// Parameters for fetching one blob, and the completion source that receives its result string.
    /// </summary>
    public class PendingBlobDownloadRequest {
        public byte[] BlobHash { get; set; }
        public string Feed { set; private get; }
        /// <summary>
        /// When true, a blob with no known source fails instead of waiting for one.
        /// </summary>
        public bool FailOnNoSource = false;
        /// <summary>
        /// The path the blob was asked for by, when it was asked for by path (logged with the download).
        /// </summary>
        public string OriginalPath { get; set; }
        public BlobFilter Filter { get; set; }
        public object[] FilterParameters { get; set; }
        /// <summary>
        /// Write-only here; it sets where the request is queued.
        /// </summary>
        public bool AtFront { set; private get; }
        public CancellationToken CancellationToken { get; set; }
        public TaskCompletionSource<string> TaskCompletionSource { get; set; }
    }
}
