using System.IO;

namespace Core
{
	/// <summary>
	/// A blob attached to a Sendable as a stream, hashed and saved when the message is sent.
	/// </summary>
	public class BlobParts
	{
		public Stream Stream { get; set; }

		public string MimeType { get; set; }

		public string PushType { get; set; }

		public string Category { get; set; }
	}
}
