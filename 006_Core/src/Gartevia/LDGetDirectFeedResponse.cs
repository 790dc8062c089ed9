/*
 * Result of a direct feed lookup: identities that could not be mapped, identities that opted out,
 * the resolved accounts and the feed itself.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;


namespace Gartevia
{
	[DataContract]
	public class LDGetDirectFeedResponse : LDJSONLoggable
	{
		[DataMember(Name = "u")]
		public List<LDIdentity> UnmappedIdentities;
		[DataMember(Name = "o")]
		public List<LDIdentity> OptOutIdentities;
		[DataMember(Name = "a", IsRequired = false)]
		public List<string> Accounts;
		[DataMember(Name = "f", IsRequired = false)]
		public LDFeed Feed;
	}
}
