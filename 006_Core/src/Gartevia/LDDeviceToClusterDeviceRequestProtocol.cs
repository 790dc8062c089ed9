/*
 * Wraps the delete-device, add-device and set-timeout requests in one envelope whose fields
 * serialize under the keys d, c and t.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterDeviceRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "d")] public LDDeleteDeviceRequest DeleteDeviceRequest;
        [DataMember(Name = "c")] public LDAddDeviceRequest AddDeviceRequest;
        [DataMember(Name = "t")] public LDSetDingTimeoutRequest SetDingTimeoutRequest;
    }
}
