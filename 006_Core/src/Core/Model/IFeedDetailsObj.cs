
/*
 * Feed description with a name, a thumbnail link string and a decrypted hash.
 */
namespace Core.Model
{
	public interface IFeedDetailsObj : IObj
	{
		string ThumbnailLink { get; set; }
		byte[] DecryptedHash { get; set; }
		string Name { get; set; }
	}
}
