/*
 * Wraps a single string under the key Value for serialization.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJStringValue
    {
        [DataMember(Name = "Value")]
        public string Value;
    }
}
