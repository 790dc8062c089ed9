/*
 * Wraps one expiry value as a 64-bit number under Expires.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJExpires
    {
        [DataMember(Name = "Expires")]
        public long Expires;
    }
}
