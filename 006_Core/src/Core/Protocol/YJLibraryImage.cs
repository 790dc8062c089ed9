/*
 * Describes a library image with its UUID, name, tags, and thumbnail and full-size hosted blobs.
 * Rank, timestamp and full-size dimensions are nullable, so each can be absent rather than 0. Uuid
 * serializes under the key UUID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJLibraryImage
    {
        [DataMember(Name = "UUID")]
        public string Uuid;

        [DataMember(Name = "Name")]
        public string Name;

        [DataMember(Name = "Thumbnail")]
        public YJHostedBlob Thumbnail;

        [DataMember(Name = "FullSize")]
        public YJHostedBlob FullSize;

        [DataMember(Name = "Tags")]
        public List<string> Tags;

        [DataMember(Name = "Rank")]
        public Int64? Rank;

        [DataMember(Name = "Timestamp")]
        public Int64? Timestamp;

        [DataMember(Name = "FullSizeWidth")]
        public int? FullSizeWidth;

        [DataMember(Name = "FullSizeHeight")]
        public int? FullSizeHeight;
    }
}
