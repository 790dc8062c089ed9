/*
 * Data contract wrapping a single 64-bit timestamp under the key Timestamp.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJChatterRecord
    {
        [DataMember(Name = "Timestamp")]
        public long Timestamp;
    }
}
