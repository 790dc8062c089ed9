/*
 * Holds the high-score requests for getting a score, reporting a score and listing top scores,
 * serialized under the keys hs, rs and ts.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterHighScoreRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "hs")] public LDGetHighScoreRequest GetHighScoreRequest;
        [DataMember(Name = "rs")] public LDReportScoreRequest ReportScoreRequest;
        [DataMember(Name = "ts")] public LDGetTopScoresRequest GetTopScoresRequest;
    }
}
