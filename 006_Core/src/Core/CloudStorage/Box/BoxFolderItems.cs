using System.Runtime.Serialization;

namespace Core.CloudStorage.Box
{
	/// <summary>
	/// One page of a Box folder listing. TotalCount counts every child of the folder, not just
	/// the entries of this page.
	/// </summary>
	[DataContract]
	public class BoxFolderItems
	{
		[DataMember( Name = "total_count" )]
		public int TotalCount;
		[DataMember( Name = "entries" )]
		public BoxFolderItem[] Entries;

		/// <summary>
		/// Returns null when no entry of this page has the name.
		/// </summary>
		public BoxFolderItem FindItemByName( string name )
		{
			foreach ( var item in Entries )
			{
				if ( item.Name == name )
					return item;
			}
			return null;
		}
	}
}
