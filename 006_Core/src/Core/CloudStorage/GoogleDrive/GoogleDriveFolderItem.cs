using System.Runtime.Serialization;

namespace Core.CloudStorage.GoogleDrive
{
	/// <summary>
	/// A Google Drive file or folder (Drive API v2 file resource); folders are told apart by their
	/// MIME type.
	/// </summary>
	[DataContract]
	public class GoogleDriveFolderItem
	{
		public const string FolderMimeType = "application/vnd.google-apps.folder";

		[DataMember(Name = "id")]
		public string Id;

		[DataMember(Name = "title")]
		public string Name;

		[DataMember(Name = "mimeType")]
		public string MimeType;

		public bool IsFolder {
			get { return MimeType == FolderMimeType; }
		}

		/// <summary>
		/// Drive accepts the alias "root" for the id of the user's top folder.
		/// </summary>
		public static GoogleDriveFolderItem getRootFolder()
		{
			return new GoogleDriveFolderItem { Id = "root", MimeType = FolderMimeType };
		}
	}
}
