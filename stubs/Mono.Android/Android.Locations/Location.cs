// Stand-in for Android.Locations.Location, LocationManager, Geocoder and Address: where the device
// is and what is there. The stand-in device has no location provider on and no geocoding service.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }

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

        internal LocationManager() { }

        protected LocationManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsProviderEnabled(string provider) => false;

        public IList<string> AllProviders => new List<string> { PassiveProvider };

        public Location GetLastKnownLocation(string provider) => null;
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
