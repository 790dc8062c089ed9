using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.CloudStorage.GoogleDrive
{
	/// <summary>
	/// The children of a Google Drive folder (Drive API v2 file list). NextPageToken is set while
	/// more pages follow.
	/// </summary>
	[DataContract]
	public class GoogleDriveFolderItems
	{
		[DataMember(Name = "items")]
		public List<GoogleDriveFolderItem> Items;

		[DataMember(Name = "nextPageToken")]
		public string NextPageToken;

		/// <summary>
		/// Returns null when no child has the name.
		/// </summary>
		public GoogleDriveFolderItem FindItemByName(string name)
		{
			foreach (var item in Items) {
				if (item.Name == name) {
					return item;
				}
			}
			return null;
		}
	}
}
