using System;
using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MPageState
    {
        public const string TABLE = "MPageState";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Key is both the secondary key and indexed, so pages can be found by Key without the
        /// ShortHash step.
        /// </summary>
        [SecondaryKey, Indexed]
        public string Key { get; set; }
        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        public long ChangeKey { get; set; }
        /// <summary>
        /// If true, this page is closed to future objects even if not full yet.
        /// </summary>
        public bool Closed { get; set; }
        /// <summary>
        /// If true, this page is known to be complete and will never change.
        /// </summary>
        public bool Complete { get; set; }
        /// <summary>
        /// If set for a terminal page, where holes are in the page.
        /// </summary>
        public byte[] Holes { get; set; }

        public string FeedKey { get; set; }
        /// <summary>
        /// The next page after this page.
        /// </summary>
        public int Next { get; set; }
        /// <summary>
        /// Timestamp of the newest object in the page.
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// DEPRECATED! + for old page, - for new page
        /// </summary>
        public long Priority { get; set; }

        /// <summary>
        /// For terminal pages, if true, immediately fetch all missing blobs
        /// once we know about the page -- some other page (like the one with the profile)
        /// has identified the blobs we want to fetch.
        /// </summary>
        [Indexed]
        public bool ShouldFetch { get; set; }
        /// <summary>
        /// Number of times we have failed to fetch this page
        /// </summary>
        public int Failures { get; set; }
        /// <summary>
        /// Null until the first failed fetch; kept alongside Failures to time retries.
        /// </summary>
        public long? FirstFail { get; set; }
        public long? LastFail { get; set; }

        [Indexed]
        public long FeedId { get; set; }

        /// <summary>
        /// Prints only Priority, which the field's own comment marks deprecated, so this string
        /// does not identify the page.
        /// </summary>
        public override string ToString() {
            return String.Format("[MPageState P={0}]", Priority);
        }
    }
}
