/*
 * Declares serialized data contracts for carrier APN lookups, page history, feed detail lists,
 * sticker packs and their purchases, and a reset response that carries identities and a cloud
 * configuration. Each wire key is fixed by its DataMember Name, so a C# field can be renamed but
 * its Name must stay as it is.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJApnList
    {
        /// <summary>
        /// The lower-case key "carrier" differs from the capitalized keys around it, and keys must
        /// match exactly, case included.
        /// </summary>
        [DataMember(Name = "carrier")]
        public string Carrier;

        [DataMember(Name = "Apns")]
        public List<YJApn> Apns;
    }

    [DataContract]
    public class YJApnRequest
    {
        /// <summary>
        /// Nullable, so a missing code stays null instead of being read as 0. The same holds for
        /// Mnc.
        /// </summary>
        [DataMember(Name = "Mcc")]
        public int? Mcc;

        [DataMember(Name = "Mnc")]
        public int? Mnc;
    }

    [DataContract]
    public class YJClientCloudConfig
    {
        [DataMember(Name = "Provider")]
        public string Provider;

        [DataMember(Name = "Certificate")]
        public string Certificate;

        [DataMember(Name = "ConsumerToken")]
        public string ConsumerToken;

        [DataMember(Name = "ConsumerSecret")]
        public string ConsumerSecret;

        [DataMember(Name = "AccessToken")]
        public string AccessToken;

        [DataMember(Name = "AccessSecret")]
        public string AccessSecret;

        [DataMember(Name = "RefreshToken")]
        public string RefreshToken;

        /// <summary>
        /// Nullable like the other optional numbers here, so a config without an expiration carries
        /// null rather than 0.
        /// </summary>
        [DataMember(Name = "Expiration")]
        public long? Expiration;

        [DataMember(Name = "BlobsFolder")]
        public string BlobsFolder;

        [DataMember(Name = "Account")]
        public string Account;
    }

    [DataContract]
    public class YJPageHistoryRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        /// <summary>
        /// Unlike Limit, Before is not nullable, so it is always sent and is 0 when left unset.
        /// </summary>
        [DataMember(Name = "Before")]
        public long Before;

        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Limit")]
        public int? Limit;
    }

    [DataContract]
    public class YJFeedDetailsListRequest
    {
        /// <summary>
        /// Both bounds are nullable, so either one may be left null independently of the other.
        /// </summary>
        [DataMember(Name = "Oldest")]
        public long? Oldest;

        [DataMember(Name = "Newest")]
        public long? Newest;
    }

    [DataContract]
    public class YJFeedDetailsList
    {
        [DataMember(Name = "Details")]
        public List<YJFeedDetails> Details;
    }

    [DataContract]
    public class YJOmletStickerPack
    {
        [DataMember(Name = "ProductId")]
        public string ProductId;

        [DataMember(Name = "Tag")]
        public string Tag;

        [DataMember(Name = "ThumbnailURL")]
        public string ThumbnailURL;

        [DataMember(Name = "MasterURL")]
        public string MasterURL;

        [DataMember(Name = "LocalizedPrice")]
        public string LocalizedPrice;

        [DataMember(Name = "LocalizedTitle")]
        public string LocalizedTitle;

        [DataMember(Name = "LocalizedDescription")]
        public string LocalizedDescription;

        [DataMember(Name = "LocalizedArtistName")]
        public string LocalizedArtistName;

        /// <summary>
        /// Holds per-locale text in the YJOmletStickerPackLocalization shape declared at the end of
        /// this file.
        /// </summary>
        [DataMember(Name="Localizations")]
        public List<YJOmletStickerPackLocalization> Localizations;
    }

    [DataContract]
    public class YJOmletStickerPackList
    {
        [DataMember(Name = "StickerPacks")]
        public List<YJOmletStickerPack> StickerPacks;
    }

    [DataContract]
    public class YJOmletStickerPackPurchase
    {
        [DataMember(Name = "Data")]
        public string Data;

        [DataMember(Name = "Signature")]
        public string Signature;

        [DataMember(Name = "Certificate")]
        public string Certificate;
    }

    [DataContract]
    public class YJResetResponse
    {
        [DataMember(Name = "Identities")]
        public List<YJIdentityDetails> Identities;

        [DataMember(Name = "FrontendUrl")]
        public string FrontendUrl;

        /// <summary>
        /// Nests a whole YJClientCloudConfig, so its keys are read inside the "CloudConfig" object.
        /// </summary>
        [DataMember(Name = "CloudConfig")]
        public YJClientCloudConfig CloudConfig;

        /// <summary>
        /// A plain long, so a response without this key yields 0.
        /// </summary>
        [DataMember(Name="ProtocolVersion")]
        public long ProtocolVersion;
    }

    [DataContract]
    public class YJOmletStickerPackLocalization
    {
        [DataMember(Name = "Locale")]
        public string Locale;

        [DataMember(Name = "Title")]
        public string Title;

        [DataMember(Name = "Description")]
        public string Description;

        [DataMember(Name = "Artist")]
        public string Artist;
    }
}
