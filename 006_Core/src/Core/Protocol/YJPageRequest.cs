/*
 * Asks for one page of a feed from a Start value with a change key, plus a Missing string; Start
 * and ChangeKey default to 0.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJPageRequest
    {
        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Page")]
        public string Page;

        [DataMember(Name = "Start")]
        public long Start;

        [DataMember(Name = "ChangeKey")]
        public long ChangeKey;

        [DataMember(Name = "Missing")]
        public string Missing;
    }
}
