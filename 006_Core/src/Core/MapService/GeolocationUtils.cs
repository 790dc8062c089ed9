namespace Core.MapService
{
    using System;

    /// <summary>
    /// Coordinate sums for the map services: distance between two points, and the WGS-84 to
    /// GCJ-02 shift that maps of mainland China are drawn in.
    /// </summary>
    public static class GeolocationUtils
    {
        const double EarthRadiusMeters = 6371000.0;
        const double FeetPerMeter = 3.28084;

        /// <summary>
        /// Great-circle (haversine) distance, in meters when metric, otherwise in feet.
        /// </summary>
        public static double CalcLatLngDistanceInUnit(double lat1, double lng1, double lat2, double lng2, bool isMetric)
        {
            double dLat = ToRadians(lat2 - lat1);
            double dLng = ToRadians(lng2 - lng1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            double meters = EarthRadiusMeters * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return isMetric ? meters : meters * FeetPerMeter;
        }

        // Krasovsky 1940 ellipsoid, on which GCJ-02 is defined.
        const double A = 6378245.0;
        const double EE = 0.00669342162296594323;

        /// <summary>
        /// Shifts a GPS (WGS-84) point to GCJ-02. Points outside mainland China's bounding box are
        /// returned unchanged, as the shift applies only there.
        /// </summary>
        public static void ConvertCoordinate_FromWgs84ToGcj02(double wgsLat, double wgsLon, out double gcjLat, out double gcjLon)
        {
            if (wgsLon < 72.004 || wgsLon > 137.8347 || wgsLat < 0.8293 || wgsLat > 55.8271)
            {
                gcjLat = wgsLat;
                gcjLon = wgsLon;
                return;
            }
            double dLat = TransformLat(wgsLon - 105.0, wgsLat - 35.0);
            double dLon = TransformLon(wgsLon - 105.0, wgsLat - 35.0);
            double radLat = ToRadians(wgsLat);
            double magic = Math.Sin(radLat);
            magic = 1 - EE * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            dLat = (dLat * 180.0) / ((A * (1 - EE)) / (magic * sqrtMagic) * Math.PI);
            dLon = (dLon * 180.0) / (A / sqrtMagic * Math.Cos(radLat) * Math.PI);
            gcjLat = wgsLat + dLat;
            gcjLon = wgsLon + dLon;
        }

        static double TransformLat(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        static double TransformLon(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }

        static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
