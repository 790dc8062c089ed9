/*
 * Permission views: a summary of bans, revoked apps, revoked unsolicited access and blocked users
 * in both directions, and an access control entry pairing a type with app id bytes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDPrettyPermissions : LDJSONLoggable
	{
		[DataMember(Name = "b", IsRequired = false)]
		public Int64? Banned;

		/// <summary>
		/// Both app maps go from a string key to a 64-bit value, under a and ap; a missing key
		/// leaves the dictionary null, not empty.
		/// </summary>
		[DataMember(Name = "a", IsRequired = false)]
		public Dictionary<string, Int64> RevokedApps;
		[DataMember(Name = "ap", IsRequired = false)]
		public Dictionary<string, Int64> PubRevokedApps;

		[DataMember(Name = "u", IsRequired = false)]
		public Int64? RevokedUnsol;
        [DataMember(Name = "bu", IsRequired = false)]
        public List<string> BlockedUsers;
        [DataMember(Name = "bbu", IsRequired = false)]
        public List<string> BlockedByUsers;

	}

	[DataContract]
	public class LDAcl : LDJSONLoggable
	{
		[DataMember(Name = "t")]
		public string Type;
		[DataMember(Name = "a")]
		public byte[] AppId;
	}
}
