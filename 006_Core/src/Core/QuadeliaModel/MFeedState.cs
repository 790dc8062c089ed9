/*
 * SQLite row of per-feed state found by Key with a long ShortHash quick index, holding the default
 * identity, oldest markers and sync flags.
 */
using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MFeedState
    {
        public const string TABLE = "MFeedState";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [SecondaryKey]
        public string Key { get; set; }
        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        public string DefaultIdentity { get; set; }

        public long OldestDiscovered { get; set; }
        public long OldestToFetch { get; set; }
        /// <summary>
        /// Indexed so feeds flagged for syncing can be queried directly.
        /// </summary>
        [Indexed]
        public bool ShouldSync { get; set; }
        public bool FullHistorySynced { get; set; }
    }
}
