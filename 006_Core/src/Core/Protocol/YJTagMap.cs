/*
 * Extends YJTagList with a string-to-string map under Names and two further string lists,
 * Chattables and Placeables.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJTagMap : YJTagList
    {
        [DataMember(Name = "Names")]
        public Dictionary<string, string> Names;

        [DataMember(Name = "Chattables")]
        public List<string> Chattables;

        [DataMember(Name = "Placeables")]
        public List<string> Placeables;
    }
}
