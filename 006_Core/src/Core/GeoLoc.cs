namespace Core
{
    /// <summary>
    /// A point on the map, by latitude and longitude in degrees.
    /// </summary>
    public class GeoLoc
    {
        public GeoLoc(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }
    }
}
