/*
 * Describes a device registration: device token, owned identities, minimum API version and a
 * 64-bit protocol version. Two fields serialize under other names: Redirect as AppRedirectUrl and
 * Frontend as FrontendUrl.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Core.Protocol
{
    [DataContract]
    public class YJDeviceRegistration
    {
        [DataMember(Name = "DeviceToken")]
        public string DeviceToken;

        [DataMember(Name = "OwnedIdentities")]
        public List<string> OwnedIdentities;

        [DataMember(Name = "AppRedirectUrl")]
        public string Redirect;

        [DataMember(Name = "MinimumApiVersion")]
        public int MinimumApiVersion;

        [DataMember(Name = "FrontendUrl")]
        public string Frontend;

        [DataMember(Name = "ProtocolVersion")]
        public Int64 ProtocolVersion;
    }
}
