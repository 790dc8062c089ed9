/*
 * Defines the device envelope for cloud-sync configuration calls. DataContract attributes map each
 * of its four payload fields to a one-letter wire key.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterCloudSyncRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "g")] public LDGetCloudConfigRequest GetCloudConfigRequest;
        [DataMember(Name = "s")] public LDSetCloudConfigRequest SetCloudConfigRequest;
        [DataMember(Name = "r")] public LDRefreshCloudConfigRequest RefreshCloudConfigRequest;
        [DataMember(Name = "d")] public LDDisconnectCloudSyncRequest DisconnectCloudSyncRequest;
    }
}
