// Stand-in for Google Play services' Android.Gms.Maps.Model: points, bounds, the camera's
// position, and the markers and circles a map holds, as plain values.
using System;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // As the maps API does: latitude is clamped to [-90, 90], longitude wrapped into
            // [-180, 180).
            Latitude = Math.Max(-90.0, Math.Min(90.0, latitude));
            Longitude = (-180.0 <= longitude && longitude < 180.0) ? longitude : ((longitude - 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        /// <summary>
        /// The corners are taken as given. The maps API throws IllegalArgumentException when the
        /// southern latitude is north of the northern one.
        /// </summary>
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; private set; }

        public LatLng Northeast { get; private set; }

        public LatLng Center
        {
            // Averages both corners plainly. The maps API, for bounds that cross the 180th
            // meridian (southwest longitude east of the northeast one), averages across that
            // meridian instead: for corners at 170 and -170 it gives 180, where this gives 0.
            get { return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2); }
        }

        // Makes the smallest bounds holding every point included (not across the 180th
        // meridian).
        public sealed class Builder : Java.Lang.Object
        {
            double _South = double.PositiveInfinity;
            double _North = double.NegativeInfinity;
            double _West = double.PositiveInfinity;
            double _East = double.NegativeInfinity;

            public Builder Include(LatLng point)
            {
                _South = Math.Min(_South, point.Latitude);
                _North = Math.Max(_North, point.Latitude);
                _West = Math.Min(_West, point.Longitude);
                _East = Math.Max(_East, point.Longitude);
                return this;
            }

            public LatLngBounds Build()
            {
                if (double.IsInfinity(_South))
                    throw new InvalidOperationException("no included points");
                return new LatLngBounds(new LatLng(_South, _West), new LatLng(_North, _East));
            }
        }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; private set; }

        public float Zoom { get; private set; }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title;
        internal string Snippet;

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        readonly MarkerOptions _Options;

        internal Marker(string id, MarkerOptions options)
        {
            Id = id;
            _Options = options;
        }

        public string Id { get; private set; }

        bool _InfoWindowShown;

        public void ShowInfoWindow()
        {
            _InfoWindowShown = true;
        }
    }

    public sealed class CircleOptions : Java.Lang.Object
    {
        internal LatLng Center;
        internal double Radius;
        internal int FillColor;
        internal int StrokeColor;
        internal float StrokeWidth;

        public CircleOptions InvokeCenter(LatLng center)
        {
            Center = center;
            return this;
        }

        public CircleOptions InvokeRadius(double radius)
        {
            Radius = radius;
            return this;
        }

        public CircleOptions InvokeFillColor(int color)
        {
            FillColor = color;
            return this;
        }

        public CircleOptions InvokeStrokeColor(int color)
        {
            StrokeColor = color;
            return this;
        }

        public CircleOptions InvokeStrokeWidth(float width)
        {
            StrokeWidth = width;
            return this;
        }
    }

    public sealed class Circle : Java.Lang.Object
    {
        readonly CircleOptions _Options;

        internal Circle(CircleOptions options)
        {
            _Options = options;
        }
    }
}
