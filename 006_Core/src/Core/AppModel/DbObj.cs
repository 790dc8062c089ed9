/*
 * Maps the DbObj class both to the SQLite "Obj" table and to a data contract for serialized
 * objects. One instance can carry every field that any object kind uses, and it implements all of
 * the per-kind interfaces at once. Stored columns often sit beside [Ignore]d wrapper properties.
 * Nullable columns get plain-value wrappers with fallback values, and JSON or binary columns get
 * typed views that encode and decode on access. Some setters also keep derived index columns, such
 * as the renderable flag and the short blob hash, in step with the value being set. InFlightObj
 * adds sender and feed fields that are serialized but not stored, and DelayedObj maps a separate
 * table of delayed messages together with the dependency each one waits on.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;

using SQLite;

using Android.Runtime;

using Core.Protocol;

namespace Core.AppModel
{
	/// <summary>
	/// For EVERYTHING the server sends us.
	/// </summary>
	[Android.Runtime.Preserve(AllMembers = true)]
	[Table("Obj")]
	[DataContract()]
	public class DbObj :
		IObj,
		IRenderableObj,
		IAnimatedGifObj,
		IAppObj,
		ICanvasObj,
		IContactObj,
		IContactJoinedObj,
		IDeleteObj,
		IFavoriteThingObj,
		IFeedDetailsObj,
		IFeedRemovalObj,
		IFileObj,
		IILBCObj,
		ILikeObj,
		ILocationObj,
		IMembershipObj,
		INearbyFeedSharingObj,
		IPictureObj,
		IStickerObj,
		ITextObj,
		IWebAppNotificationObj,
		IVideoObj,
		ICommentObj,
		ILastReadObj,
		INotificationReadObj,
		IDataObj
	{
		/// <summary>
		/// Repeats the literal given to the Table attribute above. The two are separate strings, so
		/// renaming the table means changing both of them.
		/// </summary>
		public const string TABLE = "Obj";

		// Client information
		[IgnoreDataMember]
		[AutoIncrement]
		[PrimaryKey]
		public long Id
		{
			// Local autoincrement key that is left out of the serialized form. An object
			// deserialized from the server keeps Id 0 until it is inserted.
			get;
			set;
		}

		/// <summary>
		/// The id of the feed this Obj belongs to
		/// </summary>
		[IgnoreDataMember]
		[Indexed(Name="FeedIndex", Order=0)]
		public long FeedId
		{
			// FeedId is key 0 of the composite FeedIndex, followed by RawRenderable (1) and
			// ServerTimestamp (2). A query that filters one feed's renderable objects and orders
			// them by server time can therefore walk this single index.
			get;
			set;
		}

		/// <summary>
		/// The id of the identity that sent this Obj.
		/// </summary>
		[IgnoreDataMember]
		public long SenderId
		{
			get;
			set;
		}

		// Server information
		/// <summary>
		/// Null if unsaved
		/// </summary>
		[IgnoreDataMember]
		[Column("ServerIdentifier")]
		public string EncodedServerIdentifier
		{
			get;
			set;
		}

		/// <summary>
		/// Typed view over EncodedServerIdentifier, stored as JSON. Each read deserializes the
		/// string again, so a change made to the returned reference is kept only if it is assigned
		/// back through this setter. Null maps to null in both directions.
		/// </summary>
		[IgnoreDataMember]
		[Ignore]
		public YJObjectReference ServerIdentifier
		{
			get
			{
				if (EncodedServerIdentifier != null) {
					return JsonUtils.DeserializeObject<YJObjectReference> (EncodedServerIdentifier);
				}
				return null;
			}

			set
			{
				if (value != null) {
					EncodedServerIdentifier = JsonUtils.SerializeObject(value);
				} else {
					EncodedServerIdentifier = null;
				}
			}
		}

		/// <summary>
		/// Timestamp is both stored and serialized. ServerTimestamp, by contrast, stays local and
		/// is the last key of both FeedIndex and ObjectsIndex.
		/// </summary>
		[DataMember(Name="timestamp")]
		public long Timestamp
		{
			get;
			set;
		}

		[IgnoreDataMember]
		[Indexed(Name="FeedIndex", Order=2)]
		[Indexed(Name="ObjectsIndex", Order=2)]
		public long ServerTimestamp
		{
			get;
			set;
		}

		// Matching on base64 encoded string is too slow, so have to use the binary representation
		[DataMember(Name="universalId")]
		[SecondaryKey]
		public byte[] UniversalId
		{
			get;
			set;
		}

		/// <summary>
		/// Paired with UniversalId through the quick-index attribute. This gives lookups a long
		/// value to compare before the full byte array.
		/// </summary>
		[SecondaryKeyQuickIndex]
		[IgnoreDataMember]
		public long ShortUniversalId
		{
			get;
			set;
		}

		/// <summary>
		/// Nullable, so an object without a parent stores NULL rather than an id of 0.
		/// </summary>
		[IgnoreDataMember]
		[Indexed]
		public long? ParentId
		{
			get;
			set;
 		}

		/// <summary>
		/// Stored column for likes. The getter re-encodes the current Likes dictionary, decoding
		/// the raw bytes first if Likes has not been read yet. The setter only keeps the raw bytes
		/// for Likes to decode later. Writing the object therefore persists any in-place edits made
		/// to Likes.
		/// </summary>
		[IgnoreDataMember]
		public byte[] EncodedLikes
		{
			get
			{
				return LikeEncoder.Encode (Likes);
			}

			set
			{
				_EncodedLikes = value;
			}
		}

		/// <summary>
		/// Raw bytes as last assigned. They are read only when Likes builds its dictionary for the
		/// first time.
		/// </summary>
		private byte[] _EncodedLikes = null;

		/// <summary>
		/// Mapping of like owner ids to like counts, for fast loading out of objects.
		/// </summary>
		[IgnoreDataMember]
		[Ignore]
		public Dictionary<long, long> Likes
		{
			get
			{
				// Decodes once and then caches the result. Later reads return the same dictionary,
				// and since there is no setter, likes are changed by editing that dictionary in
				// place.
				return _LazyLikeDictionary ?? (_LazyLikeDictionary = LikeEncoder.Decode (_EncodedLikes));
			}
		}
		private Dictionary<long, long> _LazyLikeDictionary = null;
		
		/// <summary>
		/// Quick access to the number of likes (for quick sorting / filtering)
		/// </summary>
		[IgnoreDataMember]
		public long LikeCount
		{
			// A column of its own, not derived from Likes here, so whoever changes Likes sets this
			// count separately.
			get;
			set;
		}

		/// <summary>
		/// Quick access to the number of comments (for quick sorting / filtering)
		/// </summary>
		[IgnoreDataMember]
		public long CommentCount
		{
			get;
			set;
		}

		/// <summary>
		/// When getting updates or objects, this masks in information to say this object was not actually requested!
		/// We cache it, and stuff gets confusing.
		/// </summary>
		[DataMember(Name="Tally")]
		[Ignore]
		public int? Tally
		{
			// Because of [Ignore], this value exists only on objects as received and is gone once
			// the row is read back from the database.
			get;
			set;
		}

		/// <summary>
		/// RawType is key 1 of ObjectsIndex. Writing it directly leaves RawRenderable as it was;
		/// only the Type setter keeps the two in step.
		/// </summary>
		[Indexed(Name="ObjectsIndex", Order=1)]
		[IgnoreDataMember]
		[Column("Type")]
		public string RawType
		{
			get;
			set;
		}

		[IgnoreDataMember]
		[Ignore]
		public string Type
		{
			get
			{
				return RawType;
			}

			// Recomputes the renderable flag from ObjTypes. For example, "text" gives true and a
			// type outside that set gives false. Assigning Type after ForceNonRenderable therefore
			// sets the flag from the type again.
			set
			{
				RawType = value;
				RawRenderable = ObjTypes.IsRenderable (value);
			}
		}

		/// <summary>
		/// The renderable flag itself.
		/// </summary>
		[Indexed(Name="FeedIndex", Order=1)]
		[IgnoreDataMember]
		[Column("Renderable")]
		public bool RawRenderable
		{
			// RawRenderable is key 1 of FeedIndex, between FeedId and ServerTimestamp.
			get;
			set;
		}

		/// <summary>
		/// Wraps <see cref="ObjTypes.IsRenderable"/>
		/// </summary>
		[Ignore]
		[IgnoreDataMember]
		public bool Renderable
		{
			get
			{
				return RawRenderable;
			}
		}

		/// <summary>
		/// One-way operation that makes this object unrenderable (even if its type would usually be renderable).
		/// Used, for instance, for file objects, after the user downloads them.
		/// </summary>
		public void ForceNonRenderable ()
		{
			RawRenderable = false;
		}

		[IgnoreDataMember]
		[Column("RequiredBlobHash")]
		public byte[] RawRequiredBlobHash
		{
			get;
			set;
		}

		[IgnoreDataMember]
		[Column("RequiredBlobShortHash")]
		[Indexed]
		public long RequiredBlobShortHash
		{
			get;
			set;
		}

		[Ignore]
		[IgnoreDataMember]
		public byte[] RequiredBlobHash
		{
			get
			{
				return RawRequiredBlobHash;
			}

			// Keeps the indexed short hash in step with the blob hash: null stores 0, and anything
			// else stores CommonUtils.SafeHashCode of the bytes. A match on the short hash only
			// narrows candidates, because different hashes can share the same long. Assigning
			// RawRequiredBlobHash directly skips this update.
			set
			{
				RawRequiredBlobHash = value;
				if (value == null) {
					RequiredBlobShortHash = 0L;
				} else {
					RequiredBlobShortHash = CommonUtils.SafeHashCode (value);
				}
			}
		}

		[Column("Deleted")]
		[DataMember(Name="deleted")]
		public bool? NullableDeleted
		{
			get;
			set;
		}
		
		[DataMember(Name="callback")]
		public string Callback
		{
			get;
			set;
		}
		
		[DataMember(Name="payload")]
		public byte[] Payload
		{
			get;
			set;
		}
		
		[Column("Hidden")]
		[DataMember(Name="hidden")]
		public bool? NullableHidden
		{
			get;
			set;
		}
		
		[Column("Silent")]
		[DataMember(Name="silent")]
		public bool? NullableSilent
		{
			get;
			set;
		}
		
		/// <summary>
		/// Like the other bool wrappers in this class, null reads as false. Any assignment stores a
		/// non-null value, so only the nullable property can put NULL back.
		/// </summary>
		[Ignore]
		[IgnoreDataMember]
		public bool Deleted
		{
			get
			{
				return NullableDeleted.HasValue && NullableDeleted.Value;
			}

			set
			{
				NullableDeleted = value;
			}
		}

		[Ignore]
		[IgnoreDataMember]
		public bool Silent
		{
			get
			{
				return NullableSilent.HasValue && NullableSilent.Value;
			}

			set
			{
				NullableSilent = value;
			}
		}

		[Ignore]
		[IgnoreDataMember]
		public bool Hidden
		{
			get
			{
				return NullableHidden.HasValue && NullableHidden.Value;
			}

			set
			{
				NullableHidden = value;
			}
		}
		
		[Column("AllowsCopy")]
		[DataMember(Name="allowsCopy")]
		public bool? NullableAllowsCopy
		{
			get;
			set;
		}
		
		[IgnoreDataMember]
		[Ignore]
		public bool AllowsCopy
		{
			get
			{
				return NullableAllowsCopy.HasValue && NullableAllowsCopy.Value;
			}

			set
			{
				NullableAllowsCopy = value;
			}
		}
		
		[DataMember(Name="emote")]
		[Column("Emote")]
		public bool? NullableEmote
		{
			get;
			set;
		}
		
		[IgnoreDataMember]
		[Ignore]
		public bool Emote
		{
			get
			{
				return NullableEmote.HasValue && NullableEmote.Value;
			}

			set
			{
				NullableEmote = value;
			}
		}
		
		[DataMember(Name="height")]
		[Column("Height")]
		public int? NullableHeight
		{
			get;
			set;
		}
		
		[DataMember(Name="width")]
		[Column("Width")]
		public int? NullableWidth
		{
			get;
			set;
		}

		[DataMember(Name="gifHash")]
		public byte[] GifHash
		{
			get;
			set;
		}
		
		/// <summary>
		/// An unset dimension reads as -1 rather than 0, and the same holds for the width,
		/// thumbnail and full-size wrappers below. Assigning -1 stores -1, not null.
		/// </summary>
		[Ignore]
		[IgnoreDataMember]
		public int Height
		{
			get
			{
				return NullableHeight ?? -1;
			}

			set
			{
				NullableHeight = value;
			}
		}
		
		[IgnoreDataMember]
		[Ignore]
		public int Width
		{
			get
			{
				return NullableWidth ?? -1;
			}

			set
			{
				NullableWidth = value;
			}
		}
		
		[Column("ThumbnailHeight")]
		[DataMember(Name="thumbnailHeight")]
		public int? NullableThumbnailHeight
		{
			get;
			set;
		}
		
		[DataMember(Name="thumbnailWidth")]
		[Column("ThumbnailWidth")]
		public int? NullableThumbnailWidth
		{
			get;
			set;
		}

		[DataMember(Name="appName")]
		public string AppName
		{
			get;
			set;
		}
		
		[DataMember(Name="appIdentifier")]
		public string AppIdentifier
		{
			get;
			set;
		}
		
		[DataMember(Name="displayCaption")]
		public string DisplayCaption
		{
			get;
			set;
		}
		
		[DataMember(Name="displayText")]
		public string DisplayText
		{
			get;
			set;
		}
		
		[DataMember(Name="displayThumbnailHash")]
		public byte[] DisplayThumbnailHash
		{
			get;
			set;
		}
		
		[DataMember(Name="displayTitle")]
		public string DisplayTitle
		{
			get;
			set;
		}
		
		[DataMember(Name="displayHtmlSmall")]
		public string DisplayHtmlSmall
		{
			get;
			set;
		}
		
		[DataMember(Name="iosBundleID")]
		public string IosBundleID
		{
			get;
			set;
		}
		
		[DataMember(Name="json")]
		[Column("Json")]
		public string EncodedJson
		{
			get;
			set;
		}
		
		/// <summary>
		/// Parsed from EncodedJson on every read, so edits to the returned dictionary are lost
		/// unless the dictionary is assigned back. Null maps to null in both directions.
		/// </summary>
		[Ignore]
		[IgnoreDataMember]
		public Dictionary<string, object> Json
		{
			get
			{
				if (EncodedJson != null) {
					return JsonUtils.DeserializeObject<Dictionary<string, object>> (EncodedJson);
				} else {
					return null;
				}
			}

			set
			{
				if (value != null) {
					EncodedJson = JsonUtils.SerializeObject (value);
				} else {
					EncodedJson = null;
				}
			}
		}
		
		[DataMember(Name="noun")]
		public string Noun
		{
			get;
			set;
		}
		
		[DataMember(Name="platform")]
		public string Platform
		{
			get;
			set;
		}
		
		[Ignore]
		[IgnoreDataMember]
		public int ThumbnailHeight
		{
			get
			{
				return NullableThumbnailHeight ?? -1;
			}

			set
			{
				NullableThumbnailHeight = value;
			}
		}
		
		[Ignore]
		[IgnoreDataMember]
		public int ThumbnailWidth
		{
			get
			{
				return NullableThumbnailWidth ?? -1;
			}

			set
			{
				NullableThumbnailWidth = value;
			}
		}
		
		[DataMember(Name="webCallback")]
		public string WebCallback
		{
			get;
			set;
		}
		
		[DataMember(Name="fullSizeWidth")]
		[Column("FullSizeWidth")]
		public int? NullableFullSizeWidth
		{
			get;
			set;
		}
		
		[Column("FullSizeHeight")]
		[DataMember(Name="fullSizeHeight")]
		public int? NullableFullSizeHeight
		{
			get;
			set;
		}
		
		[DataMember(Name="caption")]
		public string Caption
		{
			get;
			set;
		}
		
		[DataMember(Name="fullSizeHash")]
		public byte[] FullSizeHash
		{
			get;
			set;
		}
		
		[DataMember(Name="thumbnailHash")]
		public byte[] ThumbnailHash
		{
			get;
			set;
		}
		
		[DataMember(Name="hdHash")]
		public byte[] HdHash
		{
			get;
			set;
		}
		
		[IgnoreDataMember]
		[Ignore]
		public int FullSizeWidth
		{
			get
			{
				return NullableFullSizeWidth ?? -1;
			}

			set
			{
				NullableFullSizeWidth = value;
			}
		}
		
		[IgnoreDataMember]
		[Ignore]
		public int FullSizeHeight
		{
			get
			{
				return NullableFullSizeHeight ?? -1;
			}

			set
			{
				NullableFullSizeHeight = value;
			}
		}
		
		[DataMember(Name="editorAppName")]
		public string EditorAppName
		{
			get;
			set;
		}
		
		[DataMember(Name="editorFormatHash")]
		public byte[] EditorFormatHash
		{
			get;
			set;
		}
		
		[DataMember(Name="parentObjId")]
		public byte[] ParentObjId
		{
			get;
			set;
		}

		/// <summary>
		/// Like the serialized fields below that also carry [Ignore], it travels in the data
		/// contract but is not written to the Obj table.
		/// </summary>
		[Column("HasApp")]
		[DataMember(Name="hasApp")]
		[Ignore]
		public bool? NullableHasApp
		{
			get;
			set;
		}
		
		[DataMember(Name="name")]
		[Ignore]
		public string Name
		{
			get;
			set;
		}
		
		[DataMember(Name="identity")]
		[Ignore]
		// XXX: Matches IContactObj.Identity
		public string Identity
		{
			get;
			set;
		}

		[IgnoreDataMember]
		[Ignore]
		public bool HasApp
		{
			get
			{
				return NullableHasApp.HasValue && NullableHasApp.Value;
			}

			set
			{
				NullableHasApp = value;
			}
		}
		
		[Ignore]
		[DataMember(Name="thumbnailUri")]
		public string ThumbnailUri
		{
			get;
			set;
		}
		
		[DataMember(Name="initialInstallTime")]
		[Ignore]
		public long? InitialInstallTime
		{
			get;
			set;
		}
		
		[DataMember(Name="linkingToken")]
		[Ignore]
		public string LinkingToken
		{
			get;
			set;
		}

		[Ignore]
		[DataMember(Name="display")]
		public string Display
		{
			get;
			set;
		}

		[DataMember(Name="referenceId")]
		public byte[] ReferenceId
		{
			get;
			set;
		}
		
		[DataMember(Name="brl")]
		public string Brl
		{
			get;
			set;
		}
		
		[DataMember(Name="removedFromFeed")]
		public string RemovedFromFeed
		{
			get;
			set;
		}
		
		[DataMember(Name="fileHash")]
		public byte[] FileHash
		{
			get;
			set;
		}
		
		[DataMember(Name="filename")]
		public string Filename
		{
			get;
			set;
		}
		
		[DataMember(Name="mimeType")]
		public string MimeType
		{
			get;
			set;
		}
		
		[Ignore]
		[DataMember(Name="identifier")]
		// XXX: Matches IComment.Identifier
		public string Identifier
		{
			get;
			set;
		}
		
		[Ignore]
		[DataMember(Name="kind")]
		public string Kind
		{
			get;
			set;
		}
		
		[Ignore]
		[DataMember(Name="isFavorite")]
		// XXX: Matches IFavoriteThingObj.IsFavorite
		public bool? NullableIsFavorite
		{
			get;
			set;
		}
		
		[Ignore]
		[IgnoreDataMember]
		public bool IsFavorite
		{
			get
			{
				return NullableIsFavorite.HasValue && NullableIsFavorite.Value;
			}

			set
			{
				NullableIsFavorite = value;
			}
		}
		
		[DataMember(Name="duration")]
		[Column("Duration")]
		public double? NullableDuration
		{
			get;
			set;
		}
		
		[DataMember(Name="audioHash")]
		public byte[] AudioHash
		{
			get;
			set;
		}
		
		/// <summary>
		/// Falls back to 0 when null, unlike the dimension wrappers, which fall back to -1.
		/// </summary>
		[Ignore]
		[IgnoreDataMember]
		public double Duration
		{
			get
			{
				return NullableDuration ?? 0;
			}

			set
			{
				NullableDuration = value;
			}
		}
		
		[Column("Latitude")]
		[DataMember(Name="latitude")]
		public double? NullableLatitude
		{
			get;
			set;
		}
		
		[Column("Longitude")]
		[DataMember(Name="longitude")]
		public double? NullableLongitude
		{
			get;
			set;
		}
		
		[DataMember(Name="customName")]
		public string CustomName
		{
			get;
			set;
		}
		
		/// <summary>
		/// Null reads as 0 here and in Longitude. A missing position therefore looks like 0,0
		/// through these properties, and only the nullable columns tell the two cases apart.
		/// </summary>
		[Ignore]
		[IgnoreDataMember]
		public double Latitude
		{
			get
			{
				return NullableLatitude ?? 0;
			}

			set
			{
				NullableLatitude = value;
			}
		}
		
		[IgnoreDataMember]
		[Ignore]
		public double Longitude
		{
			get
			{
				return NullableLongitude ?? 0;
			}

			set
			{
				NullableLongitude = value;
			}
		}
		
		[DataMember(Name="placeName")]
		public string PlaceName
		{
			get;
			set;
		}

		/// <summary>
		/// Stored column holding the JSON form of AddedPermissions.
		/// </summary>
		[DataMember(Name="EncodedAddedPermissions")]
		public string EncodedAddedPermissions
		{
			get;
			set;
		}
		
		[DataMember(Name="EncodedRemovedPermissions")]
		public string EncodedRemovedPermissions
		{
			get;
			set;
		}

		[DataMember(Name="principal")]
		public string Principal
		{
			get;
			set;
		}
		
		[DataMember(Name="thumbnailBrl")]
		public string ThumbnailBrl
		{
			get;
			set;
		}
		
		/// <summary>
		/// Typed view over the JSON column. [Ignore] keeps it out of the table while it still
		/// serializes as "addedPermissions". Each read parses the JSON again, so a changed array
		/// has to be assigned back.
		/// </summary>
		[DataMember(Name="addedPermissions")]
		[Ignore]
		public string[] AddedPermissions
		{
			get
			{
				if (EncodedAddedPermissions != null) {
					return JsonUtils.DeserializeObject<string[]> (EncodedAddedPermissions);
				} else {
					return null;
				}
			}

			set
			{
				if (value != null) {
					EncodedAddedPermissions = JsonUtils.SerializeObject (value);
				} else {
					EncodedAddedPermissions = null;
				}
			}
		}
		
		/// <summary>
		/// Same JSON round trip as AddedPermissions, backed by EncodedRemovedPermissions.
		/// </summary>
		[Ignore]
		[DataMember(Name="removedPermissions")]
		public string[] RemovedPermissions
		{
			get
			{
				if (EncodedRemovedPermissions != null) {
					return JsonUtils.DeserializeObject<string[]> (EncodedRemovedPermissions);
				} else {
					return null;
				}
			}

			set
			{
				if (value != null) {
					EncodedRemovedPermissions = JsonUtils.SerializeObject (value);
				} else {
					EncodedRemovedPermissions = null;
				}
			}
		}
		
		[DataMember(Name="expiration")]
		[Column("Expiration")]
		public long? NullableExpiration
		{
			get;
			set;
		}
		
		/// <summary>
		/// Null reads as 0L. The same holds for LastReadTime below.
		/// </summary>
		[IgnoreDataMember]
		[Ignore]
		public long Expiration
		{
			get
			{
				return NullableExpiration ?? 0L;
			}

			set
			{
				NullableExpiration = value;
			}
		}
		
		[DataMember(Name="pin")]
		public string Pin
		{
			get;
			set;
		}
		
		[DataMember(Name="uuid")]
		public string Uuid
		{
			get;
			set;
		}
		
		[DataMember(Name="text")]
		public string Text
		{
			get;
			set;
		}
		
		[DataMember(Name="viewTag")]
		public string ViewTag
		{
			get;
			set;
		}
		
		[DataMember(Name="clickTag")]
		public string ClickTag
		{
			get;
			set;
		}
		
		[DataMember(Name="lastReadTime")]
		[Column("LastReadTime")]
		public long? NullableLastReadTime
		{
			get;
			set;
		}
		
		[Ignore]
		[IgnoreDataMember]
		public long LastReadTime
		{
			get
			{
				return NullableLastReadTime ?? 0L;
			}

			set
			{
				NullableLastReadTime = value;
			}
		}
	}

	/// <summary>
	/// Adds sender and feed details to an object in transit. Each field is [Ignore]d, so persisting
	/// one keeps only the inherited DbObj columns.
	/// </summary>
	public class InFlightObj : DbObj, IInFlightObj
	{
		[DataMember(Name="senderName")]
		[Ignore]
		public string SenderName
		{
			get;
			set;
		}
		
		[DataMember(Name="senderThumbnailHash")]
		[Ignore]
		public byte[] SenderThumbnailHash
		{
			get;
			set;
		}
		
		[Ignore]
		[DataMember(Name="senderPrincipal")]
		public string SenderPrincipal
		{
			get;
			set;
		}
		
		[Ignore]
		[DataMember(Name="feedIdentifier")]
		// XXX: Matches IInFlightObj.FeedIdentifier.
		public string FeedIdentifier
		{
			get;
			set;
		}
	}	

	/// <summary>
	/// Stores a delayed message's bytes together with the dependency it waits on and the other
	/// values that came with it.
	/// </summary>
	[Table("DelayedObj")]
	public class DelayedObj
	{
		/// <summary>
		/// Repeats the literal given to the Table attribute, so the two strings have to change
		/// together.
		/// </summary>
		public const string TABLE = "DelayedObj";

		/// <summary>
		/// The identifier for each DelayedObj
		/// </summary>
		[AutoIncrement]
		[PrimaryKey]
		public long Id
		{
			get;
			set;
		}

		/// <summary>
		/// Protobuf encoded Dependency this message is depending on
		/// </summary>
		public byte[] Dependency
		{
			get;
			set;
		}

		/// <summary>
		/// Our lookaside for Dependency's hash code
		/// </summary>
		[Indexed]
		public long ShortDependency
		{
			get;
			set;
		}

		/// <summary>
		/// Date this DelayedObj was added
		/// </summary>
		public long DateAdded
		{
			get;
			set;
		}

		/// <summary>
		/// The same parameter provided to NetworkMessages.ObjectMessageWithBlock()
		/// </summary>
		public string FeedKey
		{
			get;
			set;
		}

		/// <summary>
		/// Protobuf encoded Message that is being delayed
		/// </summary>
		public byte[] Message
		{
			get;
			set;
		}

		/// <summary>
		/// The same parameter provided to NetworkMessages.ObjectMessageWithBlock()
		/// </summary>
		public string Sender
		{
			get;
			set;
		}

		/// <summary>
		/// The same parameter provided to NetworkMessages.ObjectMessageWithBlock()
		/// </summary>
		public long Timestamp
		{
			get;
			set;
		}

		/// <summary>
		/// The same parameter provided to NetworkMessages.ObjectMessageWithBlock()
		/// </summary>
		public string Type
		{
			get;
			set;
		}
	}
}
