/*
 * Base for response containers. It carries a sequence number, an error code and detail, handshake
 * challenge replies, and simple and ping replies, each under a symbol key, plus an unserialized
 * completion hook.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Gartevia
{
    [DataContract]
    public class LDResponseContainerBase : LDJSONLoggable
    {
        [DataMember(Name = "#")] public long SequenceNumber;

        [DataMember(Name = "!")] public string ErrorCode;
        [DataMember(Name = "!!")] public string ErrorDetail;

        [DataMember(Name = "*")] public LDHelloChallengeResponse HelloChallenge;
        [DataMember(Name = "+")] public LDCompleteChallengeResponse CompleteChallenge;

        [DataMember(Name = "=")] public LDSimpleResponse Simple;
        [DataMember(Name = "-")] public LDPingResponse Ping;

        /// <summary>
        /// IgnoreDataMember keeps this field out of the JSON. It has no initializer, so it stays
        /// null after deserialization until code assigns it.
        /// </summary>
        [IgnoreDataMember]
        public TaskCompletionSource<object> SessionCompleted;
    }
}
