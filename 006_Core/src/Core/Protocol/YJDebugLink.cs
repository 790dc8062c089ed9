/*
 * Data contract bundling a device, an identity and a key as three strings under same-named keys.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJDebugLink
    {
        [DataMember(Name = "Device")]
        public String Device;

        [DataMember(Name = "Identity")]
        public String Identity;

        [DataMember(Name = "Key")]
        public String Key;
    }
}
