/*
 * Map operations a feed list activity can call: turning the map on and off, forwarding map view
 * lifecycle calls, and refreshing nearby feeds.
 */
using System.Collections.Generic;
using Android.Widget;

namespace App.Droid
{
    internal interface FeedListActivity_IMapProvider
    {
        void DeactivateMap();
        void ActivateMap();
        void MapView_OnDestroy();
        void MapView_OnLowMemory();
        void MapView_OnPause();
        void MapView_OnResume();
        void UpdateNearbyFeeds(List<Gartevia.LDNearbyItemContainer> nearbyFeeds);
    }
}
