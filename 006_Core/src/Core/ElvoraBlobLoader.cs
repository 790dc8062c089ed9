/*
 * Maps external image URLs to files in the blob cache directory, naming each file by the MD5 hash
 * of the URL's UTF-8 text so that the same URL always resolves to the same path. Both
 * GetLocalPathForUrl overloads return the cached file when it exists. Otherwise they download the
 * image with a 15-second timeout, write it to a temporary file and move it into place, returning
 * null on a non-success status; one overload adds a Referer header. GetBlobPathForExternalUrl only
 * computes the blob URI from the same hash and downloads nothing.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.IO;
using Core.Util;
using Core;
using Core.Model;
using System.Net.Http;

namespace Core
{
    public partial class ElvoraBlobLoader
    {
        public async static Task<string> GetLocalPathForUrl(string iconUrl, string referrerUrl)
        {
            var thumbBytes = GetThumbnailHashForExternalUrl(iconUrl);
            var blobUri = PlatformUtils.UrlForBlob(thumbBytes);
            var blobDirectory = App.Shared.FileSystemBlobsCache.AbsolutePath;
            var fileName = PlatformUtils.MaybeConvertHashBytesToString(thumbBytes);
            var blobPath = Path.Combine(blobDirectory, fileName);
            // A hit returns without any network access.
            if (File.Exists(blobPath))
            {
                return blobPath;
            }

            State.StatusUpdate(null, "Attempting to download {0}", iconUrl);
            var request = new HttpRequestMessage(HttpMethod.Get, iconUrl);
            if (!String.IsNullOrEmpty(referrerUrl))
            {
                // The referrer must be absolute; a relative string makes the Uri constructor throw
                // before any request is sent.
                request.Headers.Referrer = new Uri(referrerUrl, UriKind.Absolute);
            }
            using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) })
            {
                using (var httpResponse = await client.SendAsync(request).ConfigureAwait(false))
                {
                    if (!httpResponse.IsSuccessStatusCode)
                    {                        
                        State.StatusUpdate(null, "Got {0} from {1}", httpResponse.StatusCode, iconUrl);
                        return null;
                    }
                    // Writing to a .tmp file first means blobPath only ever holds a complete
                    // download, which the File.Exists check above relies on.
                    var tempPath = blobPath + ".tmp";
                    Directory.CreateDirectory(Path.GetDirectoryName(blobPath));
                    using (var fs = new FileStream(tempPath, FileMode.Create))
                    {
                        using (var stream = await httpResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            await stream.CopyToAsync(fs).ConfigureAwait(false);
                            // The file is closed here, ahead of its using block, so it is no
                            // longer open when File.Move runs; the later Dispose adds nothing.
                            fs.Dispose();
                            var info = new FileInfo(blobPath);

                            // File.Move fails when the destination exists, so a copy that appeared
                            // during the download is deleted first.
                            if (File.Exists(blobPath))
                            {
                                File.Delete(blobPath);
                            }

                            File.Move(tempPath, blobPath);

                            State.StatusUpdate(null, "Successfully moved to {0}", blobUri);
                            return blobPath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the overload above, but without a Referer header.
        /// </summary>
        public async static Task<string> GetLocalPathForUrl(string iconUrl)
        {
            var thumbBytes = GetThumbnailHashForExternalUrl(iconUrl);
            var blobUri = PlatformUtils.UrlForBlob(thumbBytes);
            var blobDirectory = App.Shared.FileSystemBlobsCache.AbsolutePath;
            var fileName = PlatformUtils.MaybeConvertHashBytesToString(thumbBytes);
            var blobPath = Path.Combine(blobDirectory, fileName);
            if (File.Exists(blobPath))
            {
                return blobPath;
            }

            State.StatusUpdate(null, "Attempting to download {0}", iconUrl);
            var request = new HttpRequestMessage(HttpMethod.Get, iconUrl);
            {
                using (var httpResponse = await new HttpClient() { Timeout = TimeSpan.FromSeconds(15) }.SendAsync(request).ConfigureAwait(false))
                {
                    if (!httpResponse.IsSuccessStatusCode)
                    {                        
                        State.StatusUpdate(null, "Got {0} from {1}", httpResponse.StatusCode, iconUrl);
                        return null;
                    }
                    var tempPath = blobPath + ".tmp";
                    Directory.CreateDirectory(Path.GetDirectoryName(blobPath));
                    using (var fs = new FileStream(tempPath, FileMode.Create))
                    {
                        using (var stream = await httpResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            await stream.CopyToAsync(fs).ConfigureAwait(false);
                            fs.Dispose();
                            var info = new FileInfo(blobPath);

                            if (File.Exists(blobPath))
                            {
                                File.Delete(blobPath);
                            }

                            File.Move(tempPath, blobPath);

                            State.StatusUpdate(null, "Successfully moved to {0}", blobUri);
                            return blobPath;
                        }
                    }
                }
            }
        }

        public static string GetBlobPathForExternalUrl(string iconUrl)
        {
            var thumbBytes = GetThumbnailHashForExternalUrl(iconUrl);
            var blobUri = PlatformUtils.UrlForBlob(thumbBytes);
            // Computes the cache URI only; it does not check whether the file has been downloaded.
            return blobUri.AbsoluteUri;
        }

        public static byte[] GetThumbnailHashForExternalUrl(string iconUrl)
        {
            // MD5 gives 16 bytes for any URL; a null URL makes GetBytes throw.
            byte[] thumbBytes = null;
            using (var md5 = MD5.Create())
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(iconUrl);
                thumbBytes = md5.ComputeHash(bytes);    
            }
            return thumbBytes;
        }

    }
}
