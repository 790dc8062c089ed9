using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Fetches pictures from web addresses into the blob files BlobCache names.
    /// </summary>
    public class LocalBlobCache
    {
        /// <summary>
        /// The address's picture, downloaded unless it is here already; gives its local file, or
        /// null when the server refuses it (ElvoraBlobLoader.GetLocalPathForUrl).
        /// </summary>
        public Task<string> Download(string url)
        {
            return ElvoraBlobLoader.GetLocalPathForUrl(url);
        }
    }
}
