using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using System.Threading;

namespace Core.QuadeliaModel
{
    /// <summary>
    /// We want to save the requests from the beginning in case we want to re-sort when we find a higher priority
    /// request for a blob that we're already requesting.
    /// </summary>
    [SQLite.Table(TABLE)]
    public class MPendingBlobRequest
    {
        public const string TABLE = "MPendingBlobRequest";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public enum RequestType
        {
            Download,
            Upload
        }

        public byte[] BlobHash { get; set; }

        /// <summary>
        /// Indexed so pending requests can be read back in priority order.
        /// </summary>
        [Indexed]
        public long Priority { get; set; }
        public string Requester { get; set; }
        public string Feed { get; set; }
        public string Category { get; set; }
        public bool NoBackup { get; set; }
        public string MimeType { get; set; }

        /// <summary>
        /// Additional serialized data to send along with a push.  The actual push sent might have a larger payload because
        /// it will include info about the blob we're trying to upload as well.
        /// </summary>
        public string PushType { get; set; }

        /// <summary>
        /// Ignored members live only in memory and are lost when the row is reloaded, so a reloaded
        /// request has no filter, token or completion source.
        /// </summary>
        [Ignore]
        public BlobFilter Filter { get; set; }

        [Ignore]
        public object[] FilterParameters { get; set; }

        [Ignore]
        public bool AtFront { get; set; }

        [Ignore]
        public CancellationToken CancellationToken { get; set; }

        [Ignore]
        public TaskCompletionSource<string> TaskCompletionSource { get; set; }

        public bool UserStorage { get; set; }

        /// <summary>
        /// Type of request (either Download or Upload)
        /// </summary>
        public RequestType Type { get; set; }
    }
}
