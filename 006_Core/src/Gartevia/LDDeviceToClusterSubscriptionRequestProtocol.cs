/*
 * Carries a single subscription-creation request under the key u, in the field named
 * GetSubscriptionUrl.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterSubscriptionRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "u")] public LDCreateSubscriptionRequest GetSubscriptionUrl;
    }
}
