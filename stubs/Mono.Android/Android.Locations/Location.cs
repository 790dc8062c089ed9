// Stand-in for Android.Locations.Location, LocationManager, Geocoder and Address: where the device
// is and what is there. The stand-in device's location providers are on, at the position the
// setting APP_LOCATION gives ("latitude,longitude"), when it is set, else off; there is no geocoding service.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Runtime;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }

        /// <summary>
        /// Bearing and Speed are not copied here, so a copy has both at 0, unlike Android, whose
        /// copy constructor takes every field.
        /// </summary>
        public Location(Location l)
        {
            Provider = l.Provider;
            Latitude = l.Latitude;
            Longitude = l.Longitude;
            Altitude = l.Altitude;
            Accuracy = l.Accuracy;
            Time = l.Time;
        }

        protected Location(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public float Bearing { get; set; }
        public float Speed { get; set; }

        // Milliseconds since 1970 (UTC).
        public long Time { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        // The setting that gives the device's position: "latitude,longitude" in degrees.
        public const string PositionVariable = "APP_LOCATION";

        internal LocationManager() { }

        protected LocationManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // The position the setting gives, or none.
        static double[] Position()
        {
            var parts = (System.Environment.GetEnvironmentVariable(PositionVariable) ?? "").Split(',');
            return parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon) ? new[] { lat, lon } : null;
        }

        /// <summary>
        /// A null provider gives false here, while Android throws IllegalArgumentException.
        /// </summary>
        public bool IsProviderEnabled(string provider) => Position() != null && AllProviders.Contains(provider);

        public IList<string> AllProviders => Position() == null ? new List<string> { PassiveProvider } : new List<string> { GpsProvider, NetworkProvider, PassiveProvider };

        public Location GetLastKnownLocation(string provider)
        {
            var position = Position();
            if (position == null || !AllProviders.Contains(provider))
                return null;
            return new Location(provider) { Latitude = position[0], Longitude = position[1], Accuracy = 10, Time = Java.Lang.JavaSystem.CurrentTimeMillis() };
        }
    }

    public sealed class Geocoder : Java.Lang.Object
    {
        public Geocoder(Context context) { }

        public Geocoder(Context context, Java.Util.Locale locale) { }

        public static bool IsPresent => false;

        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) => new List<Address>();
    }

    public class Address : Java.Lang.Object
    {
        readonly List<string> _Lines = new List<string>();

        public Address(Java.Util.Locale locale) { Locale = locale; }

        protected Address(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Java.Util.Locale Locale { get; }

        public int MaxAddressLineIndex => _Lines.Count - 1;

        public string GetAddressLine(int index) => index >= 0 && index < _Lines.Count ? _Lines[index] : null;

        public void SetAddressLine(int index, string line)
        {
            while (_Lines.Count <= index)
                _Lines.Add(null);
            _Lines[index] = line;
        }
    }
}
