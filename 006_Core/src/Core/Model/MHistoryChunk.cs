/*
 * A row for one span of a feed's history, from StartTime to EndTime. It holds the span's data
 * hash, size and message count, whether it was applied, and a failure count with first and last
 * failure times.
 */
using System;
using SQLite;

namespace Core.Model
{
    [Table(TABLE)]
    public class MHistoryChunk
    {
        public const string TABLE = "MHistoryChunk";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Composite index HistoryByFeed on (FeedId, StartTime), ordered feed first.
        /// </summary>
        [Indexed(Name = "HistoryByFeed", Order = 0)]
        public long FeedId { get; set; }

        [Indexed(Name = "HistoryByFeed", Order = 1)]
        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public bool Applied { get; set; }

        public Byte[] DataHash { get; set; }

        public long Size { get; set; }

        public long MessageCount { get; set; }

        public int Failures { get; set; }

        public Nullable<long> FirstFail { get; set; }

        public Nullable<long> LastFail { get; set; }
    }
}
