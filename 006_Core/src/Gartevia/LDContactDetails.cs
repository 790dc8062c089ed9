/*
 * Describes a contact: account, name, optional profile picture and video links with their
 * decrypted hashes, a version, display text, a blocked flag, an app time and two identity lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDContactDetails : LDJSONLoggable
	{
		[DataMember(Name = "a")]
		public string Account;
		[DataMember(Name = "n")]
		public string Name;
		[DataMember(Name = "p", IsRequired = false)]
		public string ProfilePictureLink;
		/// <summary>
		/// D here and d on Display are separate keys that differ only by case; a serializer that
		/// matched names without regard to case would mix them up.
		/// </summary>
		[DataMember(Name = "D", IsRequired = false)]
		public byte[] ProfileDecryptedHash;
		[DataMember(Name = "pv", IsRequired = false)]
		public string ProfileVideoLink;
		[DataMember(Name = "Dv", IsRequired = false)]
		public byte[] ProfileVideoDecryptedHash;
		[DataMember(Name = "v")]
		public long Version;
		[DataMember(Name = "d", IsRequired = false)]
		public string Display;
		[DataMember(Name = "b")]
		public bool Blocked;
		/// <summary>
		/// WasContact and HasAppTime are nullable, so an absent key reads as null instead of false
		/// or 0.
		/// </summary>
		[DataMember(Name = "wc", IsRequired = false)]
		public bool? WasContact;
		[DataMember(Name = "t", IsRequired = false)]
		public long? HasAppTime;
		[DataMember(Name = "h", IsRequired = false)]
		public List<LDIdentityHash> Hashidentities;
		[DataMember(Name = "i", IsRequired = false)]
		public List<LDIdentity> Identities;

	}
}
