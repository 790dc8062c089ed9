/*
 * Batches several YJPageRequest entries into one list under the key Pages.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJMultiPageRequest
    {
        [DataMember(Name = "Pages")]
        public List<YJPageRequest> Pages;
    }
}
