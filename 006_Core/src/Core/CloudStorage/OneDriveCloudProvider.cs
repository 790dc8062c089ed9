/*
 * Adapts OneDrive storage to the ICloudRestore contract by forwarding each operation to OneDrive
 * helper calls with the stored configuration. When a helper throws TokenExpiredException, most
 * methods ask the server to refresh the token and rethrow, leaving the retry to the caller.
 * GetShareableUrlForPath instead retries its category lookup itself, through a lazily built blob
 * map cache shared by every instance.
 */
using Gartevia;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using Core.CloudStorage.OneDrive;
using System.Net.Http.Headers;
using System.Diagnostics;

namespace Core.CloudStorage
{
	public class OneDriveCloudProvider : ICloudRestore
	{
		public OneDriveCloudProvider(LDCloudConfig config)
		{
			Configuration = config;
		}

		#region ICloudProvider Members

		public async Task<CloudQuota> GetAvailableQuota(CancellationToken ct)
		{
			try
			{
				return await OneDriveHelperBase.GetQuotaStatus(ct, Configuration);
			}
			catch (TokenExpiredException ex)
			{
				SharedOneDriveUtil.RequestServerToRefreshToken(Configuration);
				throw;
			}
		}

		public LDCloudConfig Configuration { get; private set; }

		public bool SupportsShareableUrlForPath()
		{
			return true;
		}


		/// <summary>
		/// Created on first use and shared by all provider instances in the process.
		/// </summary>
		private static Lazy<OneDriveBlobMapCache> MapCache = new Lazy<OneDriveBlobMapCache>(() => new OneDriveBlobMapCache());

		public async Task<Uri> GetShareableUrlForPath(string path, string Container, string SpecifiedId, string Tag, string mimeType)
		{
			var ct = default(CancellationToken);
			// The last two path segments are taken as category and file name, e.g.
			// "x/photos/a.jpg" gives "photos" and "a.jpg"; a path without a '/' makes toks.Length
			// - 2 negative and throws.
			var toks = path.Split('/');
			var category = toks[toks.Length - 2];
			var fn = toks[toks.Length - 1];

			var shouldRefreshAndRetry = false;

			string lookupResult = null;
			try
			{
				lookupResult = await MapCache.Value.LookupCategory(ct, Configuration, category, fn);
			}
			catch (TokenExpiredException ex)
			{
				Console.WriteLine("OneDrive token expired! Refreshing...");
				SharedOneDriveUtil.RequestServerToRefreshToken(Configuration);
				shouldRefreshAndRetry = true;
			}
			if (shouldRefreshAndRetry)
			{
				Exception ex = null;
				// After a refresh request the lookup is retried every 4 seconds until it returns a
				// value or 20 seconds have passed since polling began, giving about five attempts.
				var sleepTime = TimeSpan.FromMilliseconds(4000);
				var sw = new Stopwatch();
				sw.Start();
				while (true)
				{
					Console.WriteLine("Waiting to run again...");
					Task.Delay(sleepTime, ct).Wait();
					try
					{
						lookupResult = await MapCache.Value.LookupCategory(ct, Configuration, category, fn);
					}
					catch (Exception _ex)
					{
						ex = _ex;
					}
					if (lookupResult != null || sw.ElapsedMilliseconds >= 20000)
						break;
				}
				if (lookupResult == null)
					throw ex;
			}
			// Reached when the lookup returned null without throwing.
			if (lookupResult == null)
				throw new ArgumentException("category lookup failed");

			return await OneDriveHelperBase.GetSharedFolderUrl(Configuration, lookupResult);
		}

		public async Task<string> GetBaseDirectory(CancellationToken ct)
		{
			try
			{
				// Resolves this fixed folder path and returns the folder's OneDrive item Id.
				var folderItem = await OneDriveHelper.GetFolderItem(ct, Configuration, "/Omlet.Application/Omlet/data/");
				return folderItem.Id;
			}
			catch (TokenExpiredException ex)
			{
				SharedOneDriveUtil.RequestServerToRefreshToken(Configuration);
				throw;
			}
		}

		public async Task<List<CloudFileInfo>> ListDirectory(string directory, CancellationToken ct)
		{
			var ret = new List<CloudFileInfo>();
			try
			{
				var list = await OneDriveHelperBase.ListFolder(ct, Configuration, directory);

				// Each folder entry becomes a CloudFileInfo carrying its Id, folder flag and name.
				foreach (var item in list.Data)
				{
					ret.Add(new CloudFileInfo{ Identifier = item.Id, IsDirectory = item.IsFolder, Name = item.Name});
				}
			}
			catch (TokenExpiredException ex)
			{
				SharedOneDriveUtil.RequestServerToRefreshToken(Configuration);
				throw;
			}
			return ret;
		}

		public async Task<HttpResponseMessage> GetContentAsync(string fileId, CancellationToken ct)
		{
			try
			{
				return await OneDriveHelperBase.GetFileContent(ct, Configuration, fileId);
			}
			catch (TokenExpiredException ex)
			{
				SharedOneDriveUtil.RequestServerToRefreshToken(Configuration);
				throw;
			}
		}
		#endregion
	}
}
