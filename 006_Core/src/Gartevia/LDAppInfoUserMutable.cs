/*
 * Defines JSON data contracts with short wire keys: a base whose text form and hash come from its
 * serialized JSON, an item identifier, and a record of user-editable app settings covering
 * platforms, store links, names, descriptions and user card options. Each class is plain data with
 * no validation, so callers fill and read the public fields directly, and the DataMember names
 * form the stored and transmitted format.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Core;
using Core.Model;

namespace Gartevia
{
	/// <summary>
	/// Base for loggable records: ToString gives the JsonUtils serialization of the whole object,
	/// so subclasses get a JSON text form for free.
	/// </summary>
	[DataContract]
	public class LDJSONLoggable
	{
		public override string ToString()
		{
			return JsonUtils.SerializeObject(this);
		}

		public override int GetHashCode()
		{
			// Objects whose serialized JSON is the same text get the same hash; every call
			// serializes again, and changing any serialized field changes the hash.
			return ToString().GetHashCode();
		}
	}

	/// <summary>
	/// Identifies an item by type, creator and id; ItemType holds either ITEM_TYPE_APP or
	/// ITEM_TYPE_STICKER_PACK when set to one of these constants.
	/// </summary>
	[DataContract]
	public class LDItemId : LDJSONLoggable
	{
		public static readonly string ITEM_TYPE_APP = "App";
		public static readonly string ITEM_TYPE_STICKER_PACK = "StickerPack";

		/// <summary>
		/// The short names are the keys in serialized data, so renaming one stops existing data
		/// from mapping onto this field.
		/// </summary>
		[DataMember(Name = "it")]
		public string ItemType;

		[DataMember(Name = "c")]
		public string Creator;

		[DataMember(Name = "a")]
		public string GivenId;

	}

	/// <summary>
	/// Inherits from LDItemInfoUserMutable rather than LDJSONLoggable, so the JSON ToString and
	/// hash above do not come with it through this chain.
	/// </summary>
	[DataContract]
	public class LDAppInfoUserMutable : LDItemInfoUserMutable
	{

		public static readonly string PLATFORM_ANDROID = "Android";
		public static readonly string PLATFORM_WEB = "Web";
		public static readonly string PLATFORM_IOS = "IOS";

		public static readonly string APP_DRAWER = "Drawer";
		public static readonly string APP_EDITOR = "Editor";
		public static readonly string APP_GAME = "Game";
		
		/// <summary>
		/// Nullable flags let an unset value stay separate from an explicit false.
		/// </summary>
		[DataMember(Name = "ae")]
		public bool? AndroidEnabled;

		[DataMember(Name = "adr")]
		public bool? AndroidDrawer;

		[DataMember(Name = "aed")]
		public bool? AndroidEditor;

		[DataMember(Name = "aga")]
		public bool? AndroidGame;

		[DataMember(Name = "ie")]
		public bool? IOSEnabled;

		/// <summary>
		/// The Android drawer, editor and game settings are nullable flags, while the iOS and web
		/// ones are strings, so the same slot takes different value types on each platform.
		/// </summary>
		[DataMember(Name = "idr")]
		public string IOSDrawer;

		[DataMember(Name = "ied")]
		public string IOSEditor;

		[DataMember(Name = "iga")]
		public string IOSGame;

		[DataMember(Name = "we")]
		public bool? WebEnabled;

		[DataMember(Name = "wdr")]
		public string WebDrawer;

		[DataMember(Name = "wed")]
		public string WebEditor;

		[DataMember(Name = "wga")]
		public string WebGame;

		[DataMember(Name = "sui")]
		public string IOSStoreUrl;

		[DataMember(Name = "sua")]
		public string AndroidStoreUrl;

		[DataMember(Name = "suw")]
		public string WebUrl;

		[DataMember(Name = "icb")]
		public string IOSCallback;

		[DataMember(Name = "apn")]
		public string AndroidPackageName;

		[DataMember(Name = "ibls")]
		public string IconBlobLinkString;

		[DataMember(Name = "ssl")]
		public List<LDAppScreenshot> ScreenShotsList;

		[DataMember(Name = "asl")]
		public List<LDAppStore> AppStoresList;

		[DataMember(Name = "lc")]
		public string Languages;

		[DataMember(Name = "n")]
		public string Name;

		[DataMember(Name = "nt")]
		public string NameTranslations;

		[DataMember(Name = "ru")]
		public string RedirectUris;

		[DataMember(Name = "vpru")]
		public string VideoPostReportUri;

		[DataMember(Name = "vpd")]
		public string VideoPostDomain;

		[DataMember(Name = "d")]
		public string Description;

		[DataMember(Name = "dt")]
		public string DescriptionTranslations;

		[DataMember(Name = "ucd")]
		public string UserCardDomain;

		[DataMember(Name = "ucfiai")]
		public string UserCardFullIOSAppId;

		[DataMember(Name = "ucils")]
		public string UserCardIOSLinkScheme;

		[DataMember(Name = "uctpl")]
		public string UserCardTemplate;

		[DataMember(Name = "ucwbg")]
		public string UserCardWebBackground;

		[DataMember(Name = "ucacbg")]
		public string UserCardAssetCardBackground;

		[DataMember(Name = "ucadp")]
		public string UserCardAssetDefaultProfile;

		[DataMember(Name = "ucapfg")]
		public string UserCardAssetProfileForeground;

		[DataMember(Name = "ucdm")]
		public string UserCardDefaultMessage;

		[DataMember(Name = "ucstt")]
		public string UserCardShareTitleTemplate;

		[DataMember(Name = "ucsdt")]
		public string UserCardShareDescriptionTemplate;

		[DataMember(Name = "uciasi")]
		public string UserCardIOSAppStoreId;

		[DataMember(Name = "apsks")]
		public string AndroidPackageSigningKeySha256s;

		[DataMember(Name = "ucit")]
		public string UserCardIntroTitle;

		[DataMember(Name = "ucid")]
		public string UserCardIntroDescription;
		
		[DataMember(Name = "pbmd")]
		public string PortalBetaMetadata;
		

	}
}
