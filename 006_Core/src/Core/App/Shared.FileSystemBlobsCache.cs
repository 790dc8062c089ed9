namespace Core.App
{
	public static partial class Shared
	{
		private static readonly BlobsFolder _FileSystemBlobsCache = new BlobsFolder();

		/// <summary>
		/// The blobs kept in this device's files: the blob processor's folder.
		/// </summary>
		public static BlobsFolder FileSystemBlobsCache
		{
			get { return _FileSystemBlobsCache; }
		}

		public class BlobsFolder
		{
			public string AbsolutePath
			{
				get { return GarteviaBlobProcessor.BlobsPath; }
			}
		}
	}
}
