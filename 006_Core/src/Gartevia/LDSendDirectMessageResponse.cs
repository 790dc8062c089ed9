/*
 * Result of sending a direct message: the feed, a timestamp, optional metadata bytes and lists of
 * unmapped and opted-out identities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;


namespace Gartevia
{
	[DataContract]
	public class LDSendDirectMessageResponse : LDJSONLoggable {
		[DataMember(Name = "f")]
		public LDFeed Feed;
		[DataMember(Name = "t")]
		public long Timestamp;
		[DataMember(Name = "m", IsRequired=false)]
		public byte[] Metadata;
        /// <summary>
        /// u and o are the same keys LDGetDirectFeedResponse uses for its identity lists.
        /// </summary>
        [DataMember(Name = "u", IsRequired = false)]
        public List<LDIdentity> UnmappedIdentities;
        [DataMember(Name = "o", IsRequired = false)]
        public List<LDIdentity> OptOutIdentities;
	}
}
