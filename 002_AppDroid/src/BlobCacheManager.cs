using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Core;

namespace App.Droid
{
	/// <summary>
	/// Pictures from web addresses and from memory, kept as the app's local blob files.
	/// </summary>
	public class BlobCacheManager
	{
		public static readonly BlobCacheManager Shared = new BlobCacheManager();

		/// <summary>
		/// The picture at the address, downloaded into the blob cache unless it is there already
		/// (ElvoraBlobLoader.GetLocalPathForUrl); fails when the server refuses it.
		/// </summary>
		public async Task<Stream> OpenStream(string url)
		{
			var path = await ElvoraBlobLoader.GetLocalPathForUrl(url).ConfigureAwait(false);
			if (path == null)
				throw new HttpRequestException(string.Format("Could not fetch {0}", url));
			return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Stores the data (named by url) as a blob, read back by AppSupport.GetBlob with the hash
		/// this gives. With DirectBlobLiason.PREFIX_BLOB_HASH_OK_IF_ERROR a failure gives null.
		/// </summary>
		public byte[] PutData(string url, byte[] data, string onError)
		{
			try
			{
				return AppSupport.Shared.SaveAndHashBlob(new MemoryStream(data, false));
			}
			catch (Exception e) when (onError == DirectBlobLiason.PREFIX_BLOB_HASH_OK_IF_ERROR)
			{
				Logger.WriteLine("Could not store {0}: {1}", url, e);
				return null;
			}
		}
	}
}
