using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using C5;
using Newtonsoft.Json;
using Chaos.NaCl;

namespace Gartevia
{
    #region Account

    #region CheckSSOToken

    /// <summary>
    /// Request to check a sign-in token for an account. Each DataMember Name is the key used on the
    /// wire, so changing it breaks messages from the other side, while the C# field name can change
    /// freely.
    /// </summary>
    [DataContract]
    public class LDCheckSSOTokenRequest : LDJSONLoggable
    {
        /// <summary>
        /// Key "a" holds the account that the token is checked against.
        /// </summary>
        [DataMember (Name = "a")]
        public string Account;

        [DataMember (Name = "t")]
        public string Token;
    }

    #endregion

    #region ConfirmSSOToken

    /// <summary>
    /// Same shape and keys as the check request; only the class tells the two operations apart.
    /// </summary>
    [DataContract]
    public class LDConfirmSSOTokenRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string Account;

        [DataMember (Name = "t")]
        public string Token;
    }

    #endregion

    #region DeviceRegistrationStateChangedPush

    /// <summary>
    /// Has no fields, so the message carries nothing beyond its type.
    /// </summary>
    [DataContract]
    public class LDDeviceRegistrationStateChangedPush : LDJSONLoggable
    {
    }

    #endregion

    #endregion

    #region Admin

    #region AdminUnblockIdentity

    /// <summary>
    /// Unblocks an identity by an admin.
    /// </summary>
    [DataContract]
    public class LDUnblockIdentityRequest : LDJSONLoggable
    {
        /// <summary>
        /// The identity.
        /// </summary>
        [DataMember (Name = "i")]
        public LDIdentity Identity;

        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;
    }

    #endregion

    #region AdminGetEmailLoginLink

    /// <summary>
    /// Gets an email link to login an account by the identity supplied.
    /// </summary>
    [DataContract]
    public class LDGetEmailLoginLinkRequest : LDJSONLoggable
    {
        /// <summary>
        /// The identity requesting the login link.
        /// </summary>
        [DataMember (Name = "i")]
        public LDIdentity Identity;

        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;
    }

    #endregion

    #region AdminGetAccountDetails

    /// <summary>
    /// Gets information about an account.
    /// </summary>
    [DataContract]
    public class LDGetAccountDetailsByAccountRequest : LDJSONLoggable
    {
        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;

        /// <summary>
        /// The account to lookup.
        /// </summary>
        [DataMember (Name = "A")]
        public string AccountToLookup;
    }

    /// <summary>
    /// Gets information about an identity.
    /// </summary>
    [DataContract]
    public class LDGetAccountDetailsByIdentityRequest : LDJSONLoggable
    {
        /// <summary>
        /// The identity to lookup.
        /// </summary>
        [DataMember (Name = "i")]
        public LDIdentity Identity;

        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;
    }

    #endregion

    #region AdminGetIdentityRecords

    /// <summary>
    /// Gets the records pertaining to an identity (who invited them, who vouched for them, etc.)
    /// </summary>
    [DataContract]
    public class LDGetIdentityRecordsRequest : LDJSONLoggable
    {
        /// <summary>
        /// The identity.
        /// </summary>
        [DataMember (Name = "i")]
        public LDIdentity Identity;

        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;
    }

    #endregion

    #region AdminListFlaggedUsers

    /// <summary>
    /// Gets the list of flagged users within this time range.
    /// </summary>
    [DataContract]
    public class LDListFlaggedUsersRequest : LDJSONLoggable
    {
        /// <summary>
        /// The end UTC millis.
        /// </summary>
        [DataMember (Name = "e")]
        public long End;

        /// <summary>
        /// The start UTC millis.
        /// </summary>
        [DataMember (Name = "s")]
        public long Start;

        /// <summary>
        /// The continuation key. The server will return up to 100 results. If there's more, pass in the continuation key to resume where the server stopped. If this value is not present, the server will work backwards from End to Start.
        /// </summary>
        [DataMember (Name = "k")]
        public byte[] ContinuationKey;

        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;
    }

    #endregion

    #region AdminChangeUserName

    /// <summary>
    /// Changes the user name.
    /// </summary>
    [DataContract]
    public class LDChangeUserNameRequest : LDJSONLoggable
    {
        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;

        /// <summary>
        /// The account to change the name of.
        /// </summary>
        [DataMember (Name = "A")]
        public string Account;

        /// <summary>
        /// The name to change to. Cannot be blank or null.
        /// </summary>
        [DataMember (Name = "n")]
        public string Name;
    }

    #endregion

    #region AdminChangeUserProfilePicture

    /// <summary>
    /// Changes the user profile picture.
    /// </summary>
    [DataContract]
    public class LDChangeUserProfilePictureRequest : LDJSONLoggable
    {
        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;

        /// <summary>
        /// The account to change the profile picture of.
        /// </summary>
        [DataMember (Name = "A")]
        public string Account;

        /// <summary>
        /// Key "p" holds the blob link to the new picture as a string, in the same form as the feed
        /// thumbnail and video requests.
        /// </summary>
        [DataMember (Name = "p")]
        public string BlobLinkString;

        /// <summary>
        /// Hash of the decrypted picture content, sent next to the blob link.
        /// </summary>
        [DataMember (Name = "d")]
        public byte[] DecryptedHash;
    }

    #endregion

    #region AdminDisableUserGameChallenge

    /// <summary>
    /// Removes all user game challenge authorization.
    /// </summary>
    [DataContract]
    public class LDDisableUserGameChallengeRequest : LDJSONLoggable
    {
        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;

        /// <summary>
        /// The account to disable game challenges for.
        /// </summary>
        [DataMember (Name = "A")]
        public string Account;
    }

    #endregion

    #region AdminLogUserOut

    /// <summary>
    /// Logs an user out of all devices.
    /// </summary>
    [DataContract]
    public class LDLogUserOutRequest : LDJSONLoggable
    {
        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;

        /// <summary>
        /// The account to log out.
        /// </summary>
        [DataMember (Name = "A")]
        public string Account;
    }

    #endregion

    #region AdminGetDeviceRecords

    /// <summary>
    /// Gets the devices the user has logged in with.
    /// </summary>
    [DataContract]
    public class LDGetDeviceRecordsRequest : LDJSONLoggable
    {
        /// <summary>
        /// The device device advertising identifier. iOS: IDFA; Android: ADID.
        /// </summary>
        [DataMember (Name = "i")]
        public string Device;

        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;
    }

    #endregion

    #region AdminDeleteScheduledJob

    /// <summary>
    /// Deletes a scheduled job.
    /// </summary>
    [DataContract]
    public class LDDeleteScheduledJobRequest : LDJSONLoggable
    {
        /// <summary>
        /// The admin account doing this.
        /// </summary>
        [DataMember (Name = "a")]
        public string AdminAccount;

        /// <summary>
        /// The cluster this job is located at.
        /// </summary>
        [DataMember (Name = "c")]
        public string Cluster;

        /// <summary>
        /// The job identifier. This is a high entropy string.
        /// </summary>
        [DataMember (Name = "id")]
        public byte[] JobId;

        /// <summary>
        /// The job identifier as a redis string. This is a high entropy string.
        /// </summary>
        [DataMember (Name = "s")]
        public string JobIdAsRedisString;
    }

    #endregion

    #endregion

    #region Responses

    #region Simple

    /// <summary>
    /// This is the only class here that does not derive from LDJSONLoggable. Value is typed as
    /// object, so its runtime type decides how it is serialized.
    /// </summary>
    [DataContract]
    public class LDSimpleResponse
    {
        [DataMember (Name = "v")]
        public object Value;
    }

    #endregion

    #region Ping

    /// <summary>
    /// Reply to a ping that carries the address the server saw and the server's clock.
    /// </summary>
    [DataContract]
    public class LDPingResponse : LDJSONLoggable
    {
        [DataMember (Name = "i")]
        public string ObservedIp;

        /// <summary>
        /// Server time in UTC milliseconds, which a caller can compare with its own clock.
        /// </summary>
        [DataMember (Name = "t")]
        public long UtcMillis;
    }

    #endregion

    #region Common response

    /// <summary>
    /// Adds no fields of its own to LDJSONLoggable.
    /// </summary>
    [DataContract]
    public class LDResponseProtocolBase : LDJSONLoggable
    {
    }

    #endregion

    #region GetAccountDetails

    [DataContract]
    public class LDAccountDetailsResponse : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public LDAccountDetails AccountDetails;

        /// <summary>
        /// How the request answered by this response went, and why it was refused, as the client
        /// that waited on it reports them (WsRpcClient.SendRequest); not sent on the wire.
        /// </summary>
        [IgnoreDataMember]
        public LDNotificationStat Stat;

        [IgnoreDataMember]
        public string ErrorMessage;

        /// <summary>
        /// Nullable, so a missing key stays null and is kept apart from an explicit false.
        /// </summary>
        [DataMember (Name = "l")]
        public bool? WasLegacy;

        [DataMember (Name = "i")]
        public byte[] AppId;

        /// <summary>
        /// Key "S" is uppercase and separate from any lowercase "s".
        /// </summary>
        [DataMember (Name = "S")]
        public List<string> Scopes;
    }

    #endregion

    #region AdminGetLinkedIdentities

    [DataContract]
    public class LDGetLinkedIdentitiesResponse : LDJSONLoggable
    {
        /// <summary>
        /// Key "I" is uppercase and separate from the lowercase "i" used for single identities
        /// elsewhere.
        /// </summary>
        [DataMember (Name = "I")]
        public List<LDIdentity> Identities;
    }

    #endregion

    #region AdminGetAppSigninLink

    [DataContract]
    public class LDGetAppSigninLinkResponse : LDJSONLoggable
    {
        [DataMember (Name = "l")]
        public string Link;

        [DataMember (Name = "s")]
        public string Status;

        [DataMember (Name = "r")]
        public string RegisterAuthCode;

        /// <summary>
        /// Nests a full account details response under key "a".
        /// </summary>
        [DataMember (Name = "a")]
        public LDAccountDetailsResponse AccountDetailsResponse;
    }

    #endregion

    #region AdminGetSigninLink

    /// <summary>
    /// Gets the link to signin for testing purposes.
    /// </summary>
    [DataContract]
    public class LDGetSigninLinkResponse : LDJSONLoggable
    {
        /// <summary>
        /// The signin link.
        /// </summary>
        [DataMember (Name = "l")]
        public string Link;
    }

    #endregion

    #region CheckSSOToken

    /// <summary>
    /// Reply to a token check. It describes the app asking for access, the scopes it asks for and
    /// the identity involved.
    /// </summary>
    [DataContract]
    public class LDCheckSSOTokenResponse : LDJSONLoggable
    {
        [DataMember (Name = "n")]
        public string AppName;

        [DataMember (Name = "p")]
        public string AppIconDirectLink;

        [DataMember (Name = "S")]
        public List<string> Scopes;

        [DataMember (Name = "i")]
        public LDIdentity Identity;

        /// <summary>
        /// Auth code sent back together with the app and scope details.
        /// </summary>
        [DataMember (Name = "c")]
        public string AuthCode;
    }

    #endregion

    #region AdminGetIdentityRecords

    /// <summary>
    /// Gets the records pertaining to an identity (who invited them, who vouched for them, etc.)
    /// </summary>
    [DataContract]
    public class LDGetIdentityRecordsResponse : LDJSONLoggable
    {
        /// <summary>
        /// Records are sent as plain strings.
        /// </summary>
        [DataMember (Name = "r")]
        public List<string> Records;
    }

    /// <summary>
    /// Gets the list of flagged users within this time range.
    /// </summary>
    [DataContract]
    public class LDListFlaggedUsersResponse : LDJSONLoggable
    {
        /// <summary>
        /// The flagged user details.
        /// </summary>
        [DataMember (Name = "d")]
        public List<LDFlaggedDetails> Details;

        /// <summary>
        /// The continuation key. The server will return up to 100 results. If there's more, pass in the continuation key to resume where the server stopped. If this value is not present, the server has no more to send.
        /// </summary>
        [DataMember (Name = "k")]
        public byte[] ContinuationKey;
    }

    #endregion

    #region AdminGetPermissions

    /// <summary>
    /// Reply to LDGetPermissionsRequest.
    /// </summary>
    [DataContract]
    public class LDGetPermissionsResponse : LDJSONLoggable
    {
        /// <summary>
        /// The only two-letter key in the responses.
        /// </summary>
        [DataMember (Name = "pp")]
        public LDPrettyPermissions PrettyPermissions;
    }

    #endregion

    #region AdminGetDeviceRecords

    /// <summary>
    /// Gets the devices the user has logged in with.
    /// </summary>
    [DataContract]
    public class LDGetDeviceRecordsResponse : LDJSONLoggable
    {
        /// <summary>
        /// Device records are sent as plain strings, in the same form as identity records.
        /// </summary>
        [DataMember (Name = "r")]
        public List<string> Records;
    }

    #endregion

    #endregion

    #region Hello

    /// <summary>
    /// Carries both directions of the handshake: the challenge sent by the source and the answer
    /// from the destination.
    /// </summary>
    [DataContract]
    public class LDHelloChallengeResponse : LDJSONLoggable
    {
        [DataMember (Name = "c")]
        public byte[] SourceChallenge;

        [DataMember (Name = "r")]
        public byte[] DestinationResponse;
    }

    #endregion

    #region CompleteChallenge

    [DataContract]
    public class LDCompleteChallengeResponse : LDJSONLoggable
    {
        /// <summary>
        /// Returned once the challenge completes.
        /// </summary>
        [DataMember (Name = "l")]
        public string LocationIndicator;

        /// <summary>
        /// The handshake message of LDCompleteChallenge as the server decrypted and re-encrypted
        /// it; UnderCoercion is 1 where the server reports that it answers under coercion.
        /// </summary>
        [DataMember (Name = "re")]
        public byte[] Response;

        [DataMember (Name = "u")]
        public int UnderCoercion;
    }

    #endregion

    #region CreatFeedRequest

    [DataContract]
    public class LDCreateFeedRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region GetMessagesSinceRequest

    /// <summary>
    /// Fetches messages in a feed after Timestamp. It has the same shape as the "before" request,
    /// so only the class sets the direction.
    /// </summary>
    [DataContract]
    public class LDGetMessagesSinceRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        /// <summary>
        /// Reference time for the query; the "before" request uses the same key and type.
        /// </summary>
        [DataMember (Name = "t")]
        public long Timestamp;
    }

    #endregion

    #region GetMessagesBeforeRequest

    /// <summary>
    /// Mirror of the "since" request, with the opposite direction.
    /// </summary>
    [DataContract]
    public class LDGetMessagesBeforeRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "t")]
        public long Timestamp;
    }

    #endregion

    #region GetMessagesByTypeRequest

    /// <summary>
    /// Messages of one type in a feed, fetched in pages.
    /// </summary>
    [DataContract]
    public class LDGetMessagesByTypeRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
        [DataMember (Name = "t")]
        public string Type;
        /// <summary>
        /// Page token. Leave it null on the first call, then send back the value the server
        /// returned to get the next page.
        /// </summary>
        [DataMember (Name = "n")]
        public byte[] NextResult;
    }

    #endregion

    #region GetMessageByIdRequest

    [DataContract]
    public class LDGetMessageByIdRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "i")]
        public LDTypedId Id;
    }

    #endregion

    #region AddMessageRequest

    /// <summary>
    /// Adds a message to a feed under a caller-chosen typed id, starting at Version.
    /// </summary>
    [DataContract]
    public class LDAddMessageRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "i")]
        public LDTypedId Id;

        [DataMember (Name = "b")]
        public byte[] Body;

        /// <summary>
        /// Starting version of the message; update and overwrite requests use version numbers to
        /// match it.
        /// </summary>
        [DataMember (Name = "v")]
        public long Version;

        /// <summary>
        /// Plain bool, so an unset value goes out as false, not as a missing key.
        /// </summary>
        [DataMember (Name = "w")]
        public bool AnyMemberWritable;

        /// <summary>
        /// Nullable: left null, the key is omitted. This is kept apart from false.
        /// </summary>
        [DataMember (Name = "d")]
        public bool? FromDevice;
    }

    #endregion

    #region UpdateMessageRequest

    /// <summary>
    /// Update that names the version it expects (OldVersion) and the version to move to
    /// (NewVersion).
    /// </summary>
    [DataContract]
    public class LDUpdateMessageRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "i")]
        public LDTypedId Id;

        [DataMember (Name = "b")]
        public byte[] Body;

        [DataMember (Name = "w")]
        public bool AnyMemberWritable;

        /// <summary>
        /// Must match the version stored on the message that the caller last read.
        /// </summary>
        [DataMember (Name = "o")]
        public long OldVersion;

        /// <summary>
        /// Version the message takes after this update.
        /// </summary>
        [DataMember (Name = "n")]
        public long NewVersion;

        [DataMember (Name = "d")]
        public bool? FromDevice;
    }

    #endregion

    #region OverwriteMessageRequest

    /// <summary>
    /// Unlike update, this takes a single Version and no expected old version. It also carries
    /// Metadata, which the add and update requests do not.
    /// </summary>
    [DataContract]
    public class LDOverwriteMessageRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "i")]
        public LDTypedId Id;

        [DataMember (Name = "b")]
        public byte[] Body;

        [DataMember (Name = "v")]
        public long Version;

        [DataMember (Name = "w")]
        public bool AnyMemberWritable;

        /// <summary>
        /// Raw metadata bytes stored with the message.
        /// </summary>
        [DataMember (Name = "m")]
        public byte[] Metadata;

        [DataMember (Name = "d")]
        public bool? FromDevice;
    }

    #endregion

    #region DeleteMessageRequest

    [DataContract]
    public class LDDeleteMessageRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "i")]
        public LDTypedId Id;
    }

    #endregion

    #region SubscribeFeedRequest

    [DataContract]
    public class LDSubscribeFeedRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region UnsubscribeFeedRequest

    [DataContract]
    public class LDUnsubscribeFeedRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region SubscribeFeedRealtimeRequest

    /// <summary>
    /// Realtime subscription is its own request, separate from LDSubscribeFeedRequest.
    /// </summary>
    [DataContract]
    public class LDSubscribeFeedRealtimeRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region UnsubscribeFeedRealtimeRequest

    [DataContract]
    public class LDUnsubscribeFeedRealtimeRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region AddMemberRequest

    /// <summary>
    /// Adds a member to a feed with the access given by Acl.
    /// </summary>
    [DataContract]
    public class LDAddMemberRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        /// <summary>
        /// Member is a plain account string, not an LDIdentity.
        /// </summary>
        [DataMember (Name = "m")]
        public string Member;

        [DataMember (Name = "A")]
        public LDAcl Acl;
    }

    #endregion

    #region RemoveMemberRequest

    [DataContract]
    public class LDRemoveMemberRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "m")]
        public string Member;

        /// <summary>
        /// Acl is also sent on removal, under the same key "A" as in the add request.
        /// </summary>
        [DataMember (Name = "A")]
        public LDAcl Acl;
    }

    #endregion

    #region SetFeedNameRequest

    [DataContract]
    public class LDSetFeedNameRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "n")]
        public string Name;
    }

    #endregion

    #region SetFeedThumbnailRequest

    [DataContract]
    public class LDSetFeedThumbnailRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        /// <summary>
        /// Blob link as a string, plus the hash of the decrypted content in "d". The video and
        /// profile picture requests use the same pairing.
        /// </summary>
        [DataMember (Name = "p")]
        public string BlobLinkString;

        [DataMember (Name = "d")]
        public byte[] DecryptedHash;
    }

    #endregion

    #region SetFeedVideoRequest

    [DataContract]
    public class LDSetFeedVideoRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "p")]
        public string BlobLinkString;

        [DataMember (Name = "d")]
        public byte[] DecryptedHash;
    }

    #endregion

    #region SendRealtime

    /// <summary>
    /// Sends a realtime message to a feed. Type is a free string tagging the body.
    /// </summary>
    [DataContract]
    public class LDSendRealtimeRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "t")]
        public string Type;

        [DataMember (Name = "b")]
        public byte[] Body;
    }

    #endregion

    #region SendRealtimeToAccounts

    /// <summary>
    /// Derives from LDClusterPartitionableRpcRequest rather than LDJSONLoggable, and targets a list
    /// of accounts instead of a feed.
    /// </summary>
    [DataContract]
    public class LDSendRealtimeToAccountsRequest : LDClusterPartitionableRpcRequest
    {
        /// <summary>
        /// Accounts that receive the message; the body and type are the same for each one.
        /// </summary>
        [DataMember (Name = "a")]
        public List<string> Accounts;

        [DataMember (Name = "t")]
        public string Type;

        [DataMember (Name = "b")]
        public byte[] Body;
    }

    #endregion

    #region AddPendingInvitation

    /// <summary>
    /// Sends both the identity hash ("i") and the full identity ("I"). Removal needs only the hash.
    /// </summary>
    [DataContract]
    public class LDAddPendingInvitationRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        /// <summary>
        /// Lowercase "i" is the hash and uppercase "I" is the identity; keys are case-sensitive.
        /// </summary>
        [DataMember (Name = "i")]
        public LDIdentityHash IdentityHash;

        [DataMember (Name = "I")]
        public LDIdentity Identity;
    }

    #endregion

    #region RemovePendingInvitation

    [DataContract]
    public class LDRemovePendingInvitationRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "i")]
        public LDIdentityHash IdentityHash;
    }

    #endregion

    #region GetJoinFeedLinkRequest

    [DataContract]
    public class LDGetJoinFeedLinkRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region JoinFeedRequest

    /// <summary>
    /// Joins a feed using a pin. It has the same shape as the broadcast join, so only the class
    /// sets which one is meant.
    /// </summary>
    [DataContract]
    public class LDJoinFeedRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "p")]
        public string Pin;
    }

    #endregion

    #region JoinBroadcastRequest

    [DataContract]
    public class LDJoinBroadcastRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "p")]
        public string Pin;
    }

    #endregion

    #region SetDefaultAccessRequest

    /// <summary>
    /// Every flag is nullable. Leaving a flag null drops its key from the message, and this is kept
    /// apart from an explicit false.
    /// </summary>
    [DataContract]
    public class LDSetDefaultAccessRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "r")]
        public bool? PubliclyReadable;

        [DataMember (Name = "mr")]
        public bool? MemberReadable;

        [DataMember (Name = "pw")]
        public bool? PubliclyWritable;

        [DataMember (Name = "mw")]
        public bool? MemberWritable;

        [DataMember (Name = "mfs")]
        public bool? MemberFeedSettingsModifiable;

        [DataMember (Name = "mma")]
        public bool? MemberMembersAddable;

        [DataMember (Name = "mmr")]
        public bool? MemberMembersRemovable;
    }

    #endregion

    #region GetPublicFeedDetailsRequest

    [DataContract]
    public class LDGetPublicFeedDetailsRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region ApplyDocumentTransformRequest

    /// <summary>
    /// Carries script text and a parameter string, both as plain strings, to apply to one document
    /// in a feed.
    /// </summary>
    [DataContract]
    public class LDApplyDocumentTransformRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        [DataMember (Name = "i")]
        public LDTypedId Id;

        [DataMember (Name = "j")]
        public string Javascript;

        /// <summary>
        /// Parameters are sent as one string, not as a structured object.
        /// </summary>
        [DataMember (Name = "p")]
        public string Parameters;
    }

    #endregion

    #region MessageDeliveryPush

    [DataContract]
    public class LDMessageDeliveryPush : LDJSONLoggable
    {
        /// <summary>
        /// The name a push handler is registered under (WsRpcClient.CallForServices).
        /// </summary>
        public const string JsonTypeName = "LDMessageDeliveryPush";

        [DataMember (Name = "m")]
        public LDMessage Message;
    }

    #endregion

    #region RealtimeMessageDeliveryPush

    [DataContract]
    public class LDRealtimeMessageDeliveryPush : LDJSONLoggable
    {
        /// <summary>
        /// The name a push handler is registered under (WsRpcClient.CallForServices).
        /// </summary>
        public const string JsonTypeName = "LDRealtimeMessageDeliveryPush";

        [DataMember (Name = "m")]
        public LDRealtimeMessage Message;
    }

    #endregion

    #region MessageTerminatedPush

    /// <summary>
    /// Names only the feed, not any single message.
    /// </summary>
    [DataContract]
    public class LDMessageTerminatedPush : LDJSONLoggable
    {
        /// <summary>
        /// The name a push handler is registered under (WsRpcClient.CallForServices).
        /// </summary>
        public const string JsonTypeName = "LDMessageTerminatedPush";

        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region GetFeedStateRequest

    [DataContract]
    public class LDGetFeedStateRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;
    }

    #endregion

    #region SetFeedAcceptanceRequest

    [DataContract]
    public class LDSetFeedAcceptanceRequest : LDJSONLoggable
    {
        [DataMember (Name = "f")]
        public LDFeed Feed;

        /// <summary>
        /// Acceptance is a free string, not an enum.
        /// </summary>
        [DataMember (Name = "s")]
        public string Acceptance;
    }

    #endregion


    #region AdminCreateCountryWideFeedRequest

    [DataContract]
    public class LDCreateCountryWideFeedRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string AdminAccount;

        [DataMember (Name = "c")]
        public string Country;

        /// <summary>
        /// Nullable, so the key can be left out.
        /// </summary>
        [DataMember (Name = "d")]
        public int? Days;
    }

    #endregion


    #region AdminBanUserRequest

    [DataContract]
    public class LDAdminBanUserRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string AdminAccount;

        [DataMember (Name = "k")]
        public string UserKey;

        /// <summary>
        /// Nullable; a null Duration drops the key. Unlike the app ban, there is no Pub flag.
        /// </summary>
        [DataMember (Name = "d")]
        public long? Duration;

        /// <summary>
        /// Cluster names where the user key lives; the unban request uses the same key "c".
        /// </summary>
        [DataMember (Name = "c")]
        public string Cluster;
    }

    #endregion


    #region AdminUnbanUserRequest

    [DataContract]
    public class LDAdminUnbanUserRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string AdminAccount;

        [DataMember (Name = "k")]
        public string UserKey;

        [DataMember (Name = "c")]
        public string Cluster;
    }

    #endregion


    #region AdminBanUserFromAppRequest

    /// <summary>
    /// Scopes the ban by app scope, item id and package id, each under its own key.
    /// </summary>
    [DataContract]
    public class LDAdminBanUserFromAppRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string AdminAccount;

        [DataMember (Name = "k")]
        public string UserKey;

        [DataMember (Name = "s")]
        public LDAppScopeId AppScopeId;

        [DataMember (Name = "i")]
        public LDItemId ItemId;

        [DataMember (Name = "pid")]
        public string PackageId;

        [DataMember (Name = "d")]
        public long? Duration;

        /// <summary>
        /// Plain bool, so an unset value is sent as false.
        /// </summary>
        [DataMember (Name = "p")]
        public bool Pub;

        [DataMember (Name = "c")]
        public string Cluster;
    }

    #endregion


    #region AdminUnbanUserFromAppRequest

    /// <summary>
    /// Mirrors the app ban without Duration. The other keys match, so the same values can be sent
    /// back to lift a ban.
    /// </summary>
    [DataContract]
    public class LDAdminUnbanUserFromAppRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string AdminAccount;

        [DataMember (Name = "k")]
        public string UserKey;

        [DataMember (Name = "s")]
        public LDAppScopeId AppScopeId;

        [DataMember (Name = "i")]
        public LDItemId ItemId;

        [DataMember (Name = "pid")]
        public string PackageId;

        [DataMember (Name = "p")]
        public bool Pub;

        [DataMember (Name = "c")]
        public string Cluster;
    }

    #endregion


    #region AdminBlockUser

    [DataContract]
    public class LDAdminBlockUserRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string AdminAccount;

        [DataMember (Name = "A")]
        public string Account;
    }

    #endregion


    #region AdminGetPermissionsRequest

    /// <summary>
    /// Uses the user key plus cluster, like the ban requests, rather than an account string.
    /// </summary>
    [DataContract]
    public class LDGetPermissionsRequest : LDJSONLoggable
    {
        [DataMember (Name = "a")]
        public string AdminAccount;

        [DataMember (Name = "k")]
        public string UserKey;

        [DataMember (Name = "c")]
        public string Cluster;
    }

    #endregion
}
