/*
 * Data object with text, noun, callback and MIME type, plus file, full-size and thumbnail hashes
 * and full-size dimensions. It does not extend IRenderableObj.
 */
using Core.Model;

namespace Core.Model
{
	public interface IDataObj : IObj
	{
		string Text { get; set; }
		string Noun { get; set; }
		string Callback { get; set; }
		string MimeType { get; set; }

		byte[] FileHash { get; set; }
		byte[] FullSizeHash { get; set; }
		byte[] ThumbnailHash { get; set; }

        int FullSizeWidth { get; set; }
        int FullSizeHeight { get; set; }
		
	}
}
