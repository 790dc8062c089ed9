/*
 * Feed kind of pending blob upload, adding no members of its own.
 */
using System.Runtime.Serialization;

namespace Core {
    [DataContract]
    public class PendingFeedBlobUploadRequest : PendingBlobUploadRequest {
        public PendingFeedBlobUploadRequest() {
        }
    }
}
