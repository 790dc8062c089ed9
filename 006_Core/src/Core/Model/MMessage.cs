/*
 * A message row keyed by FeedIdTypedId, an encoded pair of feed and typed id; TypedId and
 * FeedIdentifier decode it and share the cached parts.
 */
using Gartevia;
using SQLite;
using System;

namespace Core.Model
{
    [Table(TABLE)]
    public class MMessage
    {
        public const string TABLE = "MMessage";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        [SecondaryKey]
        public byte[] FeedIdTypedId { get; set; }

        /// <summary>
        /// Cache shared by TypedId and FeedIdentifier; either getter decodes both parts, so reading
        /// one and then the other decodes once. The test uses != on byte arrays, which compares
        /// references: assigning a new array triggers a decode, changing bytes inside the same
        /// array does not.
        /// </summary>
        byte[] _CachedFeedIdTypedId;
        LDTypedId _ExtractedTypedId;
        LDFeed _ExtractedFeed;

        [IgnoreColumn]
        public LDTypedId TypedId
        {
            get
            {
                if (_CachedFeedIdTypedId != FeedIdTypedId)
                {
                    var decodedResult = LDMessage.DecodeFeedIdTypedId(FeedIdTypedId);
                    _CachedFeedIdTypedId = FeedIdTypedId;
                    _ExtractedTypedId = decodedResult.Id;
                    _ExtractedFeed = decodedResult.Feed;
                }
                return _ExtractedTypedId;
            }
        }

        public long Timestamp { get; set; }
        public Nullable<long> LastHashForSend { get; set; }

        public string FeedIdentifier
        {
            get
            {
                if (_CachedFeedIdTypedId != FeedIdTypedId)
                {
                    var decodedResult = LDMessage.DecodeFeedIdTypedId(FeedIdTypedId);
                    _CachedFeedIdTypedId = FeedIdTypedId;
                    _ExtractedTypedId = decodedResult.Id;
                    _ExtractedFeed = decodedResult.Feed;
                }
                // Returns the encoded form of the decoded LDFeed as the identifier string.
                return _ExtractedFeed.Encoded;
            }
        }
    }

}
