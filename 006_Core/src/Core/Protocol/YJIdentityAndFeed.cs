/*
 * Pairs an identity with a feed, both as strings under same-named keys.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJIdentityAndFeed
    {
        [DataMember(Name = "Identity")]
        public string Identity;

        [DataMember(Name = "Feed")]
        public string Feed;
    }
}
