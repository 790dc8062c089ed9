namespace Core
{
	/// <summary>
	/// A banner over the chat list: its picture, the part of it kept in view, until when it is
	/// shown (Java epoch milliseconds), and the kind of chat a tap on it starts. BannerId is what
	/// is remembered once the user dismisses it.
	/// </summary>
	public class BannerData
	{
		public long BannerId { get; set; }

		public byte[] ImageData { get; set; }

		public BannerPosition Position { get; set; }

		public long ExpirationTimestamp { get; set; }

		public string ChatType { get; set; }
	}
}
