/*
 * Maps a SQLite row linking an identity to a feed, with an account id, read and acknowledgement
 * markers, and a modification timestamp. Its secondary key is derived from the identity and feed
 * ids rather than stored on its own.
 */
using SQLite;
using System.IO;

namespace Core.Model
{
    [Table("FeedMember")]
    public class FeedMember
    {
        public const string TABLE = "FeedMember";
        public const string API_VIEW = "API_" + TABLE;

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// FeedId and IdentityId form the composite index FeedMemberIndex in that column order, and
        /// IdentityId also has its own index, FeedsByMember.
        /// </summary>
        [Indexed("FeedMemberIndex", 0)]
        public long FeedId { get; set; }
        [Indexed("FeedMemberIndex", 1)]
        [Indexed(Name = "FeedsByMember")]
        public long IdentityId { get; set; }

        public long AccountId { get; set; }

        [Unique]
        [SecondaryKey]
        public byte[] IdentityFeed
        {
            // Builds 16 bytes: IdentityId, then FeedId, each written by BinaryWriter as a
            // little-endian long. For example, identity 1 and feed 2 give 01 and seven zero bytes,
            // then 02 and seven zero bytes.
            get
            {
                using (var stream = new MemoryStream(16))
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(IdentityId);
                    writer.Write(FeedId);
                    writer.Flush();
                    return stream.ToArray();
                }
            }
            // The setter discards its value, so loading a row never changes this key; it always
            // reflects the current IdentityId and FeedId.
            set {}
        }

        [SecondaryKeyQuickIndex]
        public long IdentityIdFeedHash { get; set; }

        [ModificationTimestamp]
        public long ModifiedTimestamp { get; set; }

        public long LastRead { get; set; }

        public long LastAck { get; set; }
    }
}
