/*
 * Asks for a feed's page list on a requester's behalf; Since and ChangeKey are plain longs, sent
 * as 0 when unset.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJPageListRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Since")]
        public long Since;

        [DataMember(Name = "ChangeKey")]
        public long ChangeKey;

        [DataMember(Name = "Feed")]
        public string Feed;
    }
}
