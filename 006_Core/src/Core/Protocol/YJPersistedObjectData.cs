/*
 * Extends the client object data with the page, nullable slot and timestamp under which it was
 * persisted.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    // : YJClientObjectData
    [DataContract]
    public class YJPersistedObjectData : YJClientObjectData
    {
        [DataMember(Name = "Slot")]
        public int? Slot;

        [DataMember(Name = "Page")]
        public string Page;

        [DataMember(Name = "Timestamp")]
        public long Timestamp;

    }
}
