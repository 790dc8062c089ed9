/*
 * Data contract whose only member is the grant's binary token.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    // byte[] Token
    [DataContract]
    public class YJGrant
    {
        [DataMember(Name = "Token")]
        public byte[] Token;
    }
}
