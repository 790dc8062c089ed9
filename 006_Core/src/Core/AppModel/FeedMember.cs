/*
 * Table row linking an identity to a feed, with a composite FeedMemberIndex ordered FeedId then
 * IdentityId.
 */
namespace Core.AppModel {
    using System.IO;
    using SQLite;

    [Table(FeedMember.TABLE)]
    public class FeedMember {
        public const string TABLE = "FeedMember";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [Indexed("FeedMemberIndex", 0)]
        public long FeedId { get; set; }

        [Indexed("FeedMemberIndex", 1)]
        public long IdentityId { get; set; }

        [Unique, SecondaryKey]
        public byte[] IdentityFeed {
            // Built on every read from IdentityId then FeedId as two little-endian 64-bit values,
            // 16 bytes in all; the stream's capacity of 8 is only a starting size and grows.
            get {
                using (var ms = new MemoryStream(8)) {
                    using (var w = new BinaryWriter(ms)) {
                        w.Write(this.IdentityId);
                        w.Write(this.FeedId);
                        w.Flush();
                        return ms.ToArray();
                    }
                }
            }
            // Assigned values are discarded, so a value loaded from the database never replaces
            // the one computed from the two ids.
            set { }
        }

        /// <summary>
        /// Stored under the column name "IdentityIdFeedHash", which ColumnName&lt;T&gt; returns for
        /// this property.
        /// </summary>
        [SecondaryKeyQuickIndex, Column("IdentityIdFeedHash")]
        public long IdentityFeedHash { get; set; }

        public long AddedAt { get; set; }

        public bool Expired { get; set; }
    }
}
