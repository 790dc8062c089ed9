namespace Core
{
	/// <summary>
	/// One progress report of a blob transfer, keyed by the blob's hash: Progress runs from 0 to
	/// 1 and Complete is set once the transfer has finished.
	/// </summary>
	public class BlobProgress
	{
		public float Progress { get; set; }

		public byte[] Hash { get; set; }

		public bool Complete { get; set; }
	}
}
