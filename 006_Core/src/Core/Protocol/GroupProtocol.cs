/*
 * Declares serialized request and response contracts for blocking identities, feed subscriptions,
 * favorites, subscription identity generation, image search, reach-out invites and links, app
 * developer ids, likes and a playground check. Wire keys come from each DataMember Name, and in
 * two places the field name differs from its key, so look up the key rather than the field.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJBlockRequest
    {
        [DataMember(Name = "Identities")]
        public List<string> Identities;

        /// <summary>
        /// A plain bool, so it is always serialized and reads false when left unset.
        /// </summary>
        [DataMember(Name = "KeepOnDevices")]
        public bool KeepOnDevices;
    }

    [DataContract]
    public class YJSubscriptionRequest
    {
        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "SenderName")]
        public string SenderName;

        /// <summary>
        /// The sender's thumbnail travels as bytes inside the request itself rather than as a link.
        /// </summary>
        [DataMember(Name = "SenderThumbnailData")]
        public byte[] SenderThumbnailData;

        [DataMember(Name = "Type")]
        public string Type;

        [DataMember(Name = "Context")]
        public string Context;

        [DataMember(Name = "WebhookUrl")]
        public string WebhookUrl;
    }

    [DataContract]
    public class YJSubscriptionResponse
    {
        [DataMember(Name = "PublishingUrl")]
        public string PublishingUrl;

        [DataMember(Name = "SenderPrincipal")]
        public string SenderPrincipal;

        [DataMember(Name = "AuthForWebhook")]
        public string AuthForWebhook;
    }

    [DataContract]
    public class YJFeedFavoriteUpdateRequest
    {
        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "IsFavorite")]
        public bool IsFavorite;
    }

    [DataContract]
    public class YJIdentityFavoriteUpdateRequest
    {
        [DataMember(Name = "Identity")]
        public string Identity;

        [DataMember(Name = "IsFavorite")]
        public bool IsFavorite;
    }

    [DataContract]
    public class YJSubscriptionIdentityGenRequest
    {
        [DataMember(Name = "Identity")]
        public string Identity;

        [DataMember(Name = "Name")]
        public string Name;

        [DataMember(Name = "ThumbnailData")]
        public byte[] ThumbnailData;
    }

    [DataContract]
    public class YJImageSearchRequest
    {
        [DataMember(Name = "Query")]
        public string Query;
    }

    [DataContract]
    public class YJImageSearchResponse
    {
        [DataMember(Name = "Hits")]
        public List<YJImageSearchResult> Hits;

        [DataMember(Name = "ClientSearchVersion")]
        public long ClientSearchVersion;
    }

    [DataContract]
    public class YJImageSearchResult
    {
        [DataMember(Name = "Title")]
        public string Title;

        /// <summary>
        /// Width, Height and FileSize are plain ints, so a hit that lacks them reads as 0 rather
        /// than null.
        /// </summary>
        [DataMember(Name = "Width")]
        public int Width;

        [DataMember(Name = "Height")]
        public int Height;

        [DataMember(Name = "ThumbnailUrl")]
        public string ThumbnailUrl;

        /// <summary>
        /// The field FullsizeUrl, with a lower-case s, is written under the key "FullSizeUrl", so
        /// renaming the field does not change the contract, but changing the Name does.
        /// </summary>
        [DataMember(Name = "FullSizeUrl")]
        public string FullsizeUrl;

        [DataMember(Name = "FileSize")]
        public int FileSize;

        [DataMember(Name = "ContentType")]
        public string ContentType;
    }

    [DataContract]
    public class YJReachoutInviteRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Feed")]
        public string Feed;

        /// <summary>
        /// One invite request carries several identities, all paired with the single Requester and
        /// Feed above.
        /// </summary>
        [DataMember(Name = "Identities")]
        public List<string> Identities;
    }

    [DataContract]
    public class YJReachoutInviteResponse
    {
        [DataMember(Name = "Who")]
        public string Who;

        [DataMember(Name = "Url")]
        public string Url;
    }

    [DataContract]
    public class YJReachoutOpenLinkRequest
    {
        /// <summary>
        /// Nests a full YJRegistration object under "Registration", next to the token and pin
        /// strings.
        /// </summary>
        [DataMember(Name = "Registration")]
        public YJRegistration Registration;

        [DataMember(Name = "ReachoutToken")]
        public string ReachoutToken;

        [DataMember(Name = "ReachoutPin")]
        public string ReachoutPin;
    }

    [DataContract]
    public class YJReachoutOpenLinkResponse
    {
        [DataMember(Name = "DeviceToken")]
        public string DeviceToken;

        [DataMember(Name = "Guest")]
        public string Guest;

        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "State")]
        public string State;

        /// <summary>
        /// Both times are plain longs, so an unset value reads as 0.
        /// </summary>
        [DataMember(Name = "InvitationTime")]
        public long InvitationTime;

        [DataMember(Name = "ExpiredTime")]
        public long ExpiredTime;
    }

    [DataContract]
    public class YJAppDeveloperId
    {
        [DataMember(Name = "Developer")]
        public string Developer;

        [DataMember(Name = "BundleId")]
        public string BundleId;
    }

    [DataContract]
    public class YJHasLikedResponse
    {
        /// <summary>
        /// Uses the same two keys as YJAppDeveloperId, so the response names its app by the same
        /// pair.
        /// </summary>
        [DataMember(Name = "Developer")]
        public string Developer;

        [DataMember(Name = "BundleId")]
        public string BundleId;

        /// <summary>
        /// The field Liked is serialized under the key "HasLiked".
        /// </summary>
        [DataMember(Name = "HasLiked")]
        public bool Liked;
    }

    [DataContract]
    public class YJPlaygroundShouldCreateResponse
    {
        [DataMember(Name = "ShouldCreate")]
        public bool ShouldCreate;
    }
}
