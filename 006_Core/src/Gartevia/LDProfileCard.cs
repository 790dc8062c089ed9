/*
 * A blob download ticket of URL and headers, and the profile details record: name, optional
 * picture and video links with decrypted hashes, a version, identity settings and an app time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Chaos.NaCl;
using Newtonsoft.Json;
using Gartevia;

namespace Gartevia
{
    [DataContract]
    public class LDBlobDownloadTicket : LDJSONLoggable
    {
		[DataMember(Name = "u", IsRequired = false)]
        public string Url;
        [DataMember(Name = "h", IsRequired = false)]
        public Dictionary<string, string> Headers;
    }

    [DataContract]
    public class LDProfileDetails
    {
        [DataMember(Name = "n")]
        public string Name;

        [DataMember(Name = "p", IsRequired = false)]
        public string ProfilePictureLink;

        /// <summary>
        /// These hash keys are d and dv, while LDContactDetails uses D and Dv for the same fields,
        /// so the two records are not interchangeable on the wire.
        /// </summary>
        [DataMember(Name = "d", IsRequired = false)]
        public byte[] ProfileDecryptedHash;

        [DataMember(Name = "pv", IsRequired = false)]
        public string ProfileVideoLink;

        [DataMember(Name = "dv", IsRequired = false)]
        public byte[] ProfileVideoDecryptedHash;

        [DataMember(Name = "v")]
        public long Version;

		[DataMember(Name = "i", IsRequired = false)]
		public List<LDProfileIdentitySetting> IdentitySettings;

		[DataMember(Name = "t", IsRequired = false)]
		public long? HasAppTime;
	}
}
