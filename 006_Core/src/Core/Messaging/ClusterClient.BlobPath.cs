using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Messaging
{
    public partial class GarteviaClient
    {
        /// <summary>
        /// The blob's local file, fetched at the front of the queue when it is not there yet:
        /// queued gets the blob's id (its hash) once the fetch is asked for, found the file's path;
        /// a failed fetch goes to failed instead. Nothing of the fetch is kept afterwards.
        /// </summary>
        public async Task GetBlobPathAndRelease(string feed, byte[] blobHash, Action<byte[]> queued, Action<string> found, Action<Exception> failed)
        {
            string path;
            try
            {
                var pathTask = BlobProcessor.PathForHashAsync(feed, blobHash, BlobFilter.None, true, CancellationToken.None);
                queued(blobHash);
                path = await pathTask;
            }
            catch (Exception e)
            {
                failed(e);
                return;
            }
            found(path);
        }
    }
}
