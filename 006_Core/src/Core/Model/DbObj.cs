/*
 * Defines the row type of the Obj table, which holds feed objects of many kinds by implementing
 * many typed obj interfaces over one wide set of mostly nullable columns. Ids, feed links and
 * timestamps are kept out of serialization, while content fields carry DataMember names for their
 * serialized keys. Likes and aggregate likes are stored as encoded byte blobs and decoded lazily
 * into dictionaries. CombinedLikes sums those two dictionaries into a cached result. Many fields
 * pair a nullable stored column with a non-null accessor that substitutes a default when the
 * column is null.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Core.Model
{
	[Table(TABLE), DataContract]
	public class DbObj : IObj, IRenderableObj, IAnimatedGifObj, IAppObj, ICanvasObj, IContactObj, IRequestDeleteObj, IAckObj, IFavoriteFeedObj, IFavoritePersonObj, IFeedDetailsObj, IFeedRemovalObj, IRemovalNoticeObj, IFileObj, IILBCObj, IAudioObj, ILikeObj, ILocationObj, IMembershipObj, INearbyFeedSharingObj, IPictureObj, IStickerObj, ICustomPackObj, ITextObj, IWebAppNotificationObj, IVideoObj, ICommentObj, ILastReadObj, INotificationReadObj, IDataObj, IProfileObj, IJoinFeedLinkObj, IStoreItemIdObj, IHighScoreObj, IHistorySliceObj
	{
		public const string TABLE = "Obj";
		public const string API_VIEW = "API_Obj";

		/// <summary>
		/// Status codes: a received object is zero, and the outgoing states are negative.
		/// </summary>
		public const long STATUS_RECEIVED = 0;
		public const long STATUS_SENT = -1;
		public const long STATUS_UNDELIVERABLE = -2;

		public DbObj()
		{
		}

		[AutoIncrement, PrimaryKey, IgnoreDataMember]
		public long Id { get; set; }

		/// <summary>
		/// FeedIndex is a composite index ordered FeedId, RawRenderable, ServerTimestamp, so a
		/// query by feed can filter on renderable rows and order by server time from one index.
		/// </summary>
		[Indexed(Name = "FeedIndex", Order = 0), IgnoreDataMember]
		public long FeedId { get; set; }

		[IgnoreDataMember]
		public long SenderId { get; set; }

		[IgnoreDataMember]
		public long RemoverId { get; set; }

		[DataMember(Name = "timestamp")]
		public long Timestamp { get; set; }

		/// <summary>
		/// ServerTimestamp is the last key of both ObjectsIndex (type, then time) and FeedIndex
		/// (feed, renderable, then time).
		/// </summary>
		[Indexed(Name = "ObjectsIndex", Order = 2), Indexed(Name = "FeedIndex", Order = 2), IgnoreDataMember]
		public long ServerTimestamp { get; set; }

		[IgnoreDataMember]
		public long OutgoingId { get; set; }

		[SecondaryKey, Indexed, IgnoreDataMember, Nullable]
		public long? MessageId { get; set; }

		[Indexed, IgnoreDataMember]
		public long? ParentId { get; set; }

		[ModificationTimestamp, Indexed, IgnoreDataMember]
		public long ModifiedTimestamp { get; set; }

		/// <summary>
		/// Cached sum of Likes and AggregateLikes; only InvalidateCombinedLikes clears it.
		/// </summary>
		Dictionary<Int64, Int64> _LazyCombinedLikeDictionary;
		byte[] _EncodedLikes;

		/// <summary>
		/// The getter re-encodes the current Likes dictionary rather than returning the stored
		/// bytes, so in-place edits to Likes are written back when this column is saved. The setter
		/// stores the raw bytes and drops the decoded cache, so the next Likes read decodes the new
		/// bytes.
		/// </summary>
		[IgnoreDataMember]
		public byte[] EncodedLikes
		{
			get
			{
				return LikeEncoder.Encode(Likes);
			}

			set
			{
				_EncodedLikes = value;
				_LazyLikeDictionary = null;
			}
		}

		Dictionary<Int64, Int64> _LazyLikeDictionary;

		/// <summary>
		/// Decoded from the stored bytes on first read and cached until EncodedLikes is set again.
		/// Callers get the cached dictionary itself, not a copy.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public Dictionary<Int64, Int64> Likes
		{
			get
			{
				if (_LazyLikeDictionary == null)
					_LazyLikeDictionary = LikeEncoder.Decode(_EncodedLikes);

				return _LazyLikeDictionary;
			}
		}

		/// <summary>
		/// Starts from a copy of Likes, so Likes itself is not changed, then adds each aggregate
		/// count per key. For example, Likes {5:2} and AggregateLikes {5:3, 7:1} give {5:5, 7:1}.
		/// The result stays cached even when EncodedLikes or EncodedAggregateLikes is set, and it
		/// is rebuilt only after InvalidateCombinedLikes.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public Dictionary<Int64, Int64> CombinedLikes
		{
			get
			{
				if (_LazyCombinedLikeDictionary == null)
				{
					_LazyCombinedLikeDictionary = new Dictionary<long, long>(Likes);

					foreach (var kv in AggregateLikes)
					{
						if (_LazyCombinedLikeDictionary.ContainsKey(kv.Key))
							_LazyCombinedLikeDictionary[kv.Key] += kv.Value;
						else
							_LazyCombinedLikeDictionary[kv.Key] = kv.Value;
					}
				}

				return _LazyCombinedLikeDictionary;
			}
		}

		public void InvalidateCombinedLikes ()
		{
			_LazyCombinedLikeDictionary = null;
		}

		/// <summary>
		/// Sums the two stored counter columns, not the dictionaries; LikeCount 3 and
		/// AggregateLikeCount 4 give 7.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public long CombinedLikeCount
		{
			get
			{
				return LikeCount + AggregateLikeCount;
			}
		}

		[IgnoreDataMember]
		public long LikeCount { get; set; }

		byte[] _EncodedAggregateLikes;

		/// <summary>
		/// Works the same way as EncodedLikes: the getter re-encodes AggregateLikes, and the setter
		/// stores the bytes and clears the decoded aggregate cache.
		/// </summary>
		[IgnoreDataMember]
		public byte[] EncodedAggregateLikes
		{
			get
			{
				return LikeEncoder.Encode(AggregateLikes);
			}

			set
			{
				_EncodedAggregateLikes = value;
				_LazyAggregateLikeDictionary = null;
			}
		}

		Dictionary<Int64, Int64> _LazyAggregateLikeDictionary;

		[IgnoreColumn, IgnoreDataMember]
		public Dictionary<Int64, Int64> AggregateLikes
		{
			get
			{
				if (_LazyAggregateLikeDictionary == null)
					_LazyAggregateLikeDictionary = LikeEncoder.Decode(_EncodedAggregateLikes);

				return _LazyAggregateLikeDictionary;
			}
		}

		[IgnoreDataMember]
		public long AggregateLikeCount { get; set; }

		[IgnoreDataMember]
		public long CommentCount { get; set; }

		/// <summary>
		/// Tally and Aggregate travel in serialized form only and are not stored as columns.
		/// </summary>
		[IgnoreColumn, DataMember(Name="Tally")]
		public int? Tally { get; set; }

		[IgnoreColumn, DataMember(Name="Aggregate")]
		public int? Aggregate { get; set; }

		/// <summary>
		/// RawType is the stored "Type" column. Writing it directly, as when a row is loaded,
		/// leaves RawRenderable as it was stored.
		/// </summary>
		[Column("Type"), Indexed(Name = "ObjectsIndex", Order = 1), IgnoreDataMember]
		public string RawType { get; set; }

		/// <summary>
		/// Assigning Type also recomputes RawRenderable through ObjTypes.IsRenderable, so the
		/// renderable key of FeedIndex follows the type.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public string Type
		{
			get
			{
				return RawType;
			}
			set
			{
				RawType = value;
				RawRenderable = ObjTypes.IsRenderable(value);
			}
		}

		[Column("Renderable"), Indexed(Name = "FeedIndex", Order = 1), IgnoreDataMember]
		public bool RawRenderable { get; set; }

		[IgnoreColumn, IgnoreDataMember]
		public bool Renderable
		{
			get { return RawRenderable; }
		}

		/// <summary>
		/// Clears the renderable flag regardless of type. A later assignment to Type recomputes the
		/// flag and can set it back to true.
		/// </summary>
		public void ForceNonRenderable ()
		{
			RawRenderable = false;
		}
			
		[Column("RequiredBlobHash"), IgnoreDataMember]
		public byte[] RawRequiredBlobHash {get;set;}

		[Column("RequiredBlobShortHash"), Indexed, IgnoreDataMember]
		public long RequiredBlobShortHash { get; set; }

		/// <summary>
		/// The setter keeps RequiredBlobShortHash in step with the hash: 0 when the hash is null,
		/// otherwise CommonUtils.SafeHashCode of the bytes. Only the short value is indexed, not
		/// the full hash.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public byte[] RequiredBlobHash
		{
			get
			{
				return RawRequiredBlobHash;
			}
			set
			{
				RawRequiredBlobHash = value;
				if (value == null)
					RequiredBlobShortHash = 0;
				else
					RequiredBlobShortHash = CommonUtils.SafeHashCode(value);
			}
		}

		[Column("Deleted"), DataMember(Name="deleted")]
		public bool? NullableDeleted { get; set; }

		[DataMember(Name="callback")]
		public string Callback { get; set; }

		[DataMember(Name="payload")]
		public byte[] Payload { get; set; }

		[DataMember(Name="hidden"), Column("Hidden")]
		public bool? NullableHidden { get; set; }

		[DataMember(Name="silent"), Column("Silent")]
		public bool? NullableSilent { get; set; }

		/// <summary>
		/// A null column reads as false. The setter always writes a non-null value, so a stored
		/// null means the flag was never set. Silent, Hidden, AllowsCopy and Emote follow the same
		/// pattern.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public bool Deleted
		{
			get
			{
				var t = NullableDeleted;
				return t != null && t.Value;
			}
			set
			{
				NullableDeleted = value;
			}
		}

		[IgnoreDataMember, IgnoreColumn]
		public bool Silent
		{
			get
			{
				var t = NullableSilent;
				return t != null && t.Value;
			}
			set
			{
				NullableSilent = value;
			}
		}

		[IgnoreColumn, IgnoreDataMember]
		public bool Hidden
		{
			get
			{
				var t = NullableHidden;
				return t != null && t.Value;
			}
			set
			{
				NullableHidden = value;
			}
		}

		/// <summary>
		/// Ack has no non-null accessor, so callers see all three states, including null.
		/// </summary>
		[DataMember(Name="ack"), Column("Ack")]
		public bool? Ack { get; set; }

		[DataMember(Name="allowsCopy"), Column("AllowsCopy")]
		public bool? NullableAllowsCopy { get; set; }

		[IgnoreColumn, IgnoreDataMember]
		public bool AllowsCopy
		{
			get
			{
				var t = NullableAllowsCopy;
				return t != null && t.Value;
			}
			set
			{
				NullableAllowsCopy = value;
			}
		}

		[Column("Emote"), DataMember(Name="emote")]
		public bool? NullableEmote { get; set; }

		[IgnoreColumn, IgnoreDataMember]
		public bool Emote
		{
			get
			{
				var t = NullableEmote;
				return t != null && t.Value;
			}
			set
			{
				NullableEmote = value;
			}
		}

		[DataMember(Name="height"), Column("Height")]
		public int? NullableHeight { get; set; }

		[DataMember(Name="width"), Column("Width")]
		public int? NullableWidth { get; set; }

		[DataMember(Name="gifHash")]
		public byte[] GifHash { get; set; }

		/// <summary>
		/// An unset height reads as -1, which keeps it apart from an explicit 0. Width and the
		/// thumbnail and full-size dimensions use the same -1 default.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public int Height
		{
			get
			{
				var v = NullableHeight;
				return v == null ? -1 : v.Value;
			}
			set
			{
				NullableHeight = value;
			}
		}

		[IgnoreColumn, IgnoreDataMember]
		public int Width
		{
			get
			{
				var v = NullableWidth;
				return v == null ? -1 : v.Value;
			}
			set
			{
				NullableWidth = value;
			}
		}

		[Column("ThumbnailHeight"), DataMember(Name="thumbnailHeight")]
		public int? NullableThumbnailHeight { get; set; }

		[Column("ThumbnailWidth"), DataMember(Name="thumbnailWidth")]
		public int? NullableThumbnailWidth { get; set; }

		[IgnoreColumn, IgnoreDataMember]
		public int ThumbnailHeight
		{
			get
			{
				var v = NullableThumbnailHeight;
				return v == null ? -1 : v.Value;
			}
			set
			{
				NullableThumbnailHeight = value;
			}
		}

		[IgnoreColumn, IgnoreDataMember]
		public int ThumbnailWidth
		{
			get
			{
				var v = NullableThumbnailWidth;
				return v == null ? -1 : v.Value;
			}
			set
			{
				NullableThumbnailWidth = value;
			}
		}


		[DataMember(Name="appName")]
		public string AppName {get;set;}

		[DataMember(Name="appIdentifier")]
		public string AppIdentifier {get;set;}

		[DataMember(Name="displayCaption")]
		public string DisplayCaption {get;set;}

		[DataMember(Name="displayText")]
		public string DisplayText {get;set;}

		[DataMember(Name="displayThumbnailHash")]
		public byte[] DisplayThumbnailHash {get;set;}

		[DataMember(Name="displayTitle")]
		public string DisplayTitle {get;set;}

		[DataMember(Name="displayHtmlSmall")]
		public string DisplayHtmlSmall {get;set;}

		[DataMember(Name="iosBundleID")]
		public string IosBundleID {get;set;}


		[Column("Json"), DataMember(Name="json")]
		public string EncodedJson { get; set; }

		/// <summary>
		/// Each read parses EncodedJson again, and each write serializes the whole dictionary, with
		/// null in either direction mapping to null. Edits made to a dictionary returned by the
		/// getter reach EncodedJson only when it is assigned back.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public Dictionary<String, Object> Json
		{
			get
			{
				return EncodedJson == null ? null : JsonUtils.DeserializeObject<Dictionary<String, Object>>(EncodedJson);
			}
			set
			{
				EncodedJson = value == null ? null : JsonUtils.SerializeObject(value);
			}
		}

		[DataMember(Name="noun")]
		public string Noun {get;set;}

		[DataMember(Name="localizedNoun")]
		public string LocalizedNoun {get;set;}

		[DataMember(Name="platform")]
		public string Platform {get;set;}

		[DataMember(Name="webCallback")]
		public string WebCallback {get;set;}


		[Column("FullSizeWidth"), DataMember(Name="fullSizeWidth")]
		public int? NullableFullSizeWidth { get; set; }

		[Column("FullSizeHeight"), DataMember(Name="fullSizeHeight")]
		public int? NullableFullSizeHeight { get; set; }

		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		[DataMember(Name = "fullSizeHash")]
		public byte[] FullSizeHash { get; set; }

		[DataMember(Name = "thumbnailHash")]
		public byte[] ThumbnailHash { get; set; }

		[DataMember(Name="hdHash")]
		public byte[] HdHash { get; set; }

		[IgnoreColumn, IgnoreDataMember]
		public int FullSizeWidth
		{
			get
			{
				var v = NullableFullSizeWidth;
				return v == null ? -1 : v.Value;
			}
			set
			{
				NullableFullSizeWidth = value;
			}
		}

		[IgnoreDataMember, IgnoreColumn]
		public int FullSizeHeight
		{
			get
			{
				var v = NullableFullSizeHeight;
				return v == null ? -1 : v.Value;
			}
			set
			{
				NullableFullSizeHeight = value;
			}
		}


		[DataMember(Name="editorAppName")]
		public string EditorAppName {get;set;}

		[DataMember(Name="editorFormatHash")]
		public byte[] EditorFormatHash {get;set;}


		[DataMember(Name="parentObjId")]
		public byte[] ParentObjId {get;set;}


		[IgnoreColumn, DataMember(Name="c")]
		public Gartevia.LDContactDetails Details {get;set;}


		[DataMember(Name="referenceId")]
		public byte[] ReferenceId {get;set;}

		[DataMember(Name="thumbnailLink")]
		[IgnoreColumn]
		public string ThumbnailLink {get;set;}

		[DataMember(Name="deHash")]
		[IgnoreColumn]
		public byte[] DecryptedHash {get;set;}

		[DataMember(Name="removedFromFeed")]
		public string RemovedFromFeed {get;set;}

		[DataMember(Name="removerAccount")]
		public string RemoverAccount {get;set;}

		[DataMember(Name="removedAccount")]
		public string RemovedAccount {get;set;}

		[DataMember(Name="adderAccount")]
		public string AdderAccount {get;set;}

		[DataMember(Name="fileHash")]
		public byte[] FileHash {get;set;}

		[DataMember(Name="filename")]
		public string Filename {get;set;}

		[DataMember(Name="mimeType")]
		public string MimeType {get;set;}

		/// <summary>
		/// ServerMetadata is stored as a column but is never serialized.
		/// </summary>
		[IgnoreDataMember]
		public byte[] ServerMetadata { get; set; }


		[Column("Duration"), DataMember(Name="duration")]
		public double? NullableDuration { get; set; }

		[DataMember(Name="audioHash")]
		public byte[] AudioHash {get;set;}

		/// <summary>
		/// Unlike the dimension accessors, an unset duration reads as 0, not -1.
		/// </summary>
		[IgnoreDataMember, IgnoreColumn]
		public double Duration
		{
			get
			{
				var v = NullableDuration;
				return v == null ? 0 : v.Value;
			}
			set
			{
				NullableDuration = value;
			}
		}


		[Column("Latitude"), DataMember(Name="latitude")]
		public double? NullableLatitude { get; set; }

		[Column("Longitude"), DataMember(Name="longitude")]
		public double? NullableLongitude { get; set; }

		[DataMember(Name="customName")]
		public string CustomName {get;set;}

		/// <summary>
		/// Latitude and Longitude read 0 when unset, so through these accessors a missing
		/// coordinate looks the same as 0.0. Only the nullable columns tell the two cases apart.
		/// </summary>
		[IgnoreDataMember, IgnoreColumn]
		public double Latitude
		{
			get
			{
				var v = NullableLatitude;
				return v == null ? 0 : v.Value;
			}
			set
			{
				NullableLatitude = value;
			}
		}

		[IgnoreDataMember, IgnoreColumn]
		public double Longitude
		{
			get
			{
				var v = NullableLongitude;
				return v == null ? 0 : v.Value;
			}
			set
			{
				NullableLongitude = value;
			}
		}

		[DataMember(Name="placeName")]
		public string PlaceName {get;set;}


		[Column("Expiration"), DataMember(Name="expiration")]
		public long? NullableExpiration { get; set; }

		/// <summary>
		/// An unset expiration reads as 0.
		/// </summary>
		[IgnoreColumn, IgnoreDataMember]
		public long Expiration
		{
			get
			{
				var v = NullableExpiration;
				return v == null ? 0 : v.Value;
			}
			set { NullableExpiration = value; }
		}


		[DataMember(Name="broadcastSettings"), IgnoreColumn]
		public Gartevia.LDBroadcastSettings BroadcastSettings { get; set; }


		[DataMember(Name="pin")]
		public string Pin {get;set;}

		[DataMember(Name="uuid")]
		public string Uuid {get;set;}


		[IgnoreColumn, DataMember(Name="name")]
		public string Name {get;set;}


		[DataMember(Name = "text")]
		public string Text {get; set;}

		/// <summary>
		/// Its serialized key "gameid" differs only in letter case from GameId's "gameId". The two
		/// are separate members: this one holds raw bytes in a stored column, while GameId is a
		/// serialized-only item id.
		/// </summary>
		[DataMember(Name = "gameid")]
		public byte[] EncodedGameId {get; set;}

		[IgnoreColumn, DataMember(Name = "p")]
		public Gartevia.LDProfileDetails ProfileDetails {get;set;}

		[IgnoreColumn, DataMember(Name = "i")]
		public Gartevia.LDItemId ItemId {get;set;}

		[IgnoreColumn, DataMember(Name = "sliceHash")]
		public byte[] SliceHash {get;set;}

		/// <summary>
		/// StartTime and EndTime travel in serialized form only, with no stored columns.
		/// </summary>
		[IgnoreColumn, DataMember(Name = "startTime")]
		public long? StartTime {get;set;}

		[IgnoreColumn, DataMember(Name = "endTime")]
		public long? EndTime {get;set;}

		[DataMember(Name = "viewTag")]
		public string ViewTag {get;set;}

		[DataMember(Name = "clickTag")]
		public string ClickTag {get;set;}

		[IgnoreColumn, DataMember(Name="lastReadTime")]
		public long? LastReadTime {get;set;}

		[DataMember(Name="ackTime"), IgnoreColumn]
		public long? AckTimestamp {get;set;}

		[IgnoreColumn, DataMember(Name = "profileVersion")]
		public long? ProfileVersion {get;set;}

		[DataMember(Name="gameId"), IgnoreColumn]
		public Gartevia.LDItemId GameId {get; set;}

		[DataMember(Name="score")]
		public long? Score { get; set; }

		[IgnoreColumn, DataMember(Name = "url")]
		public string Url {get;set;}
	}
}
