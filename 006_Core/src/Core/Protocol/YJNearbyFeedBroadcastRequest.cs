/*
 * Describes a feed broadcast for a requester: places, a pin-required flag, a time-to-live in
 * seconds and a single-precision longitude and latitude. Unlike YJNearbyDeviceRequest,
 * TtlInSeconds here is not nullable and serializes as 0 when unset.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJNearbyFeedBroadcastRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Places")]
        public List<string> Places;

        [DataMember(Name = "PinRequired")]
        public bool PinRequired;

        [DataMember(Name = "TTLInSeconds")]
        public int TtlInSeconds;

        [DataMember(Name = "Longitude")]
        public float Longitude;

        [DataMember(Name = "Latitude")]
        public float Latitude;
    }
}
