/*
 * Serializable blob upload request: the inherited requester plus the blob's hash, size and MIME
 * type, with optional hosting flags.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJBlobUploadRequest : YJRequesterRequest
    {
        [DataMember(Name = "Hash")]
        public byte[] Hash;

        [DataMember(Name = "Size")]
        public Int64 Size;

        [DataMember(Name = "MimeType")]
        public String MimeType;

        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit false.
        /// </summary>
        [DataMember(Name = "IgnoreUserStorage")]
        public Boolean? IgnoreUserStorage;

        /// <summary>
        /// The optional feed blobs should be hosted in.
        /// </summary>
        [DataMember(Name = "Feed")]
        public String Feed;
    }
}
