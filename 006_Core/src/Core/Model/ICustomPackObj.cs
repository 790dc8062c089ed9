
/*
 * Renderable custom pack with a title, a thumbnail hash and content stored as encoded JSON.
 */
namespace Core.Model
{
	public interface ICustomPackObj : IRenderableObj, IObj
	{
		string DisplayTitle { get; set; }
		byte[] DisplayThumbnailHash { get; set; }
		string EncodedJson { get; set; }
	}
}
