using System.Runtime.Serialization;

namespace Core.CloudStorage.Box
{
	/// <summary>
	/// A Box folder as asked for with fields=shared_link. SharedLink is null while the folder is
	/// not shared.
	/// </summary>
	[DataContract]
	public class BoxFolder
	{
		[DataMember( Name = "shared_link" )]
		public BoxSharedLink SharedLink;

		[DataContract]
		public class BoxSharedLink
		{
			[DataMember( Name = "url" )]
			public string Url;
		}
	}
}
