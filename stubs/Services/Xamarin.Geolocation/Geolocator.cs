// Stand-in for Xamarin.Mobile's Xamarin.Geolocation.Geolocator, the device's location
// service. This machine has no location hardware: a request for the position gets no fix
// (the task is cancelled, as when the timeout passes with none), and listening keeps its
// settings but never raises PositionChanged.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Geolocation
{
    public class Geolocator
    {
        public Geolocator(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            DesiredAccuracy = 100;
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
            tcs.SetCanceled();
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
        }

        public void StopListening()
        {
            IsListening = false;
        }
    }
}
