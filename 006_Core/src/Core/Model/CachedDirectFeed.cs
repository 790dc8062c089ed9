/*
 * Maps a SQLite table row that pairs a canonical feed key string, and a long hash column stored
 * beside it, with a feed row id.
 */
using SQLite;

namespace Core.Model
{
    [Table("CachedDirectFeed")]
    public class CachedDirectFeed
    {
        public const string TABLE = "CachedDirectFeed";

        [AutoIncrement]
        [PrimaryKey]
        public long Id { get; set; }
        [SecondaryKey]
        public string CanonicalFeedKey { get; set; }
        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }
        public long FeedId { get; set; }
    }
}
