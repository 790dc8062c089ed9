/*
 * Adds a list of YJPersistedObjectData to the Connection and AckKey fields of YJStreamState.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    // : YJStreamState
    [DataContract]
    public class YJPersistedObjectStream : YJStreamState
    {
        [DataMember(Name = "Objects")]
        public List<YJPersistedObjectData> Objects;
    }
}
