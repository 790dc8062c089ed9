namespace Core.MapService
{
    using System;

    /// <summary>
    /// Positions on the maps. A GPS position is WGS-84; the map and geocoding services of China
    /// draw on grids shifted from it (GCJ-02, and Baidu's BD-09 on top of that), so a position is
    /// converted before it goes to them. Outside China GCJ-02 is WGS-84 unchanged. Distances are
    /// along the earth's surface.
    /// </summary>
    public static class GeolocationUtils
    {
        const double EarthRadiusMeters = 6371000;
        const double FeetPerMeter = 3.2808399;

        /// <summary>
        /// Two places closer than this count as one spot: at the map's default view, 6 km across,
        /// their markers would overlap.
        /// </summary>
        const double NearbyMeters = 500;

        // The ellipsoid of the GCJ-02 grid: semi-major axis and eccentricity squared.
        const double GcjAxis = 6378245.0;
        const double GcjEccentricity = 0.00669342162296594323;

        const double BdPi = Math.PI * 3000.0 / 180.0;

        public static void ConvertCoordinate_FromWgs84ToGcj02(double latitude, double longitude, out double gcjLatitude, out double gcjLongitude)
        {
            if (OutOfChina(latitude, longitude))
            {
                gcjLatitude = latitude;
                gcjLongitude = longitude;
                return;
            }
            var dLat = TransformLatitude(longitude - 105.0, latitude - 35.0);
            var dLng = TransformLongitude(longitude - 105.0, latitude - 35.0);
            var radLat = latitude / 180.0 * Math.PI;
            var magic = Math.Sin(radLat);
            magic = 1 - GcjEccentricity * magic * magic;
            var sqrtMagic = Math.Sqrt(magic);
            dLat = (dLat * 180.0) / ((GcjAxis * (1 - GcjEccentricity)) / (magic * sqrtMagic) * Math.PI);
            dLng = (dLng * 180.0) / (GcjAxis / sqrtMagic * Math.Cos(radLat) * Math.PI);
            gcjLatitude = latitude + dLat;
            gcjLongitude = longitude + dLng;
        }

        /// <summary>
        /// A location fix on the GCJ-02 grid, taken at the same time.
        /// </summary>
        public static Core.Nearby.Location ConvertCoordinate_FromWgs84ToGcj02(Core.Nearby.Location location)
        {
            var result = new Core.Nearby.Location { Time = location.Time };
            ConvertCoordinate_FromWgs84ToGcj02(location.Lat, location.Lng, out result.Lat, out result.Lng);
            return result;
        }

        public static void ConvertCoordinate_FromWgs84ToBd09ll(double latitude, double longitude, out double bdLatitude, out double bdLongitude)
        {
            double gcjLatitude, gcjLongitude;
            ConvertCoordinate_FromWgs84ToGcj02(latitude, longitude, out gcjLatitude, out gcjLongitude);
            var z = Math.Sqrt(gcjLongitude * gcjLongitude + gcjLatitude * gcjLatitude) + 0.00002 * Math.Sin(gcjLatitude * BdPi);
            var theta = Math.Atan2(gcjLatitude, gcjLongitude) + 0.000003 * Math.Cos(gcjLongitude * BdPi);
            bdLongitude = z * Math.Cos(theta) + 0.0065;
            bdLatitude = z * Math.Sin(theta) + 0.006;
        }

        /// <summary>
        /// The distance between two positions, in meters when metric, else in feet.
        /// </summary>
        public static double CalcLatLngDistanceInUnit(double latitude1, double longitude1, double latitude2, double longitude2, bool metric)
        {
            var meters = DistanceInMeters(latitude1, longitude1, latitude2, longitude2);
            return metric ? meters : meters * FeetPerMeter;
        }

        public static bool IsNearby(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            return DistanceInMeters(latitude1, longitude1, latitude2, longitude2) < NearbyMeters;
        }

        static double DistanceInMeters(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            var lat1 = latitude1 * Math.PI / 180;
            var lat2 = latitude2 * Math.PI / 180;
            var dLat = lat2 - lat1;
            var dLng = (longitude2 - longitude1) * Math.PI / 180;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * EarthRadiusMeters * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        static bool OutOfChina(double latitude, double longitude)
        {
            return longitude < 72.004 || longitude > 137.8347 || latitude < 0.8293 || latitude > 55.8271;
        }

        static double TransformLatitude(double x, double y)
        {
            var ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        static double TransformLongitude(double x, double y)
        {
            var ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }
}
