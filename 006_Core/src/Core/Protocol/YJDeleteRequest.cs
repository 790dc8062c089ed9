/*
 * Adds a requester to an object reference made of feed, page, slot and timestamp.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJDeleteRequest : YJObjectReference
    {
        [DataMember(Name = "Requester")]
        public string Requester;
    }
}
