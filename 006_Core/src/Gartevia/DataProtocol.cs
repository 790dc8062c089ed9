/*
 * Data-contract types for the wire, where each DataMember name is the JSON key, mostly one to
 * three characters long. Request and response containers for device-to-IDP and device-to-cluster
 * calls have one field per protocol area. Each response container repeats its request's key for
 * the same area, so an area sent under "m" is answered under "m". LDPublicKeys describes the
 * cluster's published endpoints and keys. The other types are payloads for acceptance changes,
 * broadcast settings, add-me and join-feed links, and feature settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SQLite;
using Core.Util;

namespace Gartevia
{
    #region Device to IDP

    /// <summary>
    /// Keys are case-sensitive, so "a" is signup and "A" is administrative; the base class adds
    /// envelope keys made of symbols, which cannot clash with these letters.
    /// </summary>
    [DataContract]
    public class LDDeviceToIdpRequestContainer : LDRequestContainerBase
    {
        [DataMember(Name = "a")] public LDDeviceToIdpSignupRequestProtocol Signup;
        [DataMember(Name = "A")] public LDDeviceToIdpAdministrativeRequestProtocol Administrative;
    }

    [DataContract]
    public class LDDeviceToIdpResponseContainer : LDResponseContainerBase
    {
        [DataMember(Name = "a")] public LDDeviceToIdpSignupResponseProtocol Signup;
        [DataMember(Name = "A")] public LDDeviceToIdpAdministrativeResponseProtocol Administrative;
    }

    #endregion

    #region Device to cluster

    /// <summary>
    /// Keys are unique within this class: "m" and "M" are different areas, and "p", "pc", "pcv" and
    /// "ps" are four separate keys. A new area needs a key unused both here and in
    /// LDRequestContainerBase.
    /// </summary>
    [DataContract]
    public class LDDeviceToClusterRequestContainer : LDRequestContainerBase
    {
        [DataMember(Name = "m")] public LDDeviceToClusterMessageRequestProtocol Message;
        [DataMember(Name = "i")] public LDDeviceToClusterInboxRequestProtocol Inbox;
        [DataMember(Name = "b")] public LDClusterOrDeviceToClusterBlobRequestProtocol Blob;
        [DataMember(Name = "c")] public LDDeviceToClusterContactRequestProtocol Contact;
        [DataMember(Name = "p")] public LDDeviceToClusterProfileRequestProtocol Profile;
        [DataMember(Name = "a")] public LDDeviceToClusterAddressBookRequestProtocol AddressBook;
        [DataMember(Name = "oas")] public LDDeviceToClusterOmletItemStoreRequestProtocol OmletAppStore;
        [DataMember(Name = "d")] public LDDeviceToClusterDeviceRequestProtocol Device;
        [DataMember(Name = "cs")] public LDDeviceToClusterCloudSyncRequestProtocol CloudSync;
        [DataMember(Name = "g")] public LDDeviceToClusterGameChallengeRequestProtocol GameChallenge;
        [DataMember(Name = "s")] public LDDeviceToClusterSubscriptionRequestProtocol Subscription;
        [DataMember(Name = "h")] public LDDeviceToClusterHighScoreRequestProtocol HighScore;
        [DataMember(Name = "n")] public LDDeviceToClusterNearbyItemRequestProtocol NearbyItem;
        [DataMember(Name = "M")] public LDDeviceToClusterMiscellaneousRequestProtocol Misc;
        [DataMember(Name = "o")] public LDDeviceToClusterDirectMessagingRequestProtocol Oob;
        [DataMember(Name = "w")] public LDDeviceToClusterWallPostRequestProtocol WallPost;
        [DataMember(Name = "t")] public LDDeviceToClusterIdentityTokenRequestProtocol IdentityToken;
        [DataMember(Name = "pc")] public LDDeviceToClusterPublicChatRequestProtocol PublicChat;
        [DataMember(Name = "pcv")] public LDDeviceToClusterProfileCardRequestProtocol ProfileCardViewed;
        [DataMember(Name = "es")] public LDClusterOrDeviceToClusterEventSummaryRequestProtocol EventSummary;
        [DataMember(Name = "um")] public LDDeviceToClusterUserModerationRequestProtocol UserModeration;
        [DataMember(Name = "ps")] public LDDeviceToClusterPresenceRequestProtocol Presence;
    }

    /// <summary>
    /// Uses the same key for each area as LDDeviceToClusterRequestContainer, from "m" through "ps".
    /// </summary>
    [DataContract]
    public class LDDeviceToClusterResponseContainer : LDResponseContainerBase
    {
        [DataMember(Name = "m")] public LDDeviceToClusterMessageResponseProtocol Message;
        [DataMember(Name = "i")] public LDDeviceToClusterInboxResponseProtocol Inbox;
        [DataMember(Name = "b")] public LDClusterOrDeviceToClusterBlobResponseProtocol Blob;
        [DataMember(Name = "c")] public LDDeviceToClusterContactResponseProtocol Contact;
        [DataMember(Name = "p")] public LDDeviceToClusterProfileResponseProtocol Profile;
        [DataMember(Name = "a")] public LDDeviceToClusterAddressBookResponseProtocol AddressBook;
        [DataMember(Name = "oas")] public LDDeviceToClusterOmletItemStoreResponseProtocol OmletAppStore;
        [DataMember(Name = "d")] public LDDeviceToClusterDeviceResponseProtocol Device;
        [DataMember(Name = "cs")] public LDDeviceToClusterCloudSyncResponseProtocol CloudSync;
        [DataMember(Name = "g")] public LDDeviceToClusterGameChallengeResponseProtocol GameChallenge;
        [DataMember(Name = "s")] public LDDeviceToClusterSubscriptionResponseProtocol Subscription;
        [DataMember(Name = "h")] public LDDeviceToClusterHighScoreResponseProtocol HighScore;
        [DataMember(Name = "n")] public LDDeviceToClusterNearbyItemResponseProtocol NearbyItem;
        [DataMember(Name = "M")] public LDDeviceToClusterMiscellaneousResponseProtocol Misc;
        [DataMember(Name = "o")] public LDDeviceToClusterDirectMessagingResponseProtocol Oob;
        [DataMember(Name = "w")] public LDDeviceToClusterWallPostResponseProtocol WallPost;
        [DataMember(Name = "t")] public LDDeviceToClusterIdentityTokenResponseProtocol IdentityToken;
        [DataMember(Name = "pc")] public LDDeviceToClusterPublicChatResponseProtocol PublicChat;
        [DataMember(Name = "pcv")] public LDDeviceToClusterProfileCardResponseProtocol ProfileCardViewed;
        [DataMember(Name = "es")] public LDClusterOrDeviceToClusterEventSummaryResponseProtocol EventSummary;
        [DataMember(Name = "um")] public LDDeviceToClusterUserModerationResponseProtocol UserModeration;
        [DataMember(Name = "ps")] public LDDeviceToClusterPresenceResponseProtocol Presence;
    }

    /// <summary>
    /// Unlike the other contracts, the keys here are the full field names; ClusterIdentities reads
    /// this type with Json.NET, which honours these attributes.
    /// </summary>
    [DataContract]
    public class LDPublicKeys
    {
        [DataMember(Name = "ClusterEndpoints")] public Dictionary<string, List<Uri>> ClusterEndpoints;
        [DataMember(Name = "ClusterKeys")] public Dictionary<string, Byte[]> ClusterKeys;
        [DataMember(Name = "DefaultCluster")] public string DefaultCluster;
        [DataMember(Name = "IdpEndpoints")] public List<Uri> IdpEndpoints;
        [DataMember(Name = "IdpKey")] public Byte[] IdpKey;
        [DataMember(Name = "ReadOnlyEndpoints")]  public List<Uri> ReadOnlyEndpoints;
        [DataMember(Name = "ReadOnlyKey")] public Byte[] ReadOnlyKey;
        [DataMember(Name = "IdpAuthnRequirement")] public GarteviaStrength IdpAuthnRequirement;
        [DataMember(Name = "SessionTemplate")] public Byte[] SessionTemplate;
        [DataMember(Name = "Handshake")] public Byte[] Handshake;
    }

    #endregion

    /// <summary>
    /// Carries an acceptance as a string, not as a number.
    /// </summary>
    [DataContract]
    public class LDAcceptanceChange : LDSynchronizedMessageBody
    {
        [DataMember(Name = "a")]
        public String Acceptance;
    }

    /// <summary>
    /// Keys are scoped per class, so here "p" is the pin and "a" the latitude, unrelated to the
    /// container keys. The expiry and location fields are nullable, so a payload without them
    /// leaves them null rather than 0.
    /// </summary>
    [DataContract]
    public class LDBroadcastSettings : LDJSONLoggable
    {
        [DataMember(Name = "p")]
        public String Pin;

        [DataMember(Name = "e")]
        public Nullable<long> Expiration;

        [DataMember(Name = "a")]
        public Nullable<double> Latitude;

        [DataMember(Name = "g")]
        public Nullable<double> Longitude;

        [DataMember(Name = "r")]
        public Nullable<long> Radius;

        [DataMember(Name = "c")]
        public String Country;

        [DataMember(Name = "b")]
        public String BroadcasterAccount;
    }

    /// <summary>
    /// LDAddMeInfo and LDJoinFeedInfo reuse keys for parallel data: "aa", "an" and "ap" hold a
    /// person's account, name and thumbnail link (AdderAccount, AdderName, AdderThumbnailLink in
    /// LDJoinFeedInfo), and "l", "p", "ad" and "mo" have matching names in both.
    /// </summary>
    [DataContract]
    public class LDAddMeInfo
    {
        [DataMember(Name = "aa")]
        public String Account;

        [DataMember(Name = "an")]
        public String ProfileName;

        [DataMember(Name = "ap")]
        public String ProfileThumbnailLink;

        [DataMember(Name = "l")]
        public String IntentLink;

        [DataMember(Name = "p")]
        public String Pin;

        [DataMember(Name = "U")]
        public Byte[] AppId;

        [DataMember(Name = "ad")]
        public LDAppRestletDetails AppDetails;

        [DataMember(Name = "mo")]
        public String MobileOS;
    }

    /// <summary>
    /// Adds the feed itself under "f" and its name and thumbnail link under "n" and "td".
    /// </summary>
    [DataContract]
    public class LDJoinFeedInfo
    {
        [DataMember(Name = "f")]
        public LDFeed Feed;

        [DataMember(Name = "p")]
        public String Pin;

        [DataMember(Name = "n")]
        public String FeedName;

        [DataMember(Name = "td")]
        public String FeedThumbnailLink;

        [DataMember(Name = "l")]
        public String IntentLink;

        [DataMember(Name = "aa")]
        public String AdderAccount;

        [DataMember(Name = "an")]
        public String AdderName;

        [DataMember(Name = "ap")]
        public String AdderThumbnailLink;

        [DataMember(Name = "ad")]
        public LDAppRestletDetails AppDetails;

        [DataMember(Name = "mo")]
        public String MobileOS;
    }

    /// <summary>
    /// EnabledTime is a plain long, so a setting sent without "t" reads as 0.
    /// </summary>
    [DataContract]
    public class LDFeatureSetting : LDJSONLoggable
    {
        [DataMember(Name = "t")]
        public long EnabledTime;
    }
}
