/*
 * SQLite row for an outgoing item: an optional object id plus a control URL, method, body and
 * failure toast text.
 */
using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MObjToSend
    {
        public const string TABLE = "MObjToSend";

        [AutoIncrement, PrimaryKey] 
        public long Id { get; set; }
        /// <summary>
        /// Nullable, so a row need not reference an object.
        /// </summary>
        [SecondaryKey, Indexed]
        public long? ObjId { get; set; }
        public string ControlRelativeUrl { get; set; }
        public byte[] ControlBody { get; set; }
        public string ControlMethod { get; set; }
        public string FailureToast { get; set; }
    }
}
