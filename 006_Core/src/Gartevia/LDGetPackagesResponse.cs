/*
 * Returns a list of package infos under the upper-case key I.
 */
using System.Collections.Generic;
using Chaos.NaCl;
using Gartevia;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDGetPackagesResponse : LDJSONLoggable
    {
        [DataMember(Name = "I")]
        public List<LDPackageInfo> PackageInfos;
    }
}
