/*
 * A GPS point, and a container for an item shared nearby with an optional broadcast flag,
 * expiration, item type, feed and feed metadata.
 */
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
    [DataContract]
    public class LDGPSLocation : LDJSONLoggable
    {
        /// <summary>
        /// Latitude goes on key x and Longitude on key y; changing either Name would swap the
        /// coordinates on the wire.
        /// </summary>
        [DataMember(Name = "x")]
        public double Latitude;
        [DataMember(Name = "y")]
        public double Longitude;
    }

    [DataContract]
    public class LDNearbyItemContainer : LDJSONLoggable
    {
        [DataMember(Name = "b", IsRequired = false)]
        public bool? Broadcasted;
        [DataMember(Name = "e", IsRequired = false)]
        public long? Expiration;
        [DataMember(Name = "t", IsRequired = false)]
        public string ItemType;

        [DataMember(Name = "f", IsRequired = false)]
        public LDFeed Feed;
		[DataMember(Name = "fm", IsRequired = false)]
		public LDNearbyItemFeedMetadata FeedMetadata;
	}
}
