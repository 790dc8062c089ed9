/*
 * Describes a client by version, locale and package list, with a location given as two nullable
 * doubles that may each be absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJRegistration
    {
        [DataMember(Name = "ClientVersion")]
        public string ClientVersion;

        [DataMember(Name = "Locale")]
        public string Locale;

        [DataMember(Name = "Packages")]
        public List<string> Packages;

        [DataMember(Name = "Latitude")]
        public double? Latitude;

        [DataMember(Name = "Longitude")]
        public double? Longitude;
    }
}
