/*
 * Data contract wrapping one document name under the key Document.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJDocumentReference
    {
        [DataMember(Name = "Document")]
        public string Document;
    }
}
