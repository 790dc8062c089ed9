using System;
using System.Linq;
using System.Runtime.Serialization;
using Core.Html;
using Core.MapService;
using Core.Nearby;
using Gartevia;

namespace Core.Screens
{
    /// <summary>
    /// The nearby chats on Baidu's web map (the page "BaiduWebMap"). The page tells when its map
    /// is ready (MapInitialized, then MapInitializedHandler); the app sends the user's position
    /// and the chats gathered into markers (UpdateLocation), both moved onto Baidu's BD-09 grid;
    /// a tapped marker comes back to the context as OnNearbyMarkerClick.
    /// </summary>
    public class BaiduWebMapHtmlProvider : SimpleHtmlProvider<BaiduWebMapHtmlProvider.INativeBinding>
    {
        public interface INativeBinding : IContextProvider
        {
        }

        public interface IBaiduWebMapContext
        {
            void OnNearbyMarkerClick(HotspotMarker hotspotMarker);
        }

        /// <summary>
        /// One marker on the map: the chats it stands for and their centre (WGS-84).
        /// </summary>
        public class HotspotMarker
        {
            public LDNearbyItemContainer[] Feeds;
            public double Latitude;
            public double Longitude;
        }

        /// <summary>
        /// What the page is sent: the centre and the markers on the map's grid, a marker being
        /// answered back by its index.
        /// </summary>
        [DataContract]
        class MapUpdate
        {
            [DataMember]
            public double Latitude;
            [DataMember]
            public double Longitude;
            [DataMember]
            public MapPoint[] Markers;
        }

        [DataContract]
        class MapPoint
        {
            [DataMember]
            public double Latitude;
            [DataMember]
            public double Longitude;
            [DataMember]
            public int Count;
        }

        readonly IBaiduWebMapContext _Context;
        HotspotMarker[] _Markers = new HotspotMarker[0];

        public BaiduWebMapHtmlProvider(INativeBinding binding, IBaiduWebMapContext context)
            : base("BaiduWebMap")
        {
            Binding = new PlatformBinding<INativeBinding>(binding);
            _Context = context;
        }

        public override PlatformBinding<INativeBinding> Binding { get; set; }

        public event EventHandler MapInitializedHandler;

        public bool MapInitialized { get; private set; }

        public override void WillShow()
        {
        }

        public override void WillHide()
        {
        }

        public void UpdateLocation(Location center, HotspotMarker[] markers)
        {
            _Markers = markers;
            var update = new MapUpdate();
            ToBaidu(center.Lat, center.Lng, out update.Latitude, out update.Longitude);
            update.Markers = markers.Select(m => {
                var point = new MapPoint { Count = m.Feeds.Length };
                ToBaidu(m.Latitude, m.Longitude, out point.Latitude, out point.Longitude);
                return point;
            }).ToArray();
            ToUi(this, "UpdateLocation", update);
        }

        [DdxBridged]
        protected void MapLoaded()
        {
            MapInitialized = true;
            var handler = MapInitializedHandler;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        [DdxBridged]
        protected void MarkerClicked(int index)
        {
            var markers = _Markers;
            if (index < 0 || index >= markers.Length)
                return;
            Binding.Dispatch(binding => _Context.OnNearbyMarkerClick(markers[index]));
        }

        static void ToBaidu(double latitude, double longitude, out double bdLatitude, out double bdLongitude)
        {
            GeolocationUtils.ConvertCoordinate_FromWgs84ToBd09ll(latitude, longitude, out bdLatitude, out bdLongitude);
        }
    }
}
