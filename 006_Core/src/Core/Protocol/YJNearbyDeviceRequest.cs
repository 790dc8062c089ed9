/*
 * Carries a sharing string, a list of places and a nullable time-to-live in seconds, serialized as
 * TTLInSeconds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJNearbyDeviceRequest
    {
        [DataMember(Name = "Sharing")]
        public String Sharing;

        [DataMember(Name = "Places")]
        public List<String> Places;

        [DataMember(Name = "TTLInSeconds")]
        public int? TtlInSeconds;
    }
}
