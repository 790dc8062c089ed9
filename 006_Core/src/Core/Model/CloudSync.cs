/*
 * Defines SQLite rows for feeds tracked by cloud sync and for message bundles found under them,
 * plus a binary codec for a map from long to long. CloudSyncMessageBundle rows point at their feed
 * through the indexed CloudSyncFeedId. LikeEncoder.Encode and Decode are meant to be used as a
 * pair, since only they know the byte layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;

namespace Core.Model
{
    [Table("CloudSyncFeed")]
    public class CloudSyncFeed
    {
        public const string TABLE = "CloudSyncFeed";

        [PrimaryKey, AutoIncrement] public long Id { get; set; }
        /// <summary>
        /// ShortFeedId uses SQLite's NOCASE collation, so ids that differ only in ASCII letter case
        /// match under this column's comparisons.
        /// </summary>
        [SecondaryKey, Collation("NOCASE")] public string ShortFeedId { get; set; }
        public string PathIdentifier { get; set; }
        public string FeedIdentifier { get; set; }

        public long BlobsScanned { get; set; }
        public long MessagesScanned { get; set; }
    }

    [Table("CloudSyncMessageBundle")]
    public class CloudSyncMessageBundle
    {
        public const string TABLE = "CloudSyncMessageBundle";

        [AutoIncrement, PrimaryKey] public long Id { get; set; }
        [Indexed] public long CloudSyncFeedId { get; set; }
        public bool Legacy { get; set; }
        [Indexed] public string PathIdentifier { get; set; }

        public string Label { get; set; }
        public byte[] SliceHash { get; set; }
        public long Imported { get; set; }
    }

    /// <summary>
    ///     this exists as a single object to prevent coding errors because the like map must be encoded and decoded
    /// </summary>
    public static class LikeEncoder
    {
        /// <summary>
        /// The layout is an 8-byte count followed by each key and value as 8-byte longs, in
        /// dictionary enumeration order; for example {5: 2} encodes to 8 + 16 = 24 bytes. The
        /// constructor capacity is only an initial size, and the stream grows as needed.
        /// </summary>
        public static byte[] Encode(Dictionary<long, long> likeMap)
        {
            using (var memStream = new MemoryStream(likeMap.Count * 8 + 1))
            using (var binWriter = new BinaryWriter(memStream))
            {
                binWriter.Write((long)likeMap.Count);
                foreach (var pair in likeMap)
                {
                    binWriter.Write(pair.Key);
                    binWriter.Write(pair.Value);
                }
                return memStream.ToArray();
            }
        }

        public static Dictionary<long, long> Decode(byte[] encoded)
        {
            var retVal = new Dictionary<long, long>();
            // Null or empty input yields an empty map rather than an error, so a column never
            // written decodes the same as an empty map.
            if (encoded == null || encoded.Length == 0)
            {
                return retVal;
            }

            using (var memStream = new MemoryStream(encoded))
            using (var binReader = new BinaryReader(memStream))
            {
                // The count prefix drives the loop, so input shorter than it promises makes
                // ReadInt64 throw EndOfStreamException. Repeated keys keep the last value read.
                var count = binReader.ReadInt64();
                for (var i = 0; i < count; ++i)
                {
                    var key = binReader.ReadInt64();
                    var value = binReader.ReadInt64();
                    retVal[key] = value;
                }
                return retVal;
            }
        }
    }
}
