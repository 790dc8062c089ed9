/*
 * Lets Android map code convert WGS84 coordinates to GCJ-02 using the Google Maps LatLng type
 * instead of separate latitude and longitude doubles. Every overload forwards to the single
 * Core.MapService.GeolocationUtils conversion. They differ only in whether the input is a LatLng
 * or two doubles, and whether the result comes back through an out parameter or as a return value.
 */
using Android.Gms.Maps.Model;

namespace App.Droid {
	class DroidGeolocationUtils
	{
		/// <summary>
		/// Latitude comes first, then longitude, which matches the LatLng constructor order used
		/// when building the result.
		/// </summary>
		public static void ConvertCoordinate_FromWgs84ToGcj02(double location_lat, double location_lng, out LatLng result)
		{
			double newLocationLat;
			double newLocationLng;
			Core.MapService.GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(location_lat, location_lng, out newLocationLat, out newLocationLng);
			result = new LatLng(newLocationLat, newLocationLng);
		}
		public static void ConvertCoordinate_FromWgs84ToGcj02(LatLng location, out LatLng result)
		{
			double newLocationLat;
			double newLocationLng;
			Core.MapService.GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(location.Latitude, location.Longitude, out newLocationLat, out newLocationLng);
			result = new LatLng(newLocationLat, newLocationLng);
		}

		/// <summary>
		/// Returns a new LatLng and leaves the input untouched, so the same location can be
		/// converted more than once without the shift piling up.
		/// </summary>
		public static LatLng ConvertCoordinate_FromWgs84ToGcj02(LatLng location)
		{
			double newLocationLat;
			double newLocationLng;
			Core.MapService.GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(location.Latitude, location.Longitude, out newLocationLat, out newLocationLng);
			return new LatLng(newLocationLat, newLocationLng);
		}

		public static LatLng ConvertCoordinate_FromWgs84ToGcj02LatLng(double location_lat, double location_lng)
		{
			double newLocationLat;
			double newLocationLng;
			Core.MapService.GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(location_lat, location_lng, out newLocationLat, out newLocationLng);
			return new LatLng(newLocationLat, newLocationLng);
		}
	}
}
