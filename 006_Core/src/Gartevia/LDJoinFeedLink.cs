/*
 * A join link for a feed: a pin plus an optional timestamp and URL.
 */
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
    [DataContract]
    public class LDJoinFeedLink
    {
        /// <summary>
        /// Timestamp is a plain long, so a missing t key leaves it at 0.
        /// </summary>
        [DataMember(Name = "t", IsRequired = false)]
        public long Timestamp;
        [DataMember(Name = "p")]
        public string Pin;
        [DataMember(Name = "l", IsRequired = false)]
        public string Url;
    }
}
