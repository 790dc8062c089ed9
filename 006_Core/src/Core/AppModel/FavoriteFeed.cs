/*
 * Table row marking a feed as favorite by FeedId, marked as secondary key.
 */
namespace Core.AppModel {
    using SQLite;

    [Table(FavoriteFeed.TABLE)]
    public class FavoriteFeed {
        public const string TABLE = "FavoriteFeed";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [SecondaryKey]
        public long FeedId { get; set; }
    }
}
