/*
 * Pairs a push key with a 64-bit badge value; an unset value serializes as 0.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJBadgeRequest
    {
        [DataMember(Name = "PushKey")]
        public String PushKey;

        [DataMember(Name = "Value")]
        public long Value;
    }
}
