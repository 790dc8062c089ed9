/*
 * SQLite row tracking an identity string with optional change key and since values, and a default
 * flag.
 */
using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MIdentityState
    {
        public const string TABLE = "MIdentityState";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        [Indexed]
        public string Identity { get; set; }
        public long? ChangeKey { get; set; }
        public long? Since { get; set; }
        public bool IsDefault { get; set; }
    }
}
