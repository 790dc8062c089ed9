/*
 * Pairs an identity string with a device token string under same-named keys.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJIdentityAndDevice
    {
        [DataMember(Name = "Identity")]
        public string Identity;

        [DataMember(Name = "DeviceToken")]
        public string DeviceToken;
    }
}
