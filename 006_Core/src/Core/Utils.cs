using System.IO;

namespace Core
{
	/// <summary>
	/// File helpers of the photo sharing (FeedSettingsPhotosViewModel).
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Copies the file, replacing one already at the destination; the destination's folder is
		/// made when missing.
		/// </summary>
		public static void Copy(string source, string destination)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(destination));
			File.Copy(source, destination, true);
		}
	}
}
