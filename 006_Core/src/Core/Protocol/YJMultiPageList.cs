/*
 * Batches several YJPageList results into one list under PageLists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJMultiPageList
    {
        [DataMember(Name = "PageLists")]
        public List<YJPageList> PageLists;
    }
}
