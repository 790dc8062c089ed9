/*
 * Direct-message kind of pending upload, adding sender, recipients and feed kind, which
 * DirectBlobUploadHandler uses for the feed key and outgoing message.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Gartevia;

namespace Core {
    [DataContract]
    public class PendingDirectBlobUploadRequest : PendingBlobUploadRequest {
        public PendingDirectBlobUploadRequest() {
        }

        [DataMember] public LDIdentity Sender { get; set; }
        [DataMember] public List<LDIdentity> Recipients { get; set; }
        [DataMember] public string FeedKind { get; set; }
    }
}
