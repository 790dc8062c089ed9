/*
 * Defines three request envelopes that derive from LDRequestProtocolBase: one for feed and message
 * operations, one for inbox state and push registration, and one for blob upload and download
 * tickets. Each envelope is a set of payload fields that the serializer maps to the short key in
 * each DataMember Name. The message and inbox envelopes also carry push payloads under their own
 * keys. Keys need to be unique only within one class, so one letter can stand for different
 * payloads in different envelopes.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterMessageRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "c")] public LDCreateFeedRequest CreateFeed;
        [DataMember(Name = "s")] public LDGetMessagesSinceRequest GetMessagesSince;
        [DataMember(Name = "b")] public LDGetMessagesBeforeRequest GetMessagesBefore;
        /// <summary>
        /// Upper-case T is a separate key from the lower-case t used by TerminatedPush below, so
        /// the case of these Names must be kept exactly.
        /// </summary>
        [DataMember(Name = "T")] public LDGetMessagesByTypeRequest GetMessagesByType;
        [DataMember(Name = "i")] public LDGetMessageByIdRequest GetMessageById;
        [DataMember(Name = "a")] public LDAddMessageRequest AddMessage;
        [DataMember(Name = "u")] public LDUpdateMessageRequest UpdateMessage;
        [DataMember(Name = "o")] public LDOverwriteMessageRequest OverwriteMessage;
        [DataMember(Name = "d")] public LDDeleteMessageRequest DeleteMessage;

        /// <summary>
        /// S and U stay distinct from s (GetMessagesSince) and u (UpdateMessage) only because keys
        /// differ by case.
        /// </summary>
        [DataMember(Name = "S")] public LDSubscribeFeedRequest SubscribeFeed;
        [DataMember(Name = "U")] public LDUnsubscribeFeedRequest UnsubscribeFeed;
        [DataMember(Name = "l")] public LDSubscribeFeedRealtimeRequest SubscribeFeedRealtime;
        [DataMember(Name = "q")] public LDUnsubscribeFeedRealtimeRequest UnsubscribeFeedRealtime;

        [DataMember(Name = "g")] public LDAddMemberRequest AddMember;
        [DataMember(Name = "r")] public LDRemoveMemberRequest RemoveMember;
        [DataMember(Name = "n")] public LDSetFeedNameRequest SetFeedName;
        [DataMember(Name = "h")] public LDSetFeedThumbnailRequest SetFeedThumbnail;
        [DataMember(Name = "hv")] public LDSetFeedVideoRequest SetFeedVideo;

        /// <summary>
        /// L, LA and the lower-case l above are three separate keys, and each must stay unique
        /// within this class.
        /// </summary>
        [DataMember(Name = "L")] public LDSendRealtimeRequest SendRealtime;
        [DataMember(Name = "LA")] public LDSendRealtimeToAccountsRequest SendRealtimeToAccounts;

        [DataMember(Name = "f")] public LDAddPendingInvitationRequest AddPendingInvitation;
        [DataMember(Name = "e")] public LDRemovePendingInvitationRequest RemovePendingInvitation;

        [DataMember(Name = "j")] public LDGetJoinFeedLinkRequest GetJoinFeedLink;
        [DataMember(Name = "J")] public LDJoinFeedRequest JoinFeed;
        [DataMember(Name = "B")] public LDJoinBroadcastRequest JoinBroadcast;
        [DataMember(Name = "x")] public LDSetDefaultAccessRequest DefaultAccess;
        [DataMember(Name = "gf")] public LDGetPublicFeedDetailsRequest GetFeedDetails;

        [DataMember(Name = "D")] public LDApplyDocumentTransformRequest ApplyDocumentRequest;

        /// <summary>
        /// The last three fields hold push payloads rather than requests, under the keys p, P and
        /// t.
        /// </summary>
        [DataMember(Name = "p")] public LDMessageDeliveryPush MessageDeliveryPush;
        [DataMember(Name = "P")] public LDRealtimeMessageDeliveryPush RealtimeMessageDeliveryPush;
        [DataMember(Name = "t")] public LDMessageTerminatedPush TerminatedPush;
    }






    /// <summary>
    /// Inbox envelope whose keys are resolved within this class only, independent of the message
    /// envelope above.
    /// </summary>
    [DataContract]
    public class LDDeviceToClusterInboxRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "s")] public LDGetFeedStateRequest GetFeedState;
        [DataMember(Name = "a")] public LDSetFeedAcceptanceRequest SetFeedAcceptance;
        [DataMember(Name = "d")] public LDGetDirtyFeedsRequest GetDirtyFeeds;
        [DataMember(Name = "S")] public LDSubscribeForAccountInboxRequest SubscribeAccount;
        [DataMember(Name = "U")] public LDUnsubscribeForAccountInboxRequest UnsubscribeAccount;
        [DataMember(Name = "r")] public LDRegisterPushNotificationKeyRequest RegisterPushNotificationKey;

        /// <summary>
        /// In this class, t carries LDInboxDeliveryTerminatedPush, while the message envelope uses
        /// t for LDMessageTerminatedPush.
        /// </summary>
        [DataMember(Name = "m")] public LDInboxDeliveryMessagePush MessagePush;
        [DataMember(Name = "t")] public LDInboxDeliveryTerminatedPush TerminatedPush;
        [DataMember(Name = "b")] public LDSetAppleBadgeCountRequest SetAppleBadgeCount;
    }





    /// <summary>
    /// Blob ticket envelope whose keys run to two or three letters, such as ut and mut.
    /// </summary>
    [DataContract]
    public class LDClusterOrDeviceToClusterBlobRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "ut")] public LDGetUploadTicketRequest GetUploadTicket;
        [DataMember(Name = "mut")] public LDGetMultipartUploadTicketRequest GetMultipartUploadTicket;
        [DataMember(Name = "vc")] public LDVerifyUploadCompletedRequest VerifyUploadCompleted;
        [DataMember(Name = "dt")] public LDGetDownloadTicketRequest GetDownloadTicket;
        [DataMember(Name = "ve")] public LDVerifyExistsAndPermanenceRequest VerifyExistsAndPermanence;
    }
}
