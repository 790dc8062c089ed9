/*
 * Table row marking an identity as favorite by IdentityId, marked as secondary key.
 */
namespace Core.AppModel {
    using SQLite;

    [Table(FavoriteIdentity.TABLE)]
    public class FavoriteIdentity {
        public const string TABLE = "FavoriteIdentity";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [SecondaryKey]
        public long IdentityId { get; set; }
    }
}
