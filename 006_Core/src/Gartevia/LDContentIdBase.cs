/*
 * Identifies a piece of content through an optional type, feed, typed id, account and profile
 * version, each under a key that starts with c.
 */
using System.Resources;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDContentIdBase : LDJSONLoggable
	{
		[DataMember(Name = "ct", IsRequired = false)]
		public string ContentType;

		[DataMember(Name = "cf", IsRequired = false)]
		public LDFeed Feed;

		[DataMember(Name = "ci", IsRequired = false)]
		public LDTypedId TypedId;

		[DataMember(Name = "ca", IsRequired = false)]
		public string Account;

		[DataMember(Name = "cpv", IsRequired = false)]
		public long? ProfileVersion;
	}
}
