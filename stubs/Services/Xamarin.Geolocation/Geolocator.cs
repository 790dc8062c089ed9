// Stand-in for Xamarin.Mobile's Xamarin.Geolocation.Geolocator, the device's location
// service: it asks Android's LocationManager, as the library does. When that has a position (see
// APP_LOCATION), a request gets it and listening raises PositionChanged with it once; else a
// request gets no fix (the task is cancelled, as when the timeout passes with none), and
// listening never raises PositionChanged.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Geolocation
{
    public class Geolocator
    {
        readonly Android.Locations.LocationManager _Manager;

        public Geolocator(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            DesiredAccuracy = 100;
            _Manager = (Android.Locations.LocationManager)context.GetSystemService(Context.LocationService);
        }

        // The device's position now, or none.
        Position Fix()
        {
            var l = _Manager?.GetLastKnownLocation(Android.Locations.LocationManager.GpsProvider);
            return l == null ? null : new Position { Latitude = l.Latitude, Longitude = l.Longitude, Accuracy = l.Accuracy, Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(l.Time) };
        }

        public event EventHandler<PositionEventArgs> PositionChanged;

        // Metres.
        public double DesiredAccuracy { get; set; }

        public bool IsListening { get; private set; }

        // The least time (ms) and distance (m) between two readings asked for while listening.
        int _ListeningMinTime;
        double _ListeningMinDistance;

        public Task<Position> GetPositionAsync(int timeout = Timeout.Infinite, bool includeHeading = false)
        {
            if (timeout <= 0 && timeout != Timeout.Infinite)
                throw new ArgumentOutOfRangeException("timeout", "timeout must be positive or Timeout.Infinite");
            var tcs = new TaskCompletionSource<Position>();
            var fix = Fix();
            if (fix == null)
                tcs.SetCanceled();
            else
                tcs.SetResult(fix);
            return tcs.Task;
        }

        public void StartListening(int minTime, double minDistance, bool includeHeading = false)
        {
            if (minTime < 0)
                throw new ArgumentOutOfRangeException("minTime");
            if (minDistance < 0)
                throw new ArgumentOutOfRangeException("minDistance");
            if (IsListening)
                throw new InvalidOperationException("This Geolocator is already listening");
            _ListeningMinTime = minTime;
            _ListeningMinDistance = minDistance;
            IsListening = true;
            var fix = Fix();
            if (fix != null)
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => { if (IsListening) PositionChanged?.Invoke(this, new PositionEventArgs(fix)); });
        }

        public void StopListening()
        {
            IsListening = false;
        }
    }
}
