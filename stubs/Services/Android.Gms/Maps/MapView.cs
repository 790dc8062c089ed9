// Stand-in for Google Play services' Android.Gms.Maps.MapView and MapsInitializer. The map is
// drawn by Google Play services, which this machine lacks: the view stays empty and its Map
// is null, as on a device without the services.
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Android.Gms.Maps
{
    public class MapView : FrameLayout
    {
        public MapView(Context context)
            : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public MapView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public GoogleMap Map
        {
            get { return null; }
        }

        // The map's lifecycle, forwarded from the activity or fragment that holds the view.
        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnDestroy()
        {
        }

        public void OnLowMemory()
        {
        }
    }

    public static class MapsInitializer
    {
        // Answers the status Google Play services give: here they are missing.
        public static int Initialize(Context context)
        {
            return Android.Gms.Common.ConnectionResult.ServiceMissing;
        }
    }
}
