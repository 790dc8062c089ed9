/*
 * Table row holding a favorite flag and a timestamp for a string Key, indexed and marked as
 * secondary key.
 */
namespace Core.AppModel {
    using SQLite;

    [Table(FavoriteThing.TABLE)]
    public class FavoriteThing {
        public const string TABLE = "FavoriteThing";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [Indexed, SecondaryKey]
        public string Key { get; set; }

        public bool IsFavorite { get; set; }

        public long Timestamp { get; set; }
    }
}
