/*
 * Groups a requester's contacts as a list of YJContact with an AutoInvite flag, which serializes
 * as false when unset.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJContactInfo
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Contacts")]
        public List<YJContact> Contacts;

        [DataMember(Name = "AutoInvite")]
        public bool AutoInvite;
    }
}
