
/*
 * Renderable picture with a caption, full-size, thumbnail and HD hashes, full-size pixel
 * dimensions, a MIME type, and coordinates that are null when absent.
 */
namespace Core.Model
{
	public interface IPictureObj : IRenderableObj, IObj
	{
		string Caption { get; set; }
		byte[] FullSizeHash { get; set; }
		byte[] ThumbnailHash { get; set; }
		byte[] HdHash { get; set; }
		int FullSizeWidth { get; set; }
		int FullSizeHeight { get; set; }
		double? NullableLatitude { get; set; }
		double? NullableLongitude { get; set; }		
		string MimeType { get; set; }
	}
}
