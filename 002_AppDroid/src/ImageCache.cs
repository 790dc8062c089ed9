using System.IO;
using System.Security.Cryptography;
using Core;

namespace App.Droid
{
	/// <summary>
	/// Pictures the app makes itself, kept as local blob files.
	/// </summary>
	public class ImageCache
	{
		public static readonly ImageCache Instance = new ImageCache();

		public readonly Store DefaultStore = new Store();

		public class Store
		{
			/// <summary>
			/// The file to write a new picture to, a blob file under a fresh key (given in hash);
			/// AppSupport.GetBlob reads it back by that key.
			/// </summary>
			public string GetPath(out byte[] hash)
			{
				hash = new byte[32];
				RandomNumberGenerator.Fill(hash);
				var path = GarteviaBlobProcessor.LocalPathForBlob(hash);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				return path;
			}
		}
	}
}
