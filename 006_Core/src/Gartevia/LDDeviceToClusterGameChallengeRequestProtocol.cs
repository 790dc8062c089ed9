/*
 * Collects game-challenge requests for opting in, finding gamers, updating location, completing,
 * extending and checking opt-in. Each request is a payload field with its own short DataMember
 * key.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterGameChallengeRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "o")] public LDOptInForAllGamesChallengesRequest OptInForAllGamesChallengesRequest;
        [DataMember(Name = "f")] public LDFindGamersRequest FindGamers;
        [DataMember(Name = "u")] public LDUpdateChallengeLocationRequest UpdateChallengeLocation;
        [DataMember(Name = "d")] public LDGameChallengeCompleteRequest GameChallengeComplete;
        [DataMember(Name = "c")] public LDExtendChallengeRequest GameChallenge;
        [DataMember(Name = "co")] public LDCheckAccountOptedInRequest CheckAccountOptedIn;

        /// <summary>
        /// The ogs and fgs keys are members separate from o and f, so both variants can be set in
        /// one envelope.
        /// </summary>
        [DataMember(Name = "ogs")] public LDOptInForGSChallengesRequest OptInForGSChallengesRequest;
        [DataMember(Name = "fgs")] public LDFindGamersGSRequest FindGamersGSRequest;
    }
}
