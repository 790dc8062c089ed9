/*
 * Names a document and a command to run on it, with its parameters passed as one string.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJDocumentUpdateRequest
    {
        [DataMember(Name = "Document")]
        public string Document;

        [DataMember(Name = "Command")]
        public string Command;

        [DataMember(Name = "Parameters")]
        public string Parameters;
    }
}
