/*
 * Requests creation of a feed by identifier for a requester, with an Ordered flag that defaults to
 * false.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJFeedCreationRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Identifier")]
        public string Identifier;

        [DataMember(Name = "Ordered")]
        public bool Ordered;
    }
}
