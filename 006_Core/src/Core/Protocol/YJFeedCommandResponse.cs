/*
 * Answers a feed command with a response type string and raw response bytes.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJFeedCommandResponse
    {
        [DataMember(Name = "ResponseType")]
        public string ResponseType;

        [DataMember(Name = "ResponseData")]
        public byte[] ResponseData;
    }
}
