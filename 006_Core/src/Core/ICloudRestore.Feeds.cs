using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.CloudStorage;
using Gartevia;
using Newtonsoft.Json.Linq;

namespace Core
{
	/// <summary>
	/// A feed's folder in the archive (named by CloudProvider.ShortFeedId): its "blobs" folder
	/// is the feed's album, its "msgs" folder the history slices of its messages.
	/// </summary>
	public partial interface ICloudRestore
	{
		/// <summary>
		/// A link others can open to see the feed's album.
		/// </summary>
		Task<Uri> GetFeedAlbumUrl(string feedIdentifier)
		{
			return GetShareableUrlForPath(CloudProvider.ShortFeedId(feedIdentifier) + "/blobs", null, null, null, null);
		}

		/// <summary>
		/// The identifier of the feed a folder holds, read from the first message of one of its
		/// history slices; MissingException when it holds none.
		/// </summary>
		async Task<string> FeedIdOfDirectory(string directory, CancellationToken ct)
		{
			foreach (var folder in await ListDirectory(directory, ct))
			{
				if (!folder.IsDirectory || folder.Name != "msgs")
					continue;
				foreach (var slice in await ListDirectory(folder.Identifier, ct))
				{
					if (slice.IsDirectory)
						continue;
					var messages = JObject.Parse(Encoding.UTF8.GetString(await GetContentAsBytes(slice.Identifier, ct)))["m"];
					if (messages != null && messages.HasValues)
						return messages[0].ToObject<LDMessage>().Feed.Encoded;
				}
			}
			throw new MissingException(string.Format("No feed in cloud folder {0}", directory));
		}
	}
}
