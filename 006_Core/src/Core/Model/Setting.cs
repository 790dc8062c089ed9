/*
 * Maps a SQLite settings row: a byte-array value stored under a string Key marked as the secondary
 * key, with a long hash column.
 */
using System;
using SQLite;

namespace Core.Model
{
    [Table("Settings")]
    public class Setting
    {
        public const string TABLE = "Settings";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        [SecondaryKey]
        public String Key { get; set; }
        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }
        public byte[] Value { get; set; }
    }
}
