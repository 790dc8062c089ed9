/*
 * Carries an object's feed, type, sender and raw message bytes; YJPersistedObjectData extends it
 * with slot, page and timestamp.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJClientObjectData
    {
        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Type")]
        public string Type;

        [DataMember(Name = "Message")]
        public byte[] Message;

        [DataMember(Name = "Sender")]
        public string Sender;
    }
}
