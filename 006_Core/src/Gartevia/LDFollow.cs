/*
 * Paged responses for follow lists: the accounts a user follows and a user's followers, each a
 * page of users plus a continuation key for the next page.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDGetAccountsFollowedResponse : LDJSONLoggable
	{
		[DataMember(Name = "f", IsRequired = false)]
		public List<LDUser> AccountsFollowed;
		[DataMember(Name = "c", IsRequired = false)]
		public byte[] ContinuationKey;
	}

	[DataContract]
	public class LDGetFollowersResponse : LDJSONLoggable
	{
		[DataMember(Name = "f", IsRequired = false)]
		public List<LDUser> Followers;
		[DataMember(Name = "c", IsRequired = false)]
		public byte[] ContinuationKey;
	}
}
