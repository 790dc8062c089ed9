/*
 * Holds a URL, its headers as a string-to-string map, an operation id and an existing source; the
 * field OperationId serializes under the key OperationID.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJBlobTicket
    {
        [DataMember(Name = "Url")]
        public string Url;

        [DataMember(Name = "Headers")]
        public Dictionary<string, string> Headers;

        [DataMember(Name = "OperationID")]
        public string OperationId;

        [DataMember(Name = "ExistingSource")]
        public string ExistingSource;
    }
}
