/*
 * Describes a feed: owner and members as YJIdentity, name, thumbnail as a hosted blob, pin, open
 * and favorite flags, and the latest persisted object. Timestamp and Mute are nullable, so their
 * absence differs from 0 or false, while Open and IsFavorite always carry a value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Core.Protocol
{
    [DataContract]
    public class YJFeedDetails
    {
        [DataMember(Name = "Timestamp")]
        public Int64? Timestamp;

        [DataMember(Name = "Owner")]
        public YJIdentity Owner;

        [DataMember(Name = "Feed")]
        public String Feed;

        [DataMember(Name = "Name")]
        public String Name;

        [DataMember(Name = "Thumbnail")]
        public YJHostedBlob Thumbnail;

        [DataMember(Name = "Pin")]
        public String Pin;

        [DataMember(Name = "Open")]
        public bool Open;

        [DataMember(Name = "Members")]
        public List<YJIdentity> Members;

        [DataMember(Name = "Mute")]
        public bool? Mute;

        [DataMember(Name = "LatestObj")]
        public YJPersistedObjectData LatestObj;

        [DataMember(Name = "IsFavorite")]
        public bool IsFavorite;
    }
}
