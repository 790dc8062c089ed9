using System.IO;

namespace Core
{
	/// <summary>
	/// Paths in the app's private storage (AppUtils.SharedInstance).
	/// </summary>
	public class AppStoragePaths
	{
		/// <summary>
		/// The path under the app's private data folder; its folder is made when missing.
		/// </summary>
		public string GetAppStoragePath(string relativePath)
		{
			var path = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			return path;
		}
	}
}
