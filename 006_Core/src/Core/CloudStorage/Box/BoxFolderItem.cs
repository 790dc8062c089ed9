using System.Runtime.Serialization;

namespace Core.CloudStorage.Box
{
	/// <summary>
	/// One entry of a Box folder listing: a file or a folder, told apart by its type.
	/// </summary>
	[DataContract]
	public class BoxFolderItem
	{
		[DataMember( Name = "type" )]
		public string Type;
		[DataMember( Name = "id" )]
		public string Id;
		[DataMember( Name = "name" )]
		public string Name;

		public bool IsFolder
		{
			get { return Type == "folder"; }
		}

		/// <summary>
		/// Box gives the root folder of every account the id "0".
		/// </summary>
		public static BoxFolderItem getRootFolder()
		{
			return new BoxFolderItem { Type = "folder", Id = "0", Name = "All Files" };
		}
	}
}
