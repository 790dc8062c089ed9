/*
 * Base data contract for pending blob uploads. Hash, feed, category, MIME type, push type and
 * backup flag are serialized. The cancellation token and task completion source are ignored, so a
 * restored request lacks them until they are set again.
 */
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Core {
    [DataContract]
    public abstract class PendingBlobUploadRequest {
        protected PendingBlobUploadRequest() {
        }
        [DataMember] public string Feed { get; set; }
        [DataMember] public byte[] BlobHash { get; set; }
        [DataMember] public string Category { get; set; }
        [DataMember] public bool NoBackup { get; set; }
        [DataMember] public string MimeType { get; set; }
        [DataMember] public string PushType { get; set; }
        [IgnoreDataMember]
        public CancellationToken CancellationToken {
            // Write-only: the token is kept in a private field and has no getter.
            set { _CancellationToken = value; }
        }
        private CancellationToken _CancellationToken;
        [IgnoreDataMember]
        public TaskCompletionSource<GarteviaBlobProcessor.BlobUploadRecord> TaskCompletionSource {
            get; set;
        }
    }
}
