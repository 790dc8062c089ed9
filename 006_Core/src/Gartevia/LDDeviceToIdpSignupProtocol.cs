/*
 * Defines two identity-provider request envelopes. One handles sign-up, sign-in, token and code
 * confirmation, SSO tokens and identity linking. The other handles account administration such as
 * bans, blocks, name and picture changes, logouts and record lookups. Each is a set of payload
 * fields that the serializer writes under the short key in its DataMember Name. Many keys differ
 * only by letter case, so anything reading this JSON must match those Names exactly.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToIdpSignupRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "r")] public LDRegisterWithTokenRequest RegisterWithTokenRequest;
        [DataMember(Name = "c")] public LDConfirmTokenRequest ConfirmTokenRequest;
        [DataMember(Name = "o")] public LDRegisterWithOAuthRequest RegisterWithOAuthRequest;
        [DataMember(Name = "i")] public LDGetLinkedIdentitiesRequest GetLinkedIdentitiesRequest;
        [DataMember(Name = "l")] public LDCheckIdentityLinkedRequest CheckLinkedIdentityRequest;
        [DataMember(Name = "u")] public LDUnlinkIdentityRequest UnlinkIdentityRequest;
        /// <summary>
        /// O, C and S are distinct from the lower-case o, c and s in this class, and lower-casing
        /// any of them would duplicate an existing key.
        /// </summary>
        [DataMember(Name = "O")] public LDLinkOmletIdentityRequest LinkOmletIdentityRequest;
        [DataMember(Name = "s")] public LDGetAppSigninLinkRequest GetAppSigninLinkRequest;
        [DataMember(Name = "C")] public LDConfirmAuthCodeRequest ConfirmAuthCodeRequest;
        [DataMember(Name = "S")] public LDGetSigninLinkRequest GetSigninLinkRequest;
        [DataMember(Name = "cc")] public LDConfirmSigninCodeRequest ConfirmSigninCodeRequest;
        [DataMember(Name = "so")] public LDGetSSOTokenRequest GetSSOTokenRequest;
        [DataMember(Name = "cs")] public LDCheckSSOTokenRequest CheckSSOTokenRequest;
        [DataMember(Name = "ao")] public LDConfirmSSOTokenRequest ConfirmSSOTokenRequest;

        /// <summary>
        /// The dp field is a push payload, not a request, carried in the same sign-up envelope.
        /// </summary>
        [DataMember(Name = "dp")] public LDDeviceRegistrationStateChangedPush DeviceRegistrationStateChangedPush;
    }

    /// <summary>
    /// Administrative envelope whose keys are resolved separately from the sign-up envelope, so u
    /// and i name different payloads in each.
    /// </summary>
    [DataContract]
    public class LDDeviceToIdpAdministrativeRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "u")] public LDUnblockIdentityRequest UnblockIdentity;
        [DataMember(Name = "e")] public LDGetEmailLoginLinkRequest GetEmailLoginLink;
        [DataMember(Name = "a")] public LDGetAccountDetailsByAccountRequest GetDetailsByAccount;
        [DataMember(Name = "i")] public LDGetAccountDetailsByIdentityRequest GetDetailsByIdentity;
        [DataMember(Name = "I")] public LDGetIdentityRecordsRequest GetIdentityRecordsRequest;
        [DataMember(Name = "f")] public LDListFlaggedUsersRequest ListFlaggedUsers;
        [DataMember(Name = "n")] public LDChangeUserNameRequest ChangeUserName;
        [DataMember(Name = "p")] public LDChangeUserProfilePictureRequest ChangeUserPicture;
        [DataMember(Name = "g")] public LDDisableUserGameChallengeRequest DisableGameChallenge;
        [DataMember(Name = "l")] public LDLogUserOutRequest LogUserOut;
        [DataMember(Name = "d")] public LDGetDeviceRecordsRequest GetDeviceRecords;

        [DataMember(Name = "ds")] public LDDeleteScheduledJobRequest DeleteScheduledJobRequest;

        [DataMember(Name = "cf")] public LDCreateCountryWideFeedRequest CreateCountryWideFeedRequest;

        /// <summary>
        /// The bu and uu keys pair ban with unban, uu is distinct from u above, and the app-scoped
        /// variants below add an a.
        /// </summary>
        [DataMember(Name = "bu")] public LDAdminBanUserRequest BanUserRequest;
        [DataMember(Name = "uu")] public LDAdminUnbanUserRequest UnbanUserRequest;

        [DataMember(Name = "bua")] public LDAdminBanUserFromAppRequest BanUserFromAppRequest;
        [DataMember(Name = "uua")] public LDAdminUnbanUserFromAppRequest UnbanUserFromAppRequest;

        [DataMember(Name = "blu")] public LDAdminBlockUserRequest BlockUserRequest;

        [DataMember(Name = "gp")] public LDGetPermissionsRequest GetPermissionsRequest;
    }
}
