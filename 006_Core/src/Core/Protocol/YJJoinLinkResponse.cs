/*
 * Returns a join link as one URL string under the key Url.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJJoinLinkResponse
    {
        [DataMember(Name = "Url")]
        public string Url;
    }
}
