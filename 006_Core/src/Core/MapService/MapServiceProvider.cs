/*
 * Map services with fixed integer codes; None is zero, the default value.
 */
namespace Core.MapService
{
	public enum MapServiceProvider
	{
		None = 0,
		Google = 1,
		Bing = 2,
		Here = 3,
		Baidu = 4,
		OSM = 5,
		Apple = 6,
		BaiduWeb = 7,
		MapBox = 8,
	}
}
