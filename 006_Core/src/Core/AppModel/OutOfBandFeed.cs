/*
 * Table row for a feed known only by Identifier, unique and marked secondary key, plus a
 * quick-index ShortHash.
 */
namespace Core.AppModel {
    using SQLite;

    [Table(OutOfBandFeed.TABLE)]
    public class OutOfBandFeed {
        public const string TABLE = "OutOfBandFeed";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [SecondaryKey, Unique]
        public string Identifier { get; set; }

        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }
    }
}
