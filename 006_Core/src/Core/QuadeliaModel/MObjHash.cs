/*
 * SQLite row storing an object hash as a secondary key, with a long ShortHash quick index.
 */
using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MObjHash
    {
        public const string TABLE = "MObjHash";

        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }

        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }
        [SecondaryKey]
        public byte[] ObjHash { get; set; }
    }
}
