// Stand-in for Google Play services' Android.Gms.Maps.GoogleMap and the camera updates and
// location source it takes. A map is only handed out by a MapView, which has none on this
// machine (see MapView.cs); the type keeps what it is told for the code written against it.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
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

        public bool MyLocationEnabled { get; set; }

        public void SetLocationSource(ILocationSource source)
        {
            _LocationSource = source;
        }

        public void SetOnCameraChangeListener(IOnCameraChangeListener listener)
        {
            _CameraChangeListener = listener;
        }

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
            return new CameraUpdate(p => new CameraPosition(bounds.Center, p.Zoom));
        }
    }
}
