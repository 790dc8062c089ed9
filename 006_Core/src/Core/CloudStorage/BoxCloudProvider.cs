/*
 * Exposes Box storage through the restore interface by handing this instance's configuration to
 * Box helper calls for shareable folder URLs, paged listings, quota, the base folder id and file
 * content. Shareable URLs resolve a category and name from the path through a process-wide map
 * cache, and retry after a token refresh request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Core.CloudStorage
{
	public class BoxCloudProvider: ICloudRestore
	{
		public BoxCloudProvider (Gartevia.LDCloudConfig config)
		{
			Configuration = config;
		}

		public Gartevia.LDCloudConfig Configuration { get; private set; }

		/// <summary>
		/// Shared by every instance and built only on first use.
		/// </summary>
		static Lazy<Box.BoxBlobMapCache> MapCache = new Lazy<Core.CloudStorage.Box.BoxBlobMapCache>(() => new Core.CloudStorage.Box.BoxBlobMapCache());

		public bool SupportsShareableUrlForPath()
		{
			return true;
		}

		public async Task<Uri> GetShareableUrlForPath(String path, String Container, String SpecifiedId, String Tag, String mimeType)
		{
			var c = new System.Threading.CancellationToken();
			// The path needs at least two segments: "a/photos/x.jpg" gives category "photos" and
			// name "x.jpg".
			var parts = path.Split(new char[]{ '/' });
			var category = parts[parts.Length - 2];
			var name = parts[parts.Length - 1];
			bool refreshToken = false;
			string itemId = null;
			try
			{
				itemId = await MapCache.Value.LookupCategory(c, Configuration, category, name);
			}
			catch (TokenExpiredException)
			{
				Console.WriteLine("Box token expired! Refreshing...");
				CloudProvider.RequestServerToRefreshToken(Configuration);
				refreshToken = true;
			}
			if (refreshToken)
			{
				Exception ex = null;
				var totalDelayTime = TimeSpan.FromMilliseconds(4000);
				var sw = new Stopwatch();

				sw.Start();
				// Retries every 4 seconds until an id is found; once 20 seconds have elapsed
				// without one, the last exception caught is thrown.
				while (itemId == null)
				{
					Console.WriteLine("Waiting to run again...");
					// Blocks the calling thread for the delay.
					Task.Delay(totalDelayTime, c).Wait();
					try
					{
						itemId = await MapCache.Value.LookupCategory(c, Configuration, category, name);
					}
					catch (Exception e)
					{
						ex = e;
					}
				    if (itemId == null && sw.ElapsedMilliseconds < 20000) continue;

                    if(itemId == null)
                        throw ex;
                }
			}

			// Reached when the first lookup returned null without raising token expiry.
			if (itemId == null)
				throw new ArgumentException("category lookup failed");

			return await Box.BoxHelperBase.GetSharedFolderUrl(Configuration, itemId);

		}


		public async Task<List<CloudFileInfo>> ListDirectory(String directory, System.Threading.CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();
			int offset = 0;

			var result = new List<CloudFileInfo>();

			var cfg = this.Configuration;
			Core.CloudStorage.Box.BoxFolderItems listing;
		
			do
			{
				ct.ThrowIfCancellationRequested();

				// Requests pages of up to 1000 entries, starting at the current offset.
				listing = (await Core.CloudStorage.Box.BoxHelperBase.ListFolder(ct, cfg, directory, offset, 1000));

				ct.ThrowIfCancellationRequested();
				foreach (var entry in listing.Entries)
				{
					result.Add(new CloudFileInfo() { Identifier = entry.Id, IsDirectory = entry.IsFolder, Name = entry.Name });
				}

			
				// With a TotalCount of 2500, the pages start at offsets 0, 1000 and 2000, and the
				// loop stops once the offset reaches 2500.
				offset += listing.Entries.Length;
			}
			while(offset < listing.TotalCount);

			return result;
		}

		public async Task<CloudQuota> GetAvailableQuota(System.Threading.CancellationToken ct)
		{
			return await Core.CloudStorage.Box.BoxHelperBase.GetAvailableQuota(Configuration, ct);
		}

		public async Task<String> GetBaseDirectory(CancellationToken ct)
		{
			var config = Configuration;
			// The fixed application data path resolves to a folder whose id serves as the base
			// directory.
			var rootFolder = await Core.CloudStorage.Box.BoxHelper.GetFolderItem(ct, config, "/Omlet.Application/Omlet/data/");
			return rootFolder.Id;
		}

		public async Task<HttpResponseMessage> GetContentAsync(String fileId, System.Threading.CancellationToken ct)
		{
			var file = await Box.BoxHelperBase.GetFileContent(ct, Configuration, fileId);
			return file;
		}
	}
}
