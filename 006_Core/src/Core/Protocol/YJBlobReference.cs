/*
 * Describes a stored blob by hash, source, length, push type, MIME type, category and flags for
 * serialization. The numeric and boolean members are all nullable, so a missing length, timestamp
 * or flag stays distinct from 0 or false.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJBlobReference
    {
        [DataMember(Name = "Hash")]
        public byte[] Hash;

        [DataMember(Name = "Source")]
        public string Source;

        [DataMember(Name = "Length")]
        public long? Length;

        [DataMember(Name = "PushType")]
        public string PushType;

        [DataMember(Name = "MimeType")]
        public string MimeType;

        [DataMember(Name = "Category")]
        public string Category;

        [DataMember(Name = "NoBackup")]
        public bool? NoBackup;

        [DataMember(Name = "Timestamp")]
        public Int64? Timestamp;

        [DataMember(Name = "Encrypted")]
        public bool? Encrypted;
    }
}
