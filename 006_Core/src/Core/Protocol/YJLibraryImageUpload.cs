/*
 * Uploads a library image as raw full-size bytes with its UUID, name, type, tags and nullable
 * rank; unlike YJLibraryImage it holds no hosted blobs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJLibraryImageUpload
    {
        [DataMember(Name = "UUID")]
        public string Uuid;

        [DataMember(Name = "Name")]
        public string Name;

        [DataMember(Name = "Type")]
        public string Type;

        [DataMember(Name = "FullSize")]
        public byte[] FullSize;

        [DataMember(Name = "Tags")]
        public List<string> Tags;

        [DataMember(Name = "Rank")]
        public Int64? Rank;
    }
}
