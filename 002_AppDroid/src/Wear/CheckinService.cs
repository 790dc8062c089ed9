/*
 * A background service that lets a wearable trigger a location check-in. While the service is
 * alive, it listens on the local broadcast manager for the wear check-in action. The receiver
 * resolves a feed id from the intent's feed URI, gets a position fix, looks up an address and
 * image for it, and builds a manual location object through Opensocial.Generate. The receiver is
 * registered in OnCreate and unregistered in OnDestroy, so check-ins only arrive while the service
 * exists.
 */
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;

using Core;
using Core.Model;

using Xamarin.Geolocation;

namespace Wear
{

    // This service listens for updates directly from the wear.
    // Wear sends a broadcast to a local receiver that is able
    // to deliver the update.  Note that messages from the Wear
    // could be received even while the app is closed.

    [Service(Enabled = true, Exported = false, Name = "zaldaria.omlet.wear.CheckinService")]
    public class CheckinService : Service
    {
        /// <summary>
        /// This is the only action the local receiver is registered for.
        /// </summary>
        private const string WEAR_ACTION_CHECKIN = "_zaldaria.intent.action.WEAR_CHECKIN";

        /// <summary>
        /// A single receiver instance lives for the whole service, so OnDestroy unregisters the
        /// same object that OnCreate registered.
        /// </summary>
        private MyMessageReceiver _MessageReceiver = new MyMessageReceiver();

        public override void OnCreate ()
        {
            base.OnCreate ();
            LocalBroadcastManager.GetInstance (this).RegisterReceiver (_MessageReceiver, new IntentFilter (WEAR_ACTION_CHECKIN));
        }

        public override void OnDestroy ()
        {
            base.OnDestroy ();
            LocalBroadcastManager.GetInstance (this).UnregisterReceiver (_MessageReceiver);
        }

        public override IBinder OnBind (Intent intent)
        {
            // The SDK just needs us to declare the service but does not use it for binding.
            return null;
        }

        private class MyMessageReceiver : BroadcastReceiver
        {

            /// <summary>
            /// Returns true if either the GPS or the network provider is enabled. An exception from
            /// either check counts that provider as disabled, not as a failure.
            /// </summary>
            private static bool LocationAvailable (Context context)
            {
                LocationManager locationManager = (LocationManager)context.GetSystemService ("location");
                bool gpsEnabled = false, networkEnabled = false;
                try {
                    gpsEnabled = locationManager.IsProviderEnabled ("gps");
                } catch (System.Exception ex) {}

                try {
                    networkEnabled = locationManager.IsProviderEnabled ("network");
                } catch (System.Exception ex) {}

                return gpsEnabled || networkEnabled;
            }

            private static void DoCheckin (Context context, long feedId, string message)
            {
                Log.Debug ("CheckinService", string.Format ("DoCheckin: {0}, {1}", feedId, message));

                // Without an enabled provider the check-in ends here and no position is requested.
                if (!LocationAvailable (context)) {
                    return; 
                }

                var pos = (Position)null;
                var hash = (byte[])null;
                Geolocator locator = new Geolocator(context);
                locator.DesiredAccuracy = 10;
                // The fix is requested with a timeout of 6000 and a desired accuracy of 10.
                var geoTask = locator.GetPositionAsync (timeout: 6000);
                string addressText = string.Empty;
                // OnlyOnRanToCompletion means a timed-out or failed position request skips the
                // check-in entirely.
                ExceptionSupport.DieOnException(geoTask.ContinueWith(async (t) =>
                    {
                        pos = t.Result;

                        var latLong = new LatLong(pos.Latitude, pos.Longitude);
                        // FetchImage may return null. In that case the title stays empty and no
                        // custom image is attached.
                        var pic = await Core.App.Shared.BingStaticImages.FetchImage(latLong);
                        Stream imageStream = null;
                        if (pic != null) {
                            addressText = pic.FormattedAddress;
                            imageStream = pic.ImageStream;
                        }
                        // The location is marked Manual and copies every field from the fix.
                        // Taking Timestamp.DateTime keeps the clock time and drops the offset.
                        var senderObj = new Sendable<ILocationObj>() {
                            RawObj = new ManualLocation (title: addressText,
                                accuracy: pos.Accuracy,
                                provenance: KnownLocationProvenances.Manual,
                                longitude: pos.Longitude,
                                latitude: pos.Latitude,
                                altitude: pos.Altitude,
                                speed: pos.Speed,
                                timeStamp: pos.Timestamp.DateTime),
                            CustomImageStream = imageStream,
                        };
                        // Generate is given a one-element array, and its first result is taken.
                        var newLocation = Core.App.Shared.Opensocial.Generate(new[] { senderObj })[0];
                    }, TaskContinuationOptions.OnlyOnRanToCompletion));
            }

            public override void OnReceive (Context context, Intent intent)
            {
                Uri feedUri = (Uri)intent.GetParcelableExtra ("zaldaria.intent.extra.FEED_URI");
                string message = intent.GetStringExtra ("message");
                Log.Debug ("CheckinService", string.Format ("OnReceive: {0}, {1}", feedUri, message));
                // Intents without a feed URI are ignored.
                if (feedUri == null) {
                    return;
                }
                long feedId = -1;
                // A numeric last segment is used as the id directly; any other segment is treated
                // as a storage key and looked up under the storage lock. For example, …/42 gives
                // 42, while …/abc looks up the Feed with key "abc".
                try {
                    feedId = long.Parse (feedUri.LastPathSegment);
                } catch (System.Exception ex) {
                    var feed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(feedUri.LastPathSegment));
                    if (feed != null)
                        feedId = feed.Id;
                }
                // -1 means neither parsing nor the lookup found a feed, so no check-in is
                // attempted.
                if (feedId == -1) {
                    return;
                }

                DoCheckin (context, feedId, message);
            }
        }
    }
}
