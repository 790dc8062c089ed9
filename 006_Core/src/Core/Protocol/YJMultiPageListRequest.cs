/*
 * Batches several YJPageListRequest entries into one list under PageListRequests.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJMultiPageListRequest
    {
        [DataMember(Name = "PageListRequests")]
        public List<YJPageListRequest> PageListRequests;
    }
}
