/*
 * Holds a list of tags with a type string; YJTagMap extends it with more lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJTagList
    {
        [DataMember(Name = "Tags")]
        public List<string> Tags;

        [DataMember(Name = "Type")]
        public string Type;
    }
}
