/*
 * Table row caching a named place with its latitude, longitude and three coarse hash strings.
 */
namespace Core.AppModel {
    using SQLite;

    [Table(LocationCache.TABLE)]
    public class LocationCache {
        public const string TABLE = "LocationCache";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public string CoarseHash0 { get; set; }
        public string CoarseHash1 { get; set; }
        public string CoarseHash2 { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public string Name { get; set; }
    }
}
