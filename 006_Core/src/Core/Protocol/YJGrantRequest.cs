/*
 * Asks on a requester's behalf for access to a feed, listing the access kinds as strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJGrantRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Access")]
        public List<string> Access;
    }
}
