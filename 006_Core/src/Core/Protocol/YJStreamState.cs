/*
 * Holds a connection number and a nullable AckKey; YJPersistedObjectStream extends it with
 * objects.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJStreamState
    {
        [DataMember(Name = "Connection")]
        public int Connection;

        [DataMember(Name = "AckKey")]
        public int? AckKey;
    }
}
