/*
 * Sets a feed's mute flag; unlike YJFeedDetails.Mute, this flag is not nullable.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJFeedMuteRequest
    {
        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Mute")]
        public bool Mute;
    }
}
