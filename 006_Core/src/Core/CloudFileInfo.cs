using Core.CloudStorage;

namespace Core
{
	/// <summary>
	/// Identifier is the service id; IsDirectory tells folders from files.
	/// </summary>
	public class CloudFileInfo
	{
		public CloudFileInfo()
		{
		}

		public string Identifier { get; set; }
		public bool IsDirectory { get; set; }
		public string Name { get; set; }
	}
}
