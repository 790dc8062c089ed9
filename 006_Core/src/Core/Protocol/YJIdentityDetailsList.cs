/*
 * Wraps a list of YJIdentityDetails records under the serialized key Identities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJIdentityDetailsList
    {
        [DataMember(Name = "Identities")]
        public List<YJIdentityDetails> Identities;
    }
}
