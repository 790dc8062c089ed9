/*
 * Adds a page string to YJFeedReference; YJObjectReference builds on it further.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    // : YJFeedReference
    [DataContract]
    public class YJPageReference : YJFeedReference
    {
        [DataMember(Name = "Page")]
        public string Page;
    }
}
