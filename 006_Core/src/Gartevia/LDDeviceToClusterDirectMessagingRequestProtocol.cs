/*
 * Carries direct-messaging requests under the keys sf, sm and sp. Changing any Name changes the
 * JSON that peers must read.
 */
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterDirectMessagingRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "sf")] public LDGetDirectFeedRequest GetSmsFeedRequest;
        [DataMember(Name = "sm")] public LDSendDirectMessageRequest SendSmsMessageRequest;
        [DataMember(Name = "sp")] public LDSetSmsParticipationRequest SetSmsParticipationRequest;
    }
}
