/*
 * Extends the feed and page reference with a nullable slot and timestamp to address one object.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    // : YJPageReference
    [DataContract]
    public class YJObjectReference : YJPageReference
    {
        [DataMember(Name = "Slot")]
        public int? Slot;

        [DataMember(Name = "Timestamp")]
        public Int64? Timestamp;
    }
}
