/*
 * Wraps Google Drive helper calls for one cloud config behind ICloudRestore: reading the quota,
 * resolving the app data folder to its id, listing a folder and downloading a file's content. Each
 * network method passes Configuration to a static helper. On TokenExpiredException it asks the
 * server to refresh the token through SharedGoogleDriveUtil and then rethrows, so the current call
 * still fails and the caller must retry once a new token arrives. Shareable URLs are not offered.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using Core.Messaging;
using Gartevia;
using Core.Model;
using Core.CloudStorage.GoogleDrive;
using Core.Util;

namespace Core.CloudStorage {
	public class GoogleDriveCloudProvider : ICloudRestore {
		public GoogleDriveCloudProvider(Gartevia.LDCloudConfig config) {
			this.Configuration = config;
		}

		public LDCloudConfig Configuration { get; private set; }

		public async Task<CloudQuota> GetAvailableQuota(CancellationToken ct) {
			try {
				return await	GoogleDriveHelperBase.GetAvailableQuota(ct, this.Configuration);
			}
			catch (TokenExpiredException ex) {
				Console.WriteLine("ExpiredToken Refreshing: {0}", ex.StackTrace);
				SharedGoogleDriveUtil.RequestServerToRefreshToken(Configuration);
				// Rethrowing keeps the original stack trace; the refresh request does not make
				// this call succeed.
				throw;
			}
		}

		public bool SupportsShareableUrlForPath()
		{
			return false;
		}

		public async Task<Uri> GetShareableUrlForPath (string path, String Container, String SpecifiedId, String Tag, String mimeType)
		{
			return null;
		}

		private static Lazy<GoogleDriveBlobMapCache> MapCache = new Lazy<GoogleDriveBlobMapCache> (() => {
			return new GoogleDriveBlobMapCache ();
		});

		//        "/Omlet.Application/Omlet/data/" GetBaseDirectory()
		public async Task<string> GetBaseDirectory (CancellationToken ct)
		{
			var config = Configuration;
			try {
				// The fixed path is resolved to a Drive folder item, and its Id is returned rather
				// than the path.
				var folder = await GoogleDriveHelper.GetFolderItem(ct, config, "/Omlet.Application/Omlet/data/");
				return folder.Id;
			}
			catch (TokenExpiredException) {
				SharedGoogleDriveUtil.RequestServerToRefreshToken(config);
				throw;
			}
		}

		public async Task<List<CloudFileInfo>> ListDirectory (String directory, CancellationToken ct) {
			var result = new List<CloudFileInfo>();
			try {
				var response = await GoogleDriveHelperBase.ListFolder(ct, this.Configuration, directory);
				foreach( var item in response.Items ) {
					// Only the id, folder flag and name are carried over from each listed item.
					result.Add(new CloudFileInfo() { Identifier = item.Id, IsDirectory = item.IsFolder, Name = item.Name});
				}
			}
			catch (TokenExpiredException) {
				SharedGoogleDriveUtil.RequestServerToRefreshToken(Configuration);
				throw;
			}
			// A folder with no items yields an empty list, not null.
			return result;
		}

		public async Task<HttpResponseMessage> GetContentAsync(String fileId, CancellationToken ct) {
			try {
				return await GoogleDriveHelperBase.GetFileContent(ct, Configuration, fileId);
			}
			catch (TokenExpiredException){
				SharedGoogleDriveUtil.RequestServerToRefreshToken(Configuration);
				throw;
			}
		}
	}
}
