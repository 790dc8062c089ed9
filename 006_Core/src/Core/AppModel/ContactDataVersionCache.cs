/*
 * Table row storing a Version per DataId, with DataId indexed and marked as secondary key.
 */
namespace Core.AppModel {
    using System;
    using SQLite;

    [Table(ContactDataVersionCache.TABLE)]
    public class ContactDataVersionCache {
        public const string TABLE = "ContactDataVersionCache";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [Indexed]
        [SecondaryKey]
        public long DataId { get; set; }
        
        public long Version { get; set; }
    }
}
