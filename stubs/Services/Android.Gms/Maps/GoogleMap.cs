// Stand-in for Google Play services' Android.Gms.Maps.GoogleMap and the camera updates and
// location source it takes. A map is only handed out by a MapView, which has none on this
// machine (see MapView.cs); the type keeps what it is told for the code written against it.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Runtime;

namespace Android.Gms.Maps
{
    public sealed class GoogleMap : Java.Lang.Object
    {
        public interface IOnInfoWindowClickListener : IJavaObject
        {
            void OnInfoWindowClick(Marker marker);
        }

        public interface IOnCameraChangeListener : IJavaObject
        {
            void OnCameraChange(CameraPosition position);
        }

        public interface IOnMapLoadedCallback : IJavaObject
        {
            void OnMapLoaded();
        }

        public class MyLocationChangeEventArgs : EventArgs
        {
            public MyLocationChangeEventArgs(Location location)
            {
                Location = location;
            }

            public Location Location { get; private set; }
        }

        readonly List<Marker> _Markers = new List<Marker>();
        readonly List<Circle> _Circles = new List<Circle>();
        ILocationSource _LocationSource;
        IOnCameraChangeListener _CameraChangeListener;
        IOnMapLoadedCallback _MapLoadedCallback;
        IOnInfoWindowClickListener _InfoWindowClickListener;
        int _NextId;

        GoogleMap()
        {
            CameraPosition = new CameraPosition(new LatLng(0, 0), 2);
        }

        public CameraPosition CameraPosition { get; private set; }

        // Raised with each location the location layer shows, while it is enabled.
        public event EventHandler<MyLocationChangeEventArgs> MyLocationChange;

        public bool MyLocationEnabled
        {
            get { return _MyLocationEnabled; }
            set
            {
                if (value == _MyLocationEnabled)
                    return;
                _MyLocationEnabled = value;
                // With no source set, enabling the layer does nothing here, whereas the real map
                // falls back on its own location provider.
                if (_LocationSource == null)
                    return;
                if (value)
                    _LocationSource.Activate(new LocationLayer(this));
                else
                    _LocationSource.Deactivate();
            }
        }

        bool _MyLocationEnabled;

        // The map's location layer, as the location source's listener.
        sealed class LocationLayer : Java.Lang.Object, ILocationSourceOnLocationChangedListener
        {
            readonly GoogleMap _Map;

            public LocationLayer(GoogleMap map)
            {
                _Map = map;
            }

            public void OnLocationChanged(Location location)
            {
                if (!_Map._MyLocationEnabled)
                    return;
                var handler = _Map.MyLocationChange;
                if (handler != null)
                    handler(_Map, new MyLocationChangeEventArgs(location));
            }
        }

        public void SetLocationSource(ILocationSource source)
        {
            if (_LocationSource != null && _MyLocationEnabled)
                _LocationSource.Deactivate();
            _LocationSource = source;
            if (_LocationSource != null && _MyLocationEnabled)
                _LocationSource.Activate(new LocationLayer(this));
        }

        public void SetOnCameraChangeListener(IOnCameraChangeListener listener)
        {
            _CameraChangeListener = listener;
        }

        /// <summary>
        /// The callback is stored but never called. The real map calls it once the map has finished
        /// rendering.
        /// </summary>
        public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback)
        {
            _MapLoadedCallback = callback;
        }

        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener)
        {
            _InfoWindowClickListener = listener;
        }

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.ApplyTo(CameraPosition);
            if (_CameraChangeListener != null)
                _CameraChangeListener.OnCameraChange(CameraPosition);
        }

        /// <summary>
        /// Jumps straight to the new position and reports the change at once. The real map animates
        /// the camera over time.
        /// </summary>
        public void AnimateCamera(CameraUpdate update)
        {
            MoveCamera(update);
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker("m" + _NextId++, options);
            _Markers.Add(marker);
            return marker;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var circle = new Circle(options);
            _Circles.Add(circle);
            return circle;
        }

        public void Clear()
        {
            _Markers.Clear();
            _Circles.Clear();
        }
    }

    public interface ILocationSource : IJavaObject
    {
        void Activate(ILocationSourceOnLocationChangedListener listener);

        void Deactivate();
    }

    // Told of each new location by the location source.
    public interface ILocationSourceOnLocationChangedListener : IJavaObject
    {
        void OnLocationChanged(Location location);
    }

    // A move of the map's camera.
    public sealed class CameraUpdate : Java.Lang.Object
    {
        readonly Func<CameraPosition, CameraPosition> _Apply;

        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
        {
            _Apply = apply;
        }

        internal CameraPosition ApplyTo(CameraPosition position)
        {
            return _Apply(position);
        }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng)
        {
            return new CameraUpdate(p => new CameraPosition(latLng, p.Zoom));
        }

        public static CameraUpdate ZoomTo(float zoom)
        {
            return new CameraUpdate(p => new CameraPosition(p.Target, zoom));
        }

        // Centres the camera on the bounds (padding in pixels is kept for the drawing, which
        // does not happen here).
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
        {
            // The zoom is kept unchanged here. The real update chooses the greatest zoom at which
            // the bounds, less the padding, fit the view.
            return new CameraUpdate(p => new CameraPosition(bounds.Center, p.Zoom));
        }
    }
}
