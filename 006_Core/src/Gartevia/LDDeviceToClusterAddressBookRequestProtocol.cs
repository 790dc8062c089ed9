/*
 * Declares the device envelope for address-book requests. Each field carries one request payload,
 * and the serializer writes it under the short key in its DataMember Name.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterAddressBookRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "u")] public LDUploadAddressBookEntriesRequest UploadEntriesRequest;
        [DataMember(Name = "c")] public LDGetContactProfileRequest GetContactProfileRequest;
        [DataMember(Name = "a")] public LDGetAddMeLinkRequest GetAddMeLinkRequest;
        [DataMember(Name = "m")] public LDMutualAddContactByTokenRequest MutualAddContact;
    }
}
