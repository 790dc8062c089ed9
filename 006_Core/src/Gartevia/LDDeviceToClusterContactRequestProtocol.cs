/*
 * Groups four contact-management request payloads into one serializable envelope. Because
 * DataContract is present, only DataMember fields are written, each under its one-letter key.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterContactRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "o")] public LDOverwriteContactRequest OverwriteContactsRequest;
        [DataMember(Name = "r")] public LDRemoveContactRequest RemoveContactRequest;
        [DataMember(Name = "b")] public LDBlockContactRequest BlockContactRequest;
        [DataMember(Name = "u")] public LDUnblockContactRequest UnblockContactRequest;
    }
}
