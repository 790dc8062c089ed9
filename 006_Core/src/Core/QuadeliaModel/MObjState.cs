using System;
using SQLite;
using System.Runtime;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MObjState
    {
        public const string TABLE = "MObjState";

        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }
        /// <summary>
        /// Message holds the raw payload; Outbound separates objects written locally from received
        /// ones.
        /// </summary>
        public byte[] AppObjId { get; set; }
        public string FeedKey { get; set; }
        public byte[] Message { get; set; }
        [SecondaryKey]
        public byte[] ObjHash { get; set; }

        public string Sender { get; set; }
        /// <summary>
        /// Megahash of key for easy look up. Not unique constraint because
        /// collision is allowed, key should be 2^32k.
        /// </summary>
        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        public long? Timestamp { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// If true, its one I wrote
        /// </summary>
        public bool Outbound { get; set; }
    }
}
