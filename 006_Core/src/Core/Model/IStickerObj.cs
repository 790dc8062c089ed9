
/*
 * Renderable sticker with a name, a custom name, a string Uuid, full-size and thumbnail hashes,
 * and full-size dimensions.
 */
using Core.Model;

namespace Core.Model
{
	public interface IStickerObj : IRenderableObj, IObj
	{
		string Name { get; set; }
		byte[] FullSizeHash { get; set; }
		byte[] ThumbnailHash { get; set; }
		int FullSizeWidth { get; set; }
		int FullSizeHeight { get; set; }
		string Uuid { get; set; }
		string CustomName { get; set; }
	}
}
