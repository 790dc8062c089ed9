/*
 * Carries out a direct-message blob upload as a persistent request, then sends a message that
 * refers to the uploaded blob. Perform reads the size of the local blob file and passes the
 * request to the blob processor. RequestCompleted turns the returned upload record into a blob
 * reference, schedules a direct message carrying it, records the blob source in storage and, once
 * the commit finishes, completes the request's task. Perform must run first on the same instance,
 * because only it fills _Length.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;

using Gartevia;

using Core.Model;
using Core.Protocol;

namespace Core.Messaging {
    [DataContract]
    class DirectBlobUploadHandler : IPersistentRequestHandler {
        /// <summary>
        /// Value that Type returns, naming this handler kind.
        /// </summary>
        public static readonly string HandlerType = "DIRECT_BLOB";
        private PendingDirectBlobUploadRequest _Request;
        [DataMember] public bool Inline { get; set; }
        [DataMember]
        public PendingDirectBlobUploadRequest Request {
            get { return _Request; }
            set {
                if (value != null) {
                    // Progress is registered for the blob hash whenever a request is assigned,
                    // whether it was just created or restored from its serialized form.
                    Pipeline.SharedInstance.Client.BlobProcessor.RegisterUploadProgress(value.BlobHash);
                    // TaskCompletionSource is not a data member, so a restored request comes
                    // without one; creating it here gives RequestCompleted a source to complete.
                    if (value.TaskCompletionSource == null) {
                        value.TaskCompletionSource = new TaskCompletionSource<GarteviaBlobProcessor.BlobUploadRecord>();
                    }
                }
                _Request = value;
            }
        }
        [IgnoreDataMember]
        public string Type { get { return HandlerType; } }
        /// <summary>
        /// File size in bytes, set by Perform and read by RequestCompleted; it is not a data
        /// member, so it is not restored with the request.
        /// </summary>
        private long _Length;
        private long? _Slice;
        /// <summary>
        /// Computed once, then cached: the canonical feed key for sender, recipients and feed kind
        /// is hashed to a number, so requests for the same feed share a slice, and OutboundRequest
        /// uses it to create its backoff.
        /// </summary>
        [IgnoreDataMember] public long Slice {
            get {
                if (!_Slice.HasValue) {
                    // The feed key is built from the shared storage, so it is built while holding
                    // that storage's lock.
                    lock (App.Shared.Storage) {
                        LDFeed feed = FeedUtils.MakeCanonicalFeedKey((YeouijuStorageContext)App.Shared.Storage, Request.Sender,
                            Request.Recipients, Request.FeedKind);
                        _Slice = CommonUtils.SafeHashCode(feed);
                    }
                }
                return _Slice.Value;
            }
        }
        public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit) {
            // nothing to do
        }

        public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, System.Collections.Generic.IEnumerable<OutboundRequest> pending) {
            // nothing to do
        }
        public async Task<object> Perform(GarteviaClient client) {
            // The length is read before uploading, from the local file for the blob hash with no
            // filter; if that file is absent, FileInfo.Length throws.
            _Length = new FileInfo(GarteviaBlobProcessor.LocalPathForBlob(Request.BlobHash, BlobFilter.None, new object[0])).Length;
            return await Pipeline.SharedInstance.Client.BlobProcessor.PerformUploadTask(_Request);
        }
        public void RequestCompleted(object result, YeouijuStorageContext storage, Task commit) {
            // An exception result means the upload did not succeed, so no message is sent and the
            // task completion source is left unset.
            Exception e = result as Exception;
            if (e != null) return;
            GarteviaBlobProcessor.BlobUploadRecord remote = (GarteviaBlobProcessor.BlobUploadRecord) result;

            // Encrypted is true when the upload record has a decrypted hash and null otherwise,
            // never false.
            YJBlobReference body = new YJBlobReference() {
                Hash = Request.BlobHash,
                Source = remote.BlobLinkString,
                PushType = Request.PushType,
                Length = _Length,
                MimeType = Request.MimeType,
                Category = Request.Category,
                NoBackup = Request.NoBackup,
                Timestamp = JavaMilliTime.Now,
                Encrypted = (remote.DecryptedHash != null) ? (bool?)true : null,
            };

            // The message id type is "eref" for an encrypted reference and "ref" otherwise, with
            // 32 random bytes as the id; the body is the reference serialized as UTF-8 JSON.
            Pipeline.SharedInstance.Client.MessageSender.ScheduleMessageFromProcessorThread(storage, commit, new DirectMessageOverwriteHandler() {
                Request = new LDSendDirectMessageRequest() {
                    Sender = Request.Sender,
                    Recipients = Request.Recipients,
                    FeedKind = Request.FeedKind,
                    Id = new LDTypedId() { Type = body.Encrypted == true ? "eref" : "ref", Id = CommonUtils.RandomBytes(32) },
                    Body = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(body)),
                }
            }, true);

            // The uploaded link is stored as a source for the blob hash, with the same length and
            // encryption flag as the message.
            storage.Blob.EnsureBlobSource(JavaMilliTime.Now, null, Request.BlobHash, remote.BlobLinkString, Request.MimeType,
                Request.Category, _Length, (remote.DecryptedHash != null) ? (bool?)true : null);

            // The waiting caller gets the upload record only after the commit task finishes;
            // TrySetResult does nothing if the source is already complete.
            commit.ContinueWith(t => Request.TaskCompletionSource.TrySetResult(remote));
        }
    }

}
