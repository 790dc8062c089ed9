/*
 * Lists a feed's pages for one identity as strings, with nullable Latest and ChangeKey values that
 * may be absent rather than 0.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJPageList
    {
        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Identity")]
        public string Identity;

        [DataMember(Name = "PageList")]
        public List<string> PageList;

        [DataMember(Name = "Latest")]
        public long? Latest;

        [DataMember(Name = "ChangeKey")]
        public long? ChangeKey;
    }
}
