
/*
 * Renderable location with latitude and longitude, place and custom names, and a thumbnail hash.
 */
using Core.Model;

namespace Core.Model
{
	public interface ILocationObj : IRenderableObj, IObj
	{
		string CustomName { get; set; }
		double Latitude { get; set; }
		double Longitude { get; set; }
		string PlaceName { get; set; }
		byte[] ThumbnailHash { get; set; }		
	}
}
