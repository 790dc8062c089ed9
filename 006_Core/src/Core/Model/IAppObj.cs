
/*
 * Renderable object produced by an app. It combines display title, text, caption, small HTML,
 * noun, platform identifiers and a web callback with file, full-size and thumbnail hashes.
 * Thumbnail and full-size dimensions are separate pairs, so code that reads one pair cannot rely
 * on the other being set.
 */
namespace Core.Model
{
	public interface IAppObj : IRenderableObj, IObj
	{
		string AppName { get; set; }
		string DisplayCaption { get; set; }
		string DisplayText { get; set; }
		byte[] DisplayThumbnailHash { get; set; }
		string DisplayTitle { get; set; }
		string DisplayHtmlSmall { get; set; }
		string IosBundleID { get; set; }
		string Noun { get; set; }
		string LocalizedNoun { get; set; }
		string Platform { get; set; }
		int ThumbnailHeight { get; set; }
		int ThumbnailWidth { get; set; }
		string WebCallback { get; set; }
		string MimeType { get; set; }
		byte[] FileHash { get; set; }
		byte[] FullSizeHash { get; set; }
		byte[] ThumbnailHash { get; set; }
		int FullSizeWidth { get; set; }
		int FullSizeHeight { get; set; }
	}
}
