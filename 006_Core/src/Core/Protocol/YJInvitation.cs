/*
 * Wraps one invitation token as raw bytes under the key Token.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJInvitation
    {
        [DataMember(Name = "Token")]
        public byte[] Token;
    }
}
