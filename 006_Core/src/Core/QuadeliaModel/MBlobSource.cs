/*
 * SQLite row linking a source string to a blob row through BlobId, with its MIME type, category,
 * feed state id, timestamp and fetch-failure counters.
 */
using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MBlobSource
    {
        public const string TABLE = "MBlobSource";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        [SecondaryKey]
        public string Source { get; set; }
        /// <summary>
        /// Int quick index kept beside the Source secondary key for faster lookup.
        /// </summary>
        [SecondaryKeyQuickIndex]
        public int SourceShortHash { get; set; }
        public int Failures { get; set; }
        public long? FirstFail { get; set; }
        public long? LastFail { get; set; }
        public long Timestamp { get; set; }
        [Indexed]
        public long BlobId { get; set; }
        public string MimeType { get; set; }
        public string Category { get; set; }
        public long FeedStateId { get; set; }
    }
}
