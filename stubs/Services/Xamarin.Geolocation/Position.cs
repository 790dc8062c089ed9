// Stand-in for Xamarin.Mobile's Xamarin.Geolocation.Position: one reading of the device's
// location, as the app keeps and passes it on.
using System;

namespace Xamarin.Geolocation
{
    public class Position
    {
        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        // Metres.
        public double Accuracy { get; set; }

        public double AltitudeAccuracy { get; set; }

        // Degrees from true north.
        public double Heading { get; set; }

        // Metres a second.
        public double Speed { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            if (position == null)
                throw new ArgumentNullException("position");
            Position = position;
        }

        public Position Position { get; private set; }
    }
}
