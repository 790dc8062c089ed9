/*
 * Bundles unrelated device requests under short keys: story-from-URL, image search, failure and
 * event reports, flagging a user, playground creation, the feedback account and extra versions.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterMiscellaneousRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "wl")] public LDUrlToStoryRequest UrlToStoryRequest;
        [DataMember(Name = "is")] public LDImageSearchRequest ImageSearchRequest;
        [DataMember(Name = "f")] public LDFailureReportRequest FailureReport;
        [DataMember(Name = "R")] public LDEventReportRequest EventReport;
        [DataMember(Name = "F")] public LDFlagUserRequest FlagUser;
        [DataMember(Name = "p")] public LDCreatePlaygroundRequest CreatePlaygroundRequest;
        /// <summary>
        /// The message envelope also uses gf, but keys are scoped per class, so the two do not
        /// collide.
        /// </summary>
        [DataMember(Name = "gf")] public LDGetFeedbackAccountRequest GetFeedbackAccount;
        [DataMember(Name = "e")] public LDGetExtraVersionsRequest GetExtraVersions;
    }
}
