using System.Globalization;
using Core.MapService;

namespace App.Droid
{
	/// <summary>
	/// Links to a map service's static picture of a place, with a marker on it.
	/// </summary>
	public static class StaticMapServiceHelper
	{
		/// <summary>
		/// The provider's link for a width x height picture centred on the point at the zoom level;
		/// null for a provider that serves no static pictures.
		/// </summary>
		public static string GenerateLink(MapServiceProvider provider, double latitude, double longitude, int zoom, int width, int height)
		{
			switch (provider)
			{
				case MapServiceProvider.Google:
					return MapWebServiceUtils.GetStaticMapUrl_Google(latitude, longitude, width, height, zoom, 1, "color:red");
				case MapServiceProvider.MapBox:
					var point = string.Format(CultureInfo.InvariantCulture, "{0},{1}", longitude, latitude);
					return string.Format(CultureInfo.InvariantCulture, "https://api.tiles.mapbox.com/v4/mapbox.streets/pin-m+f00({0})/{0},{1}/{2}x{3}.png", point, zoom, width, height);
				default:
					return null;
			}
		}
	}
}
