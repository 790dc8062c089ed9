/*
 * Declares two serializable records: an app scope made of app id bytes and a package id, and an
 * account record with its cluster, identities and creation time, plus optional migrated name,
 * picture link and cloud config.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDAppScopeId : LDJSONLoggable
    {
        [DataMember(Name = "a")]
        public byte[] AppId;

        [DataMember(Name = "p")]
        public string PackageId;
    }


    [DataContract]
    public class LDAccountDetails
    {
        [DataMember(Name = "a")]
        public string Account;
        [DataMember(Name = "c", IsRequired = false)]
        public string Cluster;
        [DataMember(Name = "i")]
        public List<LDIdentity> Identities;
        [DataMember(Name = "n", IsRequired = false)]
        public string MigratedName;
        [DataMember(Name = "p", IsRequired = false)]
        public string MigratedPictureLink;
        /// <summary>
        /// The nested cloud config is written as one object under key m, so its own short keys sit
        /// inside that object and do not clash with the keys here.
        /// </summary>
        [DataMember(Name = "m", IsRequired = false)]
        public LDCloudConfig MigratedCloudConfig;
        [DataMember(Name = "s")]
        public long CreationTime;
    }
}
