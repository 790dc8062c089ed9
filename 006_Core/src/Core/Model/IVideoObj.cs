
/*
 * Renderable video with a file hash, a MIME type, and a thumbnail hash and dimensions, but no
 * full-size dimensions.
 */
namespace Core.Model
{	
	public interface IVideoObj : IRenderableObj, IObj
	{
		byte[] FileHash { get; set; }
		string MimeType { get; set; }
		byte[] ThumbnailHash { get; set; }
		int ThumbnailHeight { get; set; }
		int ThumbnailWidth { get; set; }
	}
}
