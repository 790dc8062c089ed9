/*
 * Base data contract holding a feed; YJPageReference adds a page to it.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJFeedReference
    {
        [DataMember(Name = "Feed")]
        public string Feed;
    }
}
