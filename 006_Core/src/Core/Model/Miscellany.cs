/*
 * Holds three tables. MOutgoing queues typed payloads as raw bytes, and MBlob records a blob by
 * hash with an optional size. MBlobSource records where a blob can be fetched from, which blob row
 * it fills through BlobId, and how often fetching failed.
 */
using System;
using SQLite;

namespace Core.Model
{
    [Table(TABLE)]
    public class MOutgoing
    {
        public const string TABLE = "MOutgoing";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public string DataType { get; set; }
        public Byte[] Data { get; set; }
    }

    [Table(TABLE)]
    public class MBlob
    {
        public const string TABLE = "MBlob";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Paired with the ShortHash column, as the key columns of Feed and MMessage are.
        /// </summary>
        [SecondaryKey]
        public Byte[] BlobHash { get; set; }

        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        public Nullable<long> Size { get; set; }
    }

    [Table(TABLE)]
    public class MBlobSource
    {
        public const string TABLE = "MBlobSource";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [SecondaryKey]
        public string Source { get; set; }

        /// <summary>
        /// Here the short hash is an int, not a long as in MBlob.
        /// </summary>
        [SecondaryKeyQuickIndex]
        public int SourceShortHash { get; set; }

        public int Failures { get; set; }

        public Nullable<long> FirstFail { get; set; }

        public Nullable<long> LastFail { get; set; }

        public long Timestamp { get; set; }

        /// <summary>
        /// Indexed, so the sources for one blob row can be selected by its Id.
        /// </summary>
        [Indexed]
        public long BlobId { get; set; }

        public string MimeType { get; set; }
        public string Category { get; set; }
        public long FeedId { get; set; }
        public Nullable<bool> Encrypted { get; set; }
    }
}
