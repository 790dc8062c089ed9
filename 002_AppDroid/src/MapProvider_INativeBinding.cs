/*
 * Host-side members a map provider relies on: the main container and hotspot list button views, a
 * marker validity check, feed selection, and a prompt to join a hotspot.
 */
using Android.Widget;

namespace App.Droid
{
    public interface MapProvider_INativeBinding
    {
        LinearLayout MainViewContainer { get; }
        TextView HotspotsListButtonTextView { get; }
        bool IsValidHotspotMarker(HotspotClusterActivity.HotspotMarker hotspotMarker, Gartevia.LDNearbyItemContainer feed);
        void FeedSelected(long feedId);
        void PromptJoinHotspot(Gartevia.LDNearbyItemContainer feed, int specifiedIndex = -1);
    }
}
