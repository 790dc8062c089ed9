/*
 * Defines the response envelopes for the sign-up and administrative identity-provider calls. Each
 * response payload is serialized under its own short key, scoped to its class.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToIdpSignupResponseProtocol : LDResponseProtocolBase
    {
        [DataMember(Name = "a")] public LDAccountDetailsResponse AccountDetailsResponse;
        [DataMember(Name = "i")] public LDGetLinkedIdentitiesResponse GetLinkedIdentitiesResponse;
        [DataMember(Name = "s")] public LDGetAppSigninLinkResponse GetAppSigninLinkResponse;
        [DataMember(Name = "S")] public LDGetSigninLinkResponse GetSigninLinkResponse;
        [DataMember(Name = "c")] public LDCheckSSOTokenResponse CheckSSOTokenResponse;

    }

    [DataContract]
    public class LDDeviceToIdpAdministrativeResponseProtocol : LDResponseProtocolBase
    {
        /// <summary>
        /// Both envelopes put LDAccountDetailsResponse under the key a.
        /// </summary>
        [DataMember(Name = "a")] public LDAccountDetailsResponse AccountDetailsResponse;
        [DataMember(Name = "I")] public LDGetIdentityRecordsResponse GetIdentityRecordsResponse;
        [DataMember(Name = "f")] public LDListFlaggedUsersResponse ListFlaggedUsers;
        [DataMember(Name = "d")] public LDGetDeviceRecordsResponse GetDeviceRecords;

        [DataMember(Name = "gp")] public LDGetPermissionsResponse GetPermissionsResponse;
    }
}
