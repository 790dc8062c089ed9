/*
 * Maps a SQLite row that holds a named latitude and longitude point, together with three coarse
 * hash strings stored as separate columns.
 */
using System;
using SQLite;

namespace Core.Model
{
    [Table("LocationCache")]
    public class LocationCache
    {
        public const string TABLE = "LocationCache";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public String CoarseHash0 { get; set; }
        public String CoarseHash1 { get; set; }
        public String CoarseHash2 { get; set; }

        public Double Latitude { get; set; }
        public Double Longitude { get; set; }
        public String Name { get; set; }
    }
}
