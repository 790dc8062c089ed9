using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Gartevia;

namespace Core
{
	/// <summary>
	/// A connected cloud storage service the chat history is archived to and restored from (the
	/// Box, OneDrive, Google Drive and Baidu providers of Core.CloudStorage).
	/// </summary>
	public partial interface ICloudRestore
	{
		LDCloudConfig Configuration { get; }

		bool SupportsShareableUrlForPath();

		Task<Uri> GetShareableUrlForPath(string path, string container, string specifiedId, string tag, string mimeType);

		Task<List<CloudFileInfo>> ListDirectory(string directory, CancellationToken ct);

		Task<CloudQuota> GetAvailableQuota(CancellationToken ct);

		Task<string> GetBaseDirectory(CancellationToken ct);

		Task<HttpResponseMessage> GetContentAsync(string fileId, CancellationToken ct);

		/// <summary>
		/// The whole content of a stored file.
		/// </summary>
		async Task<byte[]> GetContentAsBytes(string fileId, CancellationToken ct)
		{
			using (var response = await GetContentAsync(fileId, ct))
			{
				return await response.Content.ReadAsByteArrayAsync();
			}
		}
	}
}
