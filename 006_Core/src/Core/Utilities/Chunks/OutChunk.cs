namespace Core.Utilities.Chunks
{
	/// <summary>
	/// A file stored in the cloud is cut into chunks of KChunkSize bytes (Baidu PCS keeps one
	/// block per 4 MB).
	/// </summary>
	public static class OutChunk
	{
		public const int KChunkSize = 4 * 1024 * 1024;
	}
}
