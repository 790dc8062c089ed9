using System;
using System.IO;
using System.Threading.Tasks;
using Core.Model;

namespace Core
{
    public partial class AppSupport
    {
        /// <summary>
        /// Stores the stream as a blob (SaveAndHashBlob) and gives its hash.
        /// </summary>
        public byte[] SaveBlob(Stream blob)
        {
            return SaveAndHashBlob(blob);
        }

        /// <summary>
        /// The blob's bytes. A blob that also lives at a uri keeps that uri as a source to fetch it
        /// from again, for good when perpetual. (Called with named arguments: the hash comes first
        /// so that GetBlob(null, hash, frontOfQueue) keeps meaning the feed form.)
        /// </summary>
        public Task<Stream> GetBlob(byte[] hash, Uri uri, bool perpetual)
        {
            if (uri != null)
            {
                App.Shared.Storage.Locked(sc =>
                {
                    if (perpetual)
                        sc.Blob.EnsurePermanentBlobSource(hash, uri.AbsoluteUri, null);
                    else
                        sc.Blob.EnsureBlobSource(JavaMilliTime.Now, null, hash, uri.AbsoluteUri, null, null, null, null);
                });
            }
            return GetBlob((string)null, hash, true);
        }
    }
}
