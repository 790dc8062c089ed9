using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Dynamic;
using C5;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

using System.Runtime.Serialization;

namespace Gartevia
{
///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster wall post traffic
[DataContract]
public class LDDeviceToClusterWallPostRequestProtocol : LDRequestProtocolBase
{
	/// <summary>
	/// Every member of an envelope is a separate optional sub-request, and the wire key is the
	/// string in DataMember. The C# field name can be renamed freely, but changing the Name breaks
	/// compatibility with the peer. Keys only need to be unique within one class: "g" or "l" mean
	/// different things in different envelopes.
	/// </summary>
	[DataMember(Name="pv")]
	public LDPostVideoRequest PostVideo = null;
	
	/// <summary>
	/// A new member here needs a key not yet used in this class, such as one different from "pm",
	/// "ps", "l" and "v". Two members sharing a Name would collide during serialization.
	/// </summary>
	[DataMember(Name="pm")]
	public LDPostMessageRequest PostMessage = null;
	[DataMember(Name="ps")]
	public LDPostScreenShotRequest PostScreenShot = null;
	[DataMember(Name="l")]
	public LDLikePostRequest LikePost = null;
	[DataMember(Name="v")]
	public LDAddViewRequest AddVideoView = null;
	[DataMember(Name="f")]
	public LDFollowUserRequest FollowUser = null;
	
	[DataMember(Name="guw")]
	public LDGetUserWallRequest GetUserWall = null;
	[DataMember(Name="ggw")]
	public LDGetGameWallRequest GetGameWall = null;
	[DataMember(Name="gfw")]
	public LDGetFollowingWallRequest GetFollowingWall = null;
	[DataMember(Name="gp")]
	public LDGetPostRequest GetPost = null;
	[DataMember(Name="gspt")]
	public LDGetStandardPostTagsRequest GetStandardPostTags = null;
	[DataMember(Name="gf")]
	public LDGetFollowersRequest GetFollowers = null;
	/// <summary>
	/// The key "gaf" is reused for the response field in LDDeviceToClusterWallPostResponseProtocol.
	/// Request and response are separate contracts, so the match is by convention only.
	/// </summary>
	[DataMember(Name="gaf")]
	public LDGetAccountsFollowedRequest GetAccountsFollowedRequest = null;
	[DataMember(Name="dp")]
	public LDDeletePostRequest DeletePostRequest = null;
	[DataMember(Name="ges")]
	public LDGetExternalShareLinkRequest GetExternalShareLink = null;
	[DataMember(Name="cf")]
	public LDCheckFollowingRequest CheckFollowing = null;
	[DataMember(Name="gfc")]
	public LDGetFollowerCountRequest GetFollowerCount = null;
	[DataMember(Name="gafc")]
	public LDGetFollowingCountRequest GetFollowingCount = null;
	[DataMember(Name="guwc")]
	public LDGetUserWallPostCountRequest GetUserWallPostCount = null;
	[DataMember(Name="gpp")]
	public LDGetPackagePostsRequest GetPackagePosts = null;
	
	[DataMember(Name="upd")]
	public LDUpdatePostDetailsRequest UpdatePostDetailsRequest = null;

	[DataMember(Name="gppi")]
	public LDGetPackagesRequest GetPackagesRequest = null;
	
	[DataMember(Name="grw")]
	public LDGetRecommendedWallRequest GetRecommendedWallRequest = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDDeviceToClusterIdentityTokenRequestProtocol : LDRequestProtocolBase
{
	/// <summary>
	/// Key "g" is also used in the matching response envelope,
	/// LDDeviceToClusterIdentityTokenResponseProtocol.
	/// </summary>
	[DataMember(Name="g")]
	public LDGetIdentityTokenRequest GetIdentityTokenRequest = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster public chat traffic
[DataContract]
public class LDDeviceToClusterPublicChatRequestProtocol : LDRequestProtocolBase
{
	[DataMember(Name="g")]
	public LDGetPublicChatRequest GetPublicChatRequest = null;
	[DataMember(Name="j")]
	public LDJoinPublicChatRequest JoinPublicChatRequest = null;
	[DataMember(Name="l")]
	public LDLeavePublicChatRequest LeavePublicChatRequest = null;
	[DataMember(Name="w")]
	public LDWriteToPublicChatRequest WriteToPublicChatRequest = null;
	[DataMember(Name="gm")]
	public LDGetPublicChatMembersRequest GetPublicChatMembersRequest = null;
	[DataMember(Name="gr")]
	public LDGetRecentMessagesRequest GetRecentMessagesRequest = null;
	[DataMember(Name="lc")]
	public LDListLiveChatsRequest ListLiveChatsRequest = null;
	[DataMember(Name="li")]
	public LDListInterestingChatsRequest ListInterestingChatsRequest = null;
	/// <summary>
	/// This envelope also carries push messages under "p" and "t", not only requests, so a reader
	/// must check those keys too.
	/// </summary>
	[DataMember(Name="p")]
	public LDPublicChatMessageDeliveryPush PublicChatMessageDeliveryPush = null;
	[DataMember(Name="t")]
	public LDPublicChatMessageTerminatedPush PublicChatTerminatedPush = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster profile card requests
[DataContract]
public class LDDeviceToClusterProfileCardRequestProtocol : LDRequestProtocolBase
{
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster event summary requests
[DataContract]
public class LDClusterOrDeviceToClusterEventSummaryRequestProtocol : LDRequestProtocolBase
{
	/// <summary>
	/// The same key "ga" appears in the matching response envelope, which carries
	/// GatherEventsByAppResponse.
	/// </summary>
	[DataMember(Name="r")]
	public LDReportSummaryEventsRequest ReportSummaryEventsRequest = null;
	[DataMember(Name="ga")]
	public LDGatherEventsByAppRequest GatherEventsByAppRequest = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster user moderation requests
[DataContract]
public class LDDeviceToClusterUserModerationRequestProtocol : LDRequestProtocolBase
{
	[DataMember(Name="l")]
	public LDListBlockedUsersRequest ListBlockedUsersRequest = null;
	[DataMember(Name="u")]
	public LDUnblockUserRequest UnblockUserRequest = null;
	[DataMember(Name="b")]
	public LDBlockUserRequest BlockUserRequest = null;
	[DataMember(Name="r")]
	public LDReportUserRequest ReportUserRequest = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster presence requests
[DataContract]
public class LDDeviceToClusterPresenceRequestProtocol : LDRequestProtocolBase
{
	/// <summary>
	/// The "s" key here is a streaming-link request, unrelated to "s" in other envelopes.
	/// </summary>
	[DataMember(Name="g")]
	public LDGetPresencesRequest GetPresencesRequest = null;
	[DataMember(Name="o")]
	public LDSetOnlineStatusRequest SetOnlineStatusRequest = null;
	[DataMember(Name="s")]
	public LDGetStreamingLinkRequest GetStreamingLinkRequest = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDDeviceToClusterMessageResponseProtocol : LDResponseProtocolBase
{
	/// <summary>
	/// Members default to null, so a reader tells which response arrived by finding the non-null
	/// field.
	/// </summary>
	[DataMember(Name="m")]
	public LDGetMessageResponse GetMessageResponse = null;
	/// <summary>
	/// Capital "M" and "C" sit beside lowercase "m" and "l". Case is the only thing that separates
	/// GetMessagesResponse from GetMessageResponse on the wire.
	/// </summary>
	[DataMember(Name="M")]
	public LDGetMessagesResponse GetMessagesResponse = null;
	[DataMember(Name="C")]
	public LDGetMessagesWithContinuationResponse GetMessagesWithContinuationResponse = null;
	[DataMember(Name="l")]
	public LDGetJoinFeedLinkResponse GetJoinFeedLinkResponse = null;
	[DataMember(Name="gf")]
	public LDGetPublicFeedDetailsResponse GetFeedDetails = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client inbox requests
[DataContract]
public class LDDeviceToClusterInboxResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="d")]
	public LDDirtyFeedsResponse DirtyFeeds = null;
	[DataMember(Name="s")]
	public LDFeedStateResponse FeedState = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDClusterOrDeviceToClusterBlobResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="ut")]
	public LDGetUploadTicketResponse GetUploadTicketResponse = null;
	/// <summary>
	/// The "mut" key must stay distinct from "ut". Both hold upload tickets, and a prefix match
	/// would confuse them.
	/// </summary>
	[DataMember(Name="mut")]
	public LDGetMultipartUploadTicketResponse GetMultipartUploadTicketResponse = null; 
	[DataMember(Name="dt")]
	public LDGetDownloadTicketResponse GetDownloadTicketResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster requests related to contacts
[DataContract]
public class LDDeviceToClusterContactResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="c")]
	public LDGetContactDetailsResponse ContactDetailsResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster requests related to profiles
[DataContract]
public class LDDeviceToClusterProfileResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="p")]
	public LDGetProfileDetailsResponse ProfileDetailsResponse = null;
	/// <summary>
	/// Key "c" here holds a different type than key "c" in
	/// LDDeviceToClusterAddressBookResponseProtocol. The class being read decides which type
	/// applies.
	/// </summary>
	[DataMember(Name="c")]
	public LDGetOmletContactProfileResponse ContactProfileResponse = null;
	[DataMember(Name="pps")]
	public LDGetProfilePublicStateResponse GetProfilePublicStateResponse = null;
	[DataMember(Name="ppp")]
	public LDGetContactProfileAndPublicStateResponse GetProfileDetailsAndPublicStateResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster requests related to address book
[DataContract]
public class LDDeviceToClusterAddressBookResponseProtocol : LDResponseProtocolBase
{
	/// <summary>
	/// Same key "c" as the profile envelope, but typed as LDGetContactProfileResponse.
	/// </summary>
	[DataMember(Name="c")]
	public LDGetContactProfileResponse ContactProfileResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: This is the outermost request for cluster -> Item Store requests

[DataContract]
public class LDDeviceToClusterOmletItemStoreResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="g")]
	public LDGetItemInfoResponse GetItemInfoResponse = null;
	[DataMember(Name="l")]
	public LDListItemsResponse ListItemsResponse = null;
	[DataMember(Name="gg")]
	public LDGenerateGrantForItemResponse GenerateGrantForItemResponse = null;
	[DataMember(Name="gk")]
	public LDGenerateApiKeyResponse GenerateApiKeyResponse = null;
	[DataMember(Name="lk")]
	public LDListApiKeysResponse ListApiKeysResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client device requests

[DataContract]
public class LDDeviceToClusterDeviceResponseProtocol : LDResponseProtocolBase
{
}
 
///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client cloud sync requests

[DataContract]
public class LDDeviceToClusterCloudSyncResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="g")]
	public LDGetCloudConfigResponse GetClientCloudConfigResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client game challenge requests

[DataContract]
public class LDDeviceToClusterGameChallengeResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="f")]
	public LDFindGamersResponse FindGamers = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client Subscription requests
 

[DataContract]
public class LDDeviceToClusterSubscriptionResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="u")]
	public LDCreateSubscriptionResponse GetSubscriptionUrl = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client game high score requests

[DataContract]
public class LDDeviceToClusterHighScoreResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="s")]
	public LDScoreResponse ScoreResponse = null;
	[DataMember(Name="ss")]
	public LDScoresResponse ScoresResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client Nearby Items requests

[DataContract]
public class LDDeviceToClusterNearbyItemResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="b")]
	public LDBroadcastItemResponse BroadcastItemResponse = null;
	[DataMember(Name="f")]
	public LDFetchNearbyItemsResponse FetchNearbyItemsResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client miscellaneous requests

[DataContract]
public class LDDeviceToClusterMiscellaneousResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="wl")]
	public LDUrlToStoryResponse UrlToStoryResponse = null;
	[DataMember(Name="is")]
	public LDImageSearchResponse ImageSearchResponse = null;
	[DataMember(Name="p")]
	public LDCreatePlaygroundResponse CreatePlaygroundResponse = null;
	
	[DataMember(Name="e")]
	public LDGetExtraVersionsResponse GetExtraVersions = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////


// NOTE: this is the outermost request for cluster -> client direct messaging requests
[DataContract]
public class LDDeviceToClusterDirectMessagingResponseProtocol : LDResponseProtocolBase
{
	/// <summary>
	/// The key "gs" maps to GetSmsFeedResponse, whose type is LDGetDirectFeedResponse. The wire key
	/// is fixed by the Name string, not by either identifier.
	/// </summary>
	[DataMember(Name="gs")]
	public LDGetDirectFeedResponse GetSmsFeedResponse = null;
	[DataMember(Name="sm")]
	public LDSendDirectMessageResponse SendSmsMessageResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////


// NOTE: this is the outermost request for cluster -> client wall post requests
[DataContract]
public class LDDeviceToClusterWallPostResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="w")]
	public LDWallResponse WallResponse = null;
	[DataMember(Name="ws")]
	public LDWallsResponse WallsResponse = null;
	[DataMember(Name="gp")]
	public LDGetPostResponse GetPostResponse = null;
	[DataMember(Name="ap")]
	public LDAddPostResponse AddPostResponse = null;
	[DataMember(Name="gaf")]
	public LDGetAccountsFollowedResponse GetAccountsFollowedResponse = null;
	[DataMember(Name="gspt")]
	public LDGetStandardPostTagsResponse GetStandardPostTagsResponse = null;
	[DataMember(Name="gf")]
	public LDGetFollowersResponse GetFollowersResponse = null;
	[DataMember(Name="ges")]
	public LDGetExternalShareLinkResponse GetExternalShareLink = null;
	
	[DataMember(Name="gppi")]
	public LDGetPackagesResponse GetPackagesResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster identity token requests
[DataContract]
public class LDDeviceToClusterIdentityTokenResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="g")]
	public LDGetIdentityTokenResponse GetIdentityTokenResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for cluster -> client public chat requests
[DataContract]
public class LDDeviceToClusterPublicChatResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="g")]
	public LDGetPublicChatResponse GetPublicChatResponse = null;	
	[DataMember(Name="gm")]
	public LDGetPublicChatMembersResponse GetPublicChatMembersResponse = null;
	[DataMember(Name="gr")]
	public LDGetRecentMessagesResponse GetRecentMessagesResponse = null;
	/// <summary>
	/// The field is named for live chats, but its type is the general LDListChatsResponse.
	/// </summary>
	[DataMember(Name="lc")]
	public LDListChatsResponse ListLiveChatsResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost response for client -> cluster profile card requests
[DataContract]
public class LDDeviceToClusterProfileCardResponseProtocol : LDResponseProtocolBase
{
}

///////////////////////////////////////////////////////////////////////////////////////////////////////


[DataContract]
public class LDClusterOrDeviceToClusterEventSummaryResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="ga")]
	public LDGatherEventsByAppResponse GatherEventsByAppResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////


// NOTE: this is the outermost request for client -> cluster user moderation requests
[DataContract]
public class LDDeviceToClusterUserModerationResponseProtocol : LDResponseProtocolBase
{
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: this is the outermost request for client -> cluster presence requests
[DataContract]
public class LDDeviceToClusterPresenceResponseProtocol : LDResponseProtocolBase
{
	[DataMember(Name="p")]
	public LDGetPresencesResponse GetPresencesResponse = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDURI
{

}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDSynchronizedMessageBody : LDJSONLoggable
{
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDAppRestletDetails
{
	/// <summary>
	/// NameTranslations and DescriptionTranslations are plain strings, not maps, so any structure
	/// inside them is left to the reader.
	/// </summary>
	[DataMember(Name="n")]
	public string Name = null;
	[DataMember(Name="nt")]
	public string NameTranslations = null;
	[DataMember(Name="d")]
	public string Description = null;
	[DataMember(Name="dt")]
	public string DescriptionTranslations = null;
	
	[DataMember(Name="sui")]
	public string IOSStoreUrl = null;
	[DataMember(Name="sua")]
	public string AndroidStoreUrl = null;
	
	[DataMember(Name="apn")]
	public string AndroidPackageName = null;
	
	[DataMember(Name="ibls")]
	public string IconBlobLinkString = null;
	/// <summary>
	/// A null list means the key was absent; an empty list means none were sent.
	/// </summary>
	[DataMember(Name="ssl")]
	public List<string> ScreenShotLinks = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: a sort of 'shared header' that's contained in every request message body and every response message body
[DataContract]
public class LDRpcContext : LDJSONLoggable
{
	/// <summary>
	/// Ids travel as raw bytes; Newtonsoft.Json writes a byte array as a base64 string, so the
	/// other side must decode base64 rather than expect a JSON number array.
	/// </summary>
	[DataMember(Name="b")]
	public byte[] DeviceId = null;
	
	[DataMember(Name="r")]
	public byte[] RootRequestId = null;
	
	[DataMember(Name="i")]
	public byte[] RequestId = null;
	
	[DataMember(Name="a")]
	public string RequestingAccount = null;
	
	[DataMember(Name="c")]
	public string SourceCluster = null;
	
	/// <summary>
	/// Unlike WriteSecure this is a plain bool, so an absent key and false cannot be told apart
	/// after reading.
	/// </summary>
	[DataMember(Name="f")]
	public bool ForwardedFromNode = false;
	
	/// <summary>
	/// Nullable so that a missing "s" key reads back as null, which is distinct from an explicit
	/// false; do not collapse it into a plain bool.
	/// </summary>
	[DataMember(Name="s")]
	public bool? WriteSecure = null;
	
	[DataMember(Name="l")]
	public string RootIpAddress = null;
	
	/// <summary>
	/// Capital "A" is a different key from the lowercase "a" used for RequestingAccount. JSON keys
	/// are case sensitive, so the two must never be merged or renamed to the same letter.
	/// </summary>
	[DataMember(Name="A")]
	public byte[] AppId = null;
	
	/// <summary>
	/// Capital "S" is kept apart from the lowercase "s" used for WriteSecure in this same class.
	/// </summary>
	[DataMember(Name="S")]
	public List<string> Scopes = null;
	
	/// <summary>
	/// Capital "P" is distinct from keys such as "p" that other messages use for an IP address.
	/// </summary>
	[DataMember(Name="P")]
	public string PackageId = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: begins handshake with cluster client SDK was configured to connect to

[DataContract]
public class LDHelloChallengeRequest : LDJSONLoggable
{
	// NOTE: ephemeral curve 25519 key
	[DataMember(Name="e")]
	public byte[] EphmeralKey = null;
	
	// NOTE: source curve 25519 key 
	[DataMember(Name="k")]
	public byte[] SourceKey = null;
	
	// NOTE: destination challenge -> the source device has to respond with this value as is in their cluster challenge response
	[DataMember(Name="c")]
	public byte[] DestinationChallenge = null;
	
	// NOTE: api key to determine what cluster the source device wants to connect to
	[DataMember(Name="a")]
	public byte[] ApiKey = null;

	/// <summary>
	/// The device's Curve25519 public key and the session ciphers it can use (MethodTypes), for
	/// a cluster that requires an encrypted session.
	/// </summary>
	[DataMember(Name="pk")]
	public byte[] ClientPublicKey = null;

	[DataMember(Name="ms")]
	public string[] RequestedMethods = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: second and final part of handshake with cluster client SDK was configured to connect to

[DataContract]
public class LDCompleteChallengeRequest : LDJSONLoggable
{
	// NOTE: is a signed version of bytes the source device sent as the challenge in LDHelloChallengeRequest
	[DataMember(Name="r")]
	public byte[] SourceResponse = null;

	// NOTE: describes the device the application is running on
	[DataMember(Name="t")]
	public string Type = null;
	
	// NOTE: describes the device the application is running on
	[DataMember(Name="m")]
	public string Manufacturer = null;

	// NOTE: describes the device the application is running on
	[DataMember(Name="d")]
	public string Model = null;

	// NOTE: describes the device the application is running on
	[DataMember(Name="o")]
	public string OsVersion = null;
	
	// NOTE: describes the version of Omlet the client is running
	[DataMember(Name="v")]
	public string ClientVersion = null;	
	
	// NOTE: describes the locale of the device as language name (e.g. en_US)
	[DataMember(Name="l")]
	public string Locale = null;

	// NOTE: an app challenge response that is encrypted through the non-cluster key that is used for app/cluster communication
	[DataMember(Name="c")]
	public byte[] AppChallengeResponse = null;

	// NOTE: describes whether this is a system application or third party application
	[DataMember(Name="s")]
	public bool? System = null;
	
	/// <summary>
	/// These later fields are all optional: reference types and nullable ints stay null when the
	/// key is absent.
	/// </summary>
	[DataMember(Name="p")]
	public string PackageId = null;
	
	/// <summary>
	/// An int? rather than an int, so an older client that omits "y" reads as null instead of
	/// version 0.
	/// </summary>
	[DataMember(Name="y")]
	public int? OmlibVersion = null;
	
	[DataMember(Name="z")]
	public string PackageVersion = null;
	
	/// <summary>
	/// A null value means "not reported", which is different from a count of zero.
	/// </summary>
	[DataMember(Name="pr")]
	public int? PushReceivedSinceLastConnection = null;

	/// <summary>
	/// The chosen session cipher and the session's handshake message encrypted under the agreed
	/// key, which the server sends back as it reads it.
	/// </summary>
	[DataMember(Name="me")]
	public string Method = null;

	[DataMember(Name="re")]
	public byte[] Response = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDPingRequest : LDJSONLoggable
{
	/// <summary>
	/// A plain long, so an absent "n" reads back as 0 rather than null. A value of 0 cannot be told
	/// apart from "not sent".
	/// </summary>
	[DataMember(Name="n")]
	public long NextPingDelayMs = 0;

	/// <summary>
	/// Nullable, so a ping with no earlier round-trip can leave it null. The value is held in
	/// milliseconds, as NextPingDelayMs is.
	/// </summary>
	[DataMember(Name="l")]
	public long? LastRtt = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDRequestProtocolBase : LDJSONLoggable
{

}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: registrieren/anmelden beginning handshake with server using something other than just a device token

// NOTE: if sent to a device-specific login token this logs the device into the account tied to that token
//	- registrieren should be used when the access token was received not through an app-to-app exchange

[DataContract]
public class LDRegisterWithTokenRequest : LDJSONLoggable
{
	// NOTE: these values are provided by the requesting client
	[DataMember(Name="i")]
	public LDIdentity Identity = null;
	
	// NOTE: these values are provided by GAE
	[DataMember(Name="a")]
	public string Account = null;
	
	/// <summary>
	/// Locale, IpAddress and RequestedCluster come after Account, which by the note above is filled
	/// in server-side. The client can leave them null.
	/// </summary>
	[DataMember(Name="l")]
	public string Locale = null;
	
	[DataMember(Name="p")]
	public string IpAddress = null;
	
	/// <summary>
	/// RequestedCluster uses "c" here and in the sign-in link request, but "c" means SourceCluster
	/// in LDRpcContext.
	/// </summary>
	[DataMember(Name="c")]
	public string RequestedCluster = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

// NOTE: anmelden using a device token that was already registered
//	LDConfirmTokenRequest is sent to either the device-specific client endpoint (in which case it is confirmation of LDRegisterWithTokenRequest), 
// 	or to the request/connection endpoint in the general case, in which case it just confirms the account with the currently connected node 
//	example: when app wants to change its own presence, it sends LDConfirmTokenRequest to the request endpoint to confirm its identity to cluster

[DataContract]
public class LDConfirmTokenRequest : LDJSONLoggable
{
	// NOTE: these values are provided by the requesting client
	[DataMember(Name="i")]
	public LDIdentity Identity = null;
	
	/// <summary>
	/// The token is sent as a string, while the handshake keys are byte arrays.
	/// </summary>
	[DataMember(Name="t")]
	public string Token = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDRegisterWithOAuthRequest : LDJSONLoggable
{
	/// <summary>
	/// These two fields have no initializer, but as reference types they still default to null.
	/// </summary>
	[DataMember(Name="s")]
	public string ServiceType;

	[DataMember(Name="k")]
	public string Key;
	
	// NOTE: The next keys are provided by GAE after processing a previous request
	
	[DataMember(Name="a")]
	public string Account = null;
	
	[DataMember(Name="p")]
	public string IpAddress = null;
	
	[DataMember(Name="c")]
	public string RequestedCluster = null;
	
	/// <summary>
	/// The same capital "S" key for scopes is used across the sign-in requests in this file. The
	/// lowercase "s" here is ServiceType, so the case must be kept exactly.
	/// </summary>
	[DataMember(Name="S")]
	public List<string> Scopes = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDGetLinkedIdentitiesRequest : LDJSONLoggable
{
	/// <summary>
	/// No initializer here either; a string field defaults to null.
	/// </summary>
	[DataMember(Name="a")]
	public string Account;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDCheckIdentityLinkedRequest : LDJSONLoggable
{
	// NOTE: these values are provided by GAE
	[DataMember(Name="p")]
	public string IpAddress = null;
	
	/// <summary>
	/// Only server-filled fields are declared, so the client sends an empty object unless these are
	/// set.
	/// </summary>
	[DataMember(Name="c")]
	public string RequestedCluster = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDUnlinkIdentityRequest : LDJSONLoggable
{
	/// <summary>
	/// Unlinking sends both the identity and the account, using the same "i" and "a" keys as
	/// LDLinkOmletIdentityRequest.
	/// </summary>
	[DataMember(Name="i")]
	public LDIdentity Identity = null;

	[DataMember(Name="a")]
	public string Account = null;
}


/////////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDLinkOmletIdentityRequest : LDJSONLoggable
{
    /// <summary>
    /// Uses the same key letters as the unlink request, so the two differ on the wire only by which
    /// message carries them.
    /// </summary>
    [DataMember(Name = "i")]
    public LDIdentity Identity = null;

    [DataMember(Name = "a")]
    public string Account = null;

}


/////////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDGetAppSigninLinkRequest : LDJSONLoggable
{
	// NOTE: the path to be redirected to after the web site authenticates with the service; for example user_login_confirm
	[DataMember(Name="r")]
	public string RedirectPage = null;

	// NOTE: scopes that are required for operation
	[DataMember(Name="S")]
	public List<string> Scopes = null;

	// NOTE: service type such as Facebook, Google, etc.
	[DataMember(Name="s")]
	public string LoginServiceType = null;

	// NOTE: associated key of social login service such as Facebook ID, Google ID, etc.
	[DataMember(Name="k")]
	public string LoginKey = null;
	
	/// <summary>
	/// A free-form string; this class does not constrain which values are allowed.
	/// </summary>
	[DataMember(Name="f")]
	public string Flow = null;
	
	/// <summary>
	/// Lowercase "p" is the IP address, separate from capital "P" below.
	/// </summary>
	[DataMember(Name="p")]
	public string IpAddress = null;

	/// <summary>
	/// Capital "P" is Partner, while lowercase "p" in the same class is IpAddress.
	/// </summary>
	[DataMember(Name="P")]
	public string Partner = null;

}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDConfirmAuthCodeRequest : LDJSONLoggable
{
	// NOTE: a single use authorization code issued by the cluster web endpoint to the client application
	[DataMember(Name="a")]
	public string AuthCode = null;

	// NOTE: used by the client to authenticate against web session
	[DataMember(Name="k")]
	public string QueryKey = null;

	/// <summary>
	/// The same "a"/"k"/"p" layout as LDConfirmSigninCodeRequest, so the two are distinguished only
	/// by the message that carries them.
	/// </summary>
	[DataMember(Name="p")]
	public string IpAddress = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDGetSigninLinkRequest : LDJSONLoggable
{
	// NOTE: the path to be redirected to after the web site authenticates with the service; for example user_login_confirm
	[DataMember(Name="r")]
	public string RedirectPage = null;

	// NOTE: scopes that are required for operation
	[DataMember(Name="S")]
	public List<string> Scopes = null;
	
	[DataMember(Name="p")]
	public string IpAddress = null;
	
	[DataMember(Name="c")]
	public string RequestedCluster = null;
	
	/// <summary>
	/// The JWT is carried as an opaque string and nothing here parses it.
	/// </summary>
	[DataMember(Name="j")]
	public string Jwt = null;
}

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDConfirmSigninCodeRequest : LDJSONLoggable
{
	// NOTE: a single use authorization code issued by the cluster web endpoint to the client application
	[DataMember(Name="a")]
	public string AuthCode = null;

	// NOTE: used by the client to authenticate against web session
	[DataMember(Name="k")]
	public string QueryKey = null;

	/// <summary>
	/// Mirrors LDConfirmAuthCodeRequest key for key.
	/// </summary>
	[DataMember(Name="p")]
	public string IpAddress = null;
}
 

///////////////////////////////////////////////////////////////////////////////////////////////////////

[DataContract]
public class LDGetSSOTokenRequest : LDJSONLoggable
{
	// NOTE: scopes that are required for operation
	[DataMember(Name="S")]
	public List<string> Scopes = null;
}

}  // namespace Gartevia
