/*
 * Points to a hosted blob by its Brl string and its hash bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJHostedBlob
    {
        [DataMember(Name = "Brl")]
        public String Brl;

        [DataMember(Name = "Hash")]
        public byte[] Hash;
    }
}
