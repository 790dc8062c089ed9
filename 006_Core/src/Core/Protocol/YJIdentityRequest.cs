/*
 * Names a target identity together with the requester making the request.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJIdentityRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Identity")]
        public string Identity;
    }
}
