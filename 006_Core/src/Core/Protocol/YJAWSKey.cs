/*
 * Carries a set of access credentials as a data contract: key, secret, nullable 64-bit expiry and
 * session token, each under a same-named key.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJAWSKey
    {
        [DataMember(Name = "AccessKey")]
        public string AccessKey;

        [DataMember(Name = "Secret")]
        public string Secret;
        
        [DataMember(Name = "Expires")]
        public Int64? Expires;

        [DataMember(Name = "SessionToken")]
        public string SessionToken;
    }
}
