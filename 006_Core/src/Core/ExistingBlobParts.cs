namespace Core
{
	/// <summary>
	/// A blob attached to a Sendable by the hash of one already stored.
	/// </summary>
	public class ExistingBlobParts
	{
		public byte[] Hash { get; set; }

		public string MimeType { get; set; }

		public string PushType { get; set; }

		public string Category { get; set; }
	}
}
