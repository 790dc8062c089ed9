/*
 * Wraps a list of YJFeedReference entries, each holding one Feed string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJFeedList
    {
        [DataMember(Name = "Feeds")]
        public List<YJFeedReference> Feeds;
    }
}
