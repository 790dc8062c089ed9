using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MBlob
    {
        public const string TABLE = "MBlob";

        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }

        [SecondaryKey]
        public byte[] BlobHash { get; set; }

        /// <summary>
        /// Megahash of key for easy look up. Not unique constraint because
        /// collision is allowed, key should be 2^32k.
        /// </summary>
        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        /// <summary>
        /// Store the size once we've determined what it is (e.g. if we've
        /// fetched the file from somewhere). Doesn't mean we have the blob
        /// in our local store.
        /// </summary>
        public long? Size { get; set; }

        /// <summary>
        /// We don't use the MimeType field anymore because we use the MBlobSource mimeTypes rather than our MBlob's.
        /// We used to use this when saving a profile picture in settings.
        /// </summary>
        [Column("MimeType")]
        public string OldMimeType { get; set; }
    }
}
