/*
 * Data contract holding a typed account token and its secret, each serialized under a key equal to
 * its field name.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJAuthToken
    {
        [DataMember(Name = "Type")]
        public string Type;

        [DataMember(Name = "Account")]
        public string Account;

        [DataMember(Name = "Token")]
        public string Token;
        
        [DataMember(Name = "Secret")]
        public string Secret;
    }
}
