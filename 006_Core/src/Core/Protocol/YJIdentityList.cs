/*
 * Wraps identities as plain strings, unlike YJIdentityDetailsList, under the key Identities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJIdentityList
    {
        [DataMember(Name = "Identities")]
        public List<string> Identities;
    }
}
