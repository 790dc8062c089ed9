/*
 * Reports a persisted object's reference, its timestamp and whether it was flagged as a duplicate.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJPersistRecord
    {
        [DataMember(Name = "Reference")]
        public YJObjectReference Reference;

        [DataMember(Name = "Timestamp")]
        public long Timestamp;

        [DataMember(Name = "Duplicate")]
        public bool Duplicate;
    }
}
