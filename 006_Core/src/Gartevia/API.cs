/*
 * Declares the serializable data shapes for profiles, posts, stickers, apps and item listings, and
 * each DataMember Name gives the short key a member has on the wire. Several types are containers
 * whose fields each hold one variant, such as the post, receipt and item containers. LDItemInfo
 * splits an item into immutable, system-mutable and user-mutable parts. Empty subclasses add no
 * members and serialize with only what they inherit.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartevia
{
  /// <summary>
  /// HasAppTime is long? so a missing value stays null instead of reading as 0, while Version is a
  /// plain long and falls back to 0.
  /// </summary>
  [DataContract]
  public class LDContactProfile
  {
    [DataMember(Name="n")] public string Name;
    [DataMember(Name="p")] public string ProfilePictureLink;
    [DataMember(Name="d")] public byte[] ProfileDecryptedHash;
    [DataMember(Name="v")] public long Version;
    [DataMember(Name="i")] public List<LDIdentity> Identities;
    [DataMember(Name="t")] public long? HasAppTime;
    [DataMember(Name="pv")] public string ProfileVideoLink;
    /// <summary>
    /// The video link and hash pair mirrors the picture pair under "p" and "d", with "v" appended
    /// to each key.
    /// </summary>
    [DataMember(Name="dv")] public byte[] ProfileVideoDecryptedHash;
  }
  [DataContract]
  public class LDProfilePublicState
  {
    [DataMember(Name="f")] public List<string> Features;
    [DataMember(Name="p")] public Dictionary<string,LDFeatureSetting> Settings;
  }
  /// <summary>
  /// The "ai" and "si" keys are reused for the same app and sticker-pack split in the listing and
  /// immutable containers.
  /// </summary>
  [DataContract]
  public class LDItemInfoContainer
  {
    [DataMember(Name="ai")] public LDAppInfo AppInfo;
    [DataMember(Name="si")] public LDStickerPackInfo StickerPackInfo;
  }
  [DataContract]
  public class LDItemInfoListingContainer
  {
    [DataMember(Name="ai")] public LDAppInfoListingWrapper AppInfoList;
    [DataMember(Name="si")] public LDStickerPackInfoListingWrapper StickerPackInfoList;
  }
  [DataContract]
  public class LDApiKey
  :LDJSONLoggable  {
    [DataMember(Name="k")] public byte[] ClientApiKeyId;
    [DataMember(Name="s")] public byte[] ClientApiKeySecret;
    /// <summary>
    /// ServerApiKeySecret's key differs from ClientApiKeySecret's "s" only by case; keys are
    /// case-sensitive, so changing either to the other's case would make two members share one key.
    /// </summary>
    [DataMember(Name="S")] public byte[] ServerApiKeySecret;
    [DataMember(Name="t")] public long CreationTime;
    [DataMember(Name="d")] public bool Deactivated;
  }
  [DataContract]
  public class LDScoreBoardEntry
  :LDJSONLoggable  {
    [DataMember(Name="a")] public string Account;
    [DataMember(Name="n")] public string ProfileName;
    [DataMember(Name="p")] public string ProfilePictureLink;
    /// <summary>
    /// Score and Rank are nullable, so an entry can carry neither without them reading as 0.
    /// </summary>
    [DataMember(Name="s")] public double? Score;
    [DataMember(Name="r")] public long? Rank;
    [DataMember(Name="d")] public byte[] ProfileDecryptedHash;
  }
  [DataContract]
  public class LDImageSearchResult
  {
    [DataMember(Name="t")] public string Title;
    [DataMember(Name="w")] public int Width;
    [DataMember(Name="h")] public int Height;
    [DataMember(Name="s")] public string ThumbnailUrl;
    [DataMember(Name="f")] public string FullsizeUrl;
    /// <summary>
    /// FileSize under "S" and ThumbnailUrl under "s" are told apart only by case.
    /// </summary>
    [DataMember(Name="S")] public int FileSize;
    [DataMember(Name="c")] public string ContentType;
  }
  /// <summary>
  /// Posts and ContinuationKey follow the same list plus byte token pairing as Items and NextToken
  /// in the listing wrappers.
  /// </summary>
  [DataContract]
  public class LDWall
  {
    [DataMember(Name="p")] public List<LDPostContainer> Posts;
    [DataMember(Name="c")] public byte[] ContinuationKey;
  }
  /// <summary>
  /// Holds one field per LDPost subclass; another post kind needs its own field and a key not used
  /// here (v, m, s).
  /// </summary>
  [DataContract]
  public class LDPostContainer
  :LDJSONLoggable  {
    [DataMember(Name="v")] public LDVideoPost VideoPost;
    [DataMember(Name="m")] public LDMessagePost MessagePost;
    [DataMember(Name="s")] public LDScreenShotPost ScreenShotPost;
  }
  [DataContract]
  public class LDUser
  :LDJSONLoggable  {
    [DataMember(Name="a")] public string Account;
    [DataMember(Name="n")] public string DisplayName;
    [DataMember(Name="p")] public string ProfilePictureLink;
    [DataMember(Name="o")] public LDIdentity OmletId;
  }
  [DataContract]
  public class LDPostTagWithLocalization
  {
    [DataMember(Name="pt")] public LDPostTag PostTag;
    [DataMember(Name="l")] public string Localization;
  }
  [DataContract]
  public class LDPackageInfo
  :LDJSONLoggable  {
    [DataMember(Name="p")] public string PackageName;
    [DataMember(Name="n")] public string AppName;
    [DataMember(Name="i")] public string IconBlobLink;
    [DataMember(Name="c")] public long? WallPostCount;
  }
  [DataContract]
  public class LDPublicChatInfo
  :LDJSONLoggable  {
    [DataMember(Name="f")] public LDFeed Feed;
    [DataMember(Name="id")] public byte[] AppId;
    [DataMember(Name="pid")] public string PackageId;
    [DataMember(Name="n")] public string LobbyName;
    /// <summary>
    /// Stripe and Members are plain ints, so when absent they read as 0.
    /// </summary>
    [DataMember(Name="s")] public int Stripe;
    [DataMember(Name="dn")] public string DisplayName;
    [DataMember(Name="m")] public int Members;
  }
  [DataContract]
  public class LDPresenceState
  :LDJSONLoggable  {
    [DataMember(Name="a")] public string Account;
    [DataMember(Name="n")] public string LastAppName;
    [DataMember(Name="b")] public string LastAppIconBlobLink;
    [DataMember(Name="o")] public bool Online;
    [DataMember(Name="t")] public long LastOnline;
    [DataMember(Name="s")] public string StreamingLink;
    /// <summary>
    /// LastStream under "S" and StreamingLink under "s" differ only by case.
    /// </summary>
    [DataMember(Name="S")] public long LastStream;
  }
  /// <summary>
  /// Has no data members, so an instance serializes with no keys.
  /// </summary>
  [DataContract]
  public class LDEnum
  {
  }
  [DataContract]
  public class LDFlaggedRecord
  {
    [DataMember(Name="w")] public string Flagger;
    [DataMember(Name="r")] public string Reason;
    [DataMember(Name="t")] public long Timestamp;
  }
  [DataContract]
  public class LDReceiptContainer
  {
    [DataMember(Name="m")] public LDMockReceipt MockReceipt;
  }
  [DataContract]
  public class LDBillingInfoContainer
  {
    [DataMember(Name="m")] public LDMockBillingInfo MockBillingInfo;
  }
  [DataContract]
  public class LDStickerPackInfoUserMutable
  :LDItemInfoUserMutable  {
    /// <summary>
    /// Languages is a single string while Tags is a list; the translation dictionaries sit beside
    /// Name and Description and are keyed by string.
    /// </summary>
    [DataMember(Name="lc")] public string Languages;
    [DataMember(Name="tg")] public List<string> Tags;
    [DataMember(Name="n")] public string Name;
    [DataMember(Name="nt")] public Dictionary<string,string> NameTranslations;
    [DataMember(Name="d")] public string Description;
    [DataMember(Name="dt")] public Dictionary<string,string> DescriptionTranslations;
    [DataMember(Name="p")] public string PortraitPreviewPackLink;
    [DataMember(Name="pl")] public string LandscapePreviewPackLink;
    [DataMember(Name="pdh")] public byte[] PortraitEncryptedPreviewHash;
    /// <summary>
    /// The "pdh" and "pdhl" hashes pair with the "p" and "pl" links, portrait and landscape
    /// respectively.
    /// </summary>
    [DataMember(Name="pdhl")] public byte[] LandscapeEncryptedPreviewHash;
    [DataMember(Name="s")] public List<LDSticker> Stickers;
    [DataMember(Name="op")] public string OriginalPublisher;
  }
  /// <summary>
  /// Adds no members, so it serializes with exactly the five keys of LDItemInfoSystemMutable;
  /// LDStickerPackInfoSystemMutable below is the same.
  /// </summary>
  [DataContract]
  public class LDAppInfoSystemMutable
  :LDItemInfoSystemMutable  {
  }
  [DataContract]
  public class LDStickerPackInfoSystemMutable
  :LDItemInfoSystemMutable  {
  }
  [DataContract]
  public class LDNearbyItemFeedMetadata
  :LDJSONLoggable  {
    [DataMember(Name="n")] public string FeedName;
    [DataMember(Name="t")] public string ThumbnailLink;
    [DataMember(Name="d")] public byte[] ThumbnailDecryptedHash;
    [DataMember(Name="p")] public bool RequiresPin;
    [DataMember(Name="l")] public double Latitude;
    [DataMember(Name="g")] public double Longitude;
    [DataMember(Name="b")] public string BroadcasterAccount;
  }
  [DataContract]
  public class LDProfileIdentitySetting
  {
    [DataMember(Name="i")] public LDIdentity Identity;
  }
  /// <summary>
  /// Adds nothing to LDItemInfo, so app and sticker-pack items carry the same "i", "s" and "u"
  /// containers and differ only by type.
  /// </summary>
  [DataContract]
  public class LDAppInfo
  :LDItemInfo  {
  }
  [DataContract]
  public class LDStickerPackInfo
  :LDItemInfo  {
  }
  [DataContract]
  public class LDAppInfoListingWrapper
  {
    [DataMember(Name="i")] public List<LDAppInfo> Items;
    [DataMember(Name="nt")] public byte[] NextToken;
  }
  [DataContract]
  public class LDStickerPackInfoListingWrapper
  {
    [DataMember(Name="i")] public List<LDStickerPackInfo> Items;
    [DataMember(Name="nt")] public byte[] NextToken;
  }
  /// <summary>
  /// Subclass keys avoid those LDPost already declares (id, ct, t, v, l, c, s, g, un, up, oi, yl,
  /// an, ai); new members must keep clear of them too.
  /// </summary>
  [DataContract]
  public class LDVideoPost
  :LDPost  {
    [DataMember(Name="d")] public string Description;
    [DataMember(Name="b")] public string BlobLinkString;
    [DataMember(Name="r")] public byte[] VideoBlobRefTag;
    /// <summary>
    /// "B" for the thumbnail and "b" for the video blob, "H" for Height and "h" for HlsUrl, and "D"
    /// for Duration and "d" for Description each differ only by case.
    /// </summary>
    [DataMember(Name="B")] public string ThumbnailBlobLinkString;
    [DataMember(Name="h")] public string HlsUrl;
    [DataMember(Name="u")] public string LinkUrl;
    /// <summary>
    /// Each LDM3U8Info entry holds its headers, durations and files as string lists.
    /// </summary>
    [DataMember(Name="m")] public List<LDM3U8Info> M3u8s;
    /// <summary>
    /// Height, Width and Duration are nullable, so a post can omit them without reading as 0.
    /// </summary>
    [DataMember(Name="H")] public int? Height;
    [DataMember(Name="W")] public int? Width;
    [DataMember(Name="D")] public double? Duration;
  }
  [DataContract]
  public class LDMessagePost
  :LDPost  {
    /// <summary>
    /// Message reuses the "d" key that the video and screenshot posts give to Description.
    /// </summary>
    [DataMember(Name="d")] public string Message;
  }
  [DataContract]
  public class LDScreenShotPost
  :LDPost  {
    [DataMember(Name="d")] public string Description;
    [DataMember(Name="b")] public string BlobLinkString;
    /// <summary>
    /// The screenshot thumbnail uses "tn" where LDVideoPost uses "B".
    /// </summary>
    [DataMember(Name="tn")] public string ThumbnailLinkString;
    [DataMember(Name="u")] public string LinkUrl;
    [DataMember(Name="H")] public int? Height;
    [DataMember(Name="W")] public int? Width;
  }
  [DataContract]
  public class LDMockReceipt
  {
    /// <summary>
    /// Junk is the only member, an opaque byte array; LDMockBillingInfo below has the same shape.
    /// </summary>
    [DataMember(Name="j")] public byte[] Junk;
  }
  [DataContract]
  public class LDMockBillingInfo
  {
    [DataMember(Name="j")] public byte[] Junk;
  }
  /// <summary>
  /// Empty base; LDStickerPackInfoUserMutable declares all of its members itself.
  /// </summary>
  [DataContract]
  public class LDItemInfoUserMutable
  {
  }
  [DataContract]
  public class LDAppScreenshot
  {
    [DataMember(Name="tb")] public string ThumbnailBlobLinkString;
    [DataMember(Name="fb")] public string FullsizeBlobLinkString;
  }
  [DataContract]
  public class LDAppStore
  {
    [DataMember(Name="e")] public string PackageName;
    [DataMember(Name="d")] public string Url;
  }
  [DataContract]
  public class LDSticker
  {
    [DataMember(Name="i")] public string Id;
    [DataMember(Name="w")] public int Width;
    [DataMember(Name="h")] public int Height;
    [DataMember(Name="tb")] public string ThumbnailBlobLinkString;
    [DataMember(Name="tdh")] public byte[] ThumbnailDecryptedHash;
    [DataMember(Name="fb")] public string FullsizeBlobLinkString;
    [DataMember(Name="fdh")] public byte[] FullsizeDecryptedHash;
    [DataMember(Name="v")] public bool IsVideo;
    [DataMember(Name="n")] public string Name;
    [DataMember(Name="d")] public string Description;
    [DataMember(Name="t")] public List<string> Tags;
  }
  /// <summary>
  /// The nullable members can be left out without reading as false or 0, and Price sits under the
  /// "$" key.
  /// </summary>
  [DataContract]
  public class LDItemInfoSystemMutable
  {
    [DataMember(Name="p")] public string PublishedState;
    [DataMember(Name="ep")] public bool? WasEverPublished;
    [DataMember(Name="$")] public LDPrice Price;
    [DataMember(Name="c")] public long? CreationTimestamp;
    [DataMember(Name="m")] public long? LastModifiedTimestamp;
  }
  [DataContract]
  public class LDItemInfo
  {
    /// <summary>
    /// ImmutableContainer holds an app or sticker-pack variant under "ai" or "si".
    /// </summary>
    [DataMember(Name="i")] public LDItemInfoImmutableContainer ImmutableContainer;
    [DataMember(Name="s")] public LDItemInfoSystemMutableContainer SystemMutableContainer;
    [DataMember(Name="u")] public LDItemInfoUserMutableContainer UserMutableContainer;
  }
  /// <summary>
  /// Views and Likes are plain longs that read as 0 when absent, while Score and YouLiked are
  /// nullable and stay null.
  /// </summary>
  [DataContract]
  public class LDPost
  :LDJSONLoggable  {
    [DataMember(Name="id")] public LDPostId PostId;
    [DataMember(Name="ct")] public long CreationDate;
    [DataMember(Name="t")] public string Title;
    [DataMember(Name="v")] public long Views;
    [DataMember(Name="l")] public long Likes;
    [DataMember(Name="c")] public List<LDComment> Comments;
    [DataMember(Name="s")] public double? Score;
    [DataMember(Name="g")] public List<LDPostTag> PostTags;
    [DataMember(Name="un")] public string PosterName;
    [DataMember(Name="up")] public string PosterProfilePictureLink;
    [DataMember(Name="oi")] public LDIdentity OmletId;
    [DataMember(Name="yl")] public bool? YouLiked;
    [DataMember(Name="an")] public string AppName;
    [DataMember(Name="ai")] public string AppIconBlobLink;
  }
  /// <summary>
  /// Duration here is a list of strings, unlike the double? Duration on LDVideoPost.
  /// </summary>
  [DataContract]
  public class LDM3U8Info
  :LDJSONLoggable  {
    [DataMember(Name="r")] public string BitRate;
    [DataMember(Name="h")] public List<string> Headers;
    [DataMember(Name="t")] public List<string> Duration;
    [DataMember(Name="b")] public List<string> File;
  }
  /// <summary>
  /// Free and Usd are separate members; nothing here ties a free price to a Usd of 0.
  /// </summary>
  [DataContract]
  public class LDPrice
  {
    [DataMember(Name="f")] public bool Free;
    [DataMember(Name="usd")] public double Usd;
  }
  [DataContract]
  public class LDItemInfoImmutableContainer
  {
    [DataMember(Name="ai")] public LDAppInfoImmutable AppInfoImmutable;
    [DataMember(Name="si")] public LDStickerPackInfoImmutable StickerPackInfoImmutable;
  }
  [DataContract]
  public class LDComment
  {
    [DataMember(Name="ct")] public string Commenter;
    /// <summary>
    /// Comment is a byte array rather than a string.
    /// </summary>
    [DataMember(Name="c")] public byte[] Comment;
  }
  [DataContract]
  public class LDAppInfoImmutable
  :LDItemInfoImmutable  {
  }
  [DataContract]
  public class LDStickerPackInfoImmutable
  :LDItemInfoImmutable  {
  }
  [DataContract]
  public class LDItemInfoImmutable
  {
    /// <summary>
    /// ItemId is the only immutable member, inherited unchanged by LDAppInfoImmutable and
    /// LDStickerPackInfoImmutable above.
    /// </summary>
    [DataMember(Name="id")] public LDItemId ItemId;
  }
}
