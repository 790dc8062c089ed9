/*
 * Data contracts for a nearby-search reply, holding the feeds found, the identities involved and
 * the server's timestamp, with each member bound to the JSON key of the same name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Xml.Serialization;

namespace Core.Protocol
{
	[DataContract]
	public class YJNearbyResults
	{
		[DataMember(Name = "Feeds")]
		public List<YJNearbyFeedDetails> Feeds;

		[DataMember(Name = "Identities")]
		public List<YJIdentityDetails> Identities;

        [DataMember(Name = "ServerTimestamp")]
        public long ServerTimestamp;
	}

	[DataContract]
	public class YJNearbyFeedDetails : YJFeedDetails
	{
		/// <summary>
		/// Nullable, so a missing value stays null instead of becoming 0.
		/// </summary>
		[DataMember(Name="Expiration")]
		public long? Expiration;

		[DataMember(Name="MemberCount")]
		public int? MemberCount;

		[DataMember(Name="Latitude")]
		public float Latitude;

		[DataMember(Name="Longitude")]
		public float Longitude;
	}
}
