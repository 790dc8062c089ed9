/*
 * Names a feed and a requester, both strings, for a join link request.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJJoinLinkRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Feed")]
        public string Feed;
    }
}
