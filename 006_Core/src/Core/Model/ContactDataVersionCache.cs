/*
 * Maps a SQLite table row that stores a version number for a data id, with DataId both indexed and
 * marked as the secondary key.
 */
using System;
using SQLite;

namespace Core.Model
{
    [Table("ContactDataVersionCache")]
    public class ContactDataVersionCache
    {
        public const string TABLE = "ContactDataVersionCache";

        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }

        [SecondaryKey, Indexed]
        public long DataId { get; set; }

        public long Version { get; set; }
    }
}
