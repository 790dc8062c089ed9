/*
 * A feed message carries an id, a timestamp, an owner, a body, metadata and a feed, with cached
 * encodings of its feed and of its feed-plus-id pair. HashForSend combines the fields that matter
 * when sending. The feed and id pair is written in SMILE form through the nested FeedIdTypedId
 * class.
 */
using System;
using System.Runtime.Serialization;
using Core;
using Core.Model;
using Chaos.NaCl;

namespace Gartevia
{
	[DataContract]
	public class LDMessage
	{
		public static byte[] EmptyBody = new byte[] { (byte) '{', (byte) '}' };

		private LDFeed _CachedFeed;
		private string _EncodedFeed;

		private long _CachedFeedId;
		private LDTypedId _CachedId;
		private byte[] _EncodedFeedIdTypedId;

		[DataMember(Name = "i")] public LDTypedId Id;
		[DataMember(Name = "t")] public long Timestamp;
		[DataMember(Name = "s")] public string Owner;
		[DataMember(Name = "b")] public byte[] Body;
		[DataMember(Name = "m")] public byte[] Metadata;
		[DataMember(Name = "v")] public long? Version;
		[DataMember(Name = "f")] public LDFeed Feed;
		[DataMember(Name = "d")] public bool? Deleted;
		[DataMember(Name = "di")] public byte[] DeviceId;

		[IgnoreDataMember]
		public long MilliTimestamp
		{
			// Timestamp is divided by 1000; for example 1,500,000 gives 1,500.
			get { return Timestamp / 1000; }
		}

		[IgnoreDataMember]
		public string EncodedFeed
		{
			get
			{
				// The cache is checked by LDFeed reference, so changes made inside the same feed
				// object are not seen here.
				if (Feed == _CachedFeed)
					return _EncodedFeed;

				_CachedFeed = Feed;
				_EncodedFeed = JsonUtils.SerializeObject(Feed);
				return _EncodedFeed;
			}
		}

		/// <summary>
		/// XOR of the field hashes, with missing values made neutral: a null Body becomes an empty
		/// array, a null Deleted becomes false, a null Owner becomes an empty string and a null
		/// Version becomes 0. Feed must be set.
		/// </summary>
		public long HashForSend
		{
			get
			{
				unchecked
				{
					return CommonUtils.SafeHashCode(Feed.Account)
						   ^ CommonUtils.SafeHashCode(Feed.Key)
						   ^ CommonUtils.SafeHashCode(Body ?? new byte[0])
						   ^ CommonUtils.SafeHashCode(Deleted.HasValue && Deleted.Value)
						   ^ CommonUtils.SafeHashCode(Owner ?? String.Empty)
						   ^ CommonUtils.SafeHashCode(Version.HasValue ? Version.Value : 0);
				}
			}
		}
		
		public byte[] GetEncodeFeedIdTypedId(Feed feed)
		{
			// The cache is rebuilt when the feed's numeric Id differs from the last call or when
			// Id is a different LDTypedId reference.
			if (feed.Id != _CachedFeedId || Id != _CachedId)
			{
				_CachedId = Id;
				_CachedFeedId = feed.Id;
				_EncodedFeedIdTypedId = EncodeFeedIdTypedId(feed.DecodedFeed, Id);
			}
			return _EncodedFeedIdTypedId;
		}
		
		public static byte[] EncodeFeedIdTypedId(LDFeed feed, LDTypedId id)
		{
			return JsonUtils.SerializeSmile(new FeedIdTypedId
			{
				Feed = feed,
				Id = id
			});
		}

		public static FeedIdTypedId DecodeFeedIdTypedId(byte[] encoded)
		{
			return (FeedIdTypedId) JsonUtils.DeserializeSmile(encoded, typeof(FeedIdTypedId));
		}
		
		[DataContract]
		public class FeedIdTypedId
		{
			[DataMember]
			public LDFeed Feed { get; set; }

			[DataMember]
			public LDTypedId Id { get; set; }
		}
	}
}
