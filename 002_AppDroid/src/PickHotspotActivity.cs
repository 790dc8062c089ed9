/*
 * Lets the user pick a nearby hotspot group and returns it to the caller as a content URI.
 * OnCreate stops early while sign-up is still required. Otherwise it shows
 * GroupHotspotsListHtmlProvider in a BenchWebView and feeds position updates from a Geolocator
 * into LocationMonitor.SharedInstance. The provider calls back through the INativeBinding methods
 * to request a position, select a feed, open account management or create a new hotspot. A hotspot
 * created in CreateHotspotActivity comes back through OnActivityResult and is returned through
 * FeedSelected, the same way as a picked one.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Xamarin.Geolocation;

using Core;
using Core.AppModel;
using Core.Html;
using Core.Protocol;
using Core.Screens;
using Core.Nearby;


namespace App.Droid
{
    /// <summary>
    /// Answers ActionPick requests for the hotspot MIME type, so other activities can start it for
    /// a result.
    /// </summary>
    [Activity (Label = "@string/HotspotsNearby", Icon="@drawable/ChatsIcon", Theme="@style/Theme.AppCompat.Light.Translucent.NoTitleBar")]
    [IntentFilter(new String[] { Intent.ActionPick }, 
        Categories = new String[] { Intent.CategoryDefault }, 
        DataMimeType = "vnd.zaldaria/hotspot")]
    public class PickHotspotActivity : BaseHtmlProviderActivity, GroupHotspotsListHtmlProvider.INativeBinding
    {
        // Boolean extra read in OnCreate and passed to the list provider. It defaults to false.
        public const string ExtraIgnoreJoined = "zaldaria.intent.extra.IGNORE_JOINED";
        private const int RequestCreateHotspot = 9;

        BenchWebView _MainView;
        Geolocator _Geolocator;
        public GroupHotspotsListHtmlProvider GroupHotspotsListProvider { get; private set; }

        #region implemented abstract members of BaseHtmlProviderActivity

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            // When sign-up is required nothing else is created, so _Geolocator stays null, and
            // OnDestroy checks for that.
            if(UserSignupRequired())
            {
                return;
            }

            var ignore_joined = Intent.GetBooleanExtra (ExtraIgnoreJoined, false);
            var vm = new GroupHotspotsListHtmlProvider(this, ignore_joined);
            GroupHotspotsListProvider = vm;

            _MainView = new BenchWebView (this)
            {
                Screen = vm,
            };

            RegisterWebView(_MainView);
            SetContentView (_MainView);
            _MainView.SetBackgroundColor (Color.Transparent);

            _Geolocator = this.GetGeolocator();
            _Geolocator.PositionChanged += delegate(object sender, PositionEventArgs args) {
                var location = new Core.Nearby.Location();
                location.Lat = args.Position.Latitude;
                location.Lng = args.Position.Longitude;
                // Each position update is copied into a Core.Nearby.Location and handed to the
                // shared monitor.
                location.Time = args.Position.Timestamp.DateTime;
                LocationMonitor.SharedInstance.DidUpdateLocation(location);
            };
            _Geolocator.StartListening(1000, 10);
        }

        protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestCreateHotspot) {
                if (resultCode == Result.Ok) {
                    // The created hotspot's id is parsed from the result URI and looked up before
                    // it is returned. For example, a URI ending in /42 gives 42.
                    long feedId = ContentUris.ParseId (data.Data);
                    var feed = global::Core.App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (feedId));

                    if (feed != null) {
                        FeedSelected (feed.Id);
                    } else {
                        Toast.MakeText (this, Vernacular.Catalog.GetString ("Error creating hotspot"), ToastLength.Short).Show ();
                    }
                }
            } else {
                // Only results with other request codes reach the base class. A cancelled create
                // leaves this activity open.
                base.OnActivityResult (requestCode, resultCode, data);
            }
        }

        #endregion

        #region PickGroup methods

        // Uses a separate one-shot Geolocator, not _Geolocator, with timeout:6000. The
        // continuation runs on the current synchronization context, which is where the toast and
        // Finish run. A cancelled request ends the activity. Otherwise the fix is stamped with the
        // current local time and pushed to the monitor.
        public void GetPositionAsync()
        {
            var geo = new Geolocator(this) { DesiredAccuracy = 10 };

            ExceptionSupport.DieOnException (geo.GetPositionAsync(timeout:6000).ContinueWith(t => {
                if (t.IsCanceled) {
                    Toast.MakeText(this, Vernacular.Catalog.GetString("Sorry, couldn't get your location."), ToastLength.Short).Show();
                    Finish();

                    return;
                }

                var loc = new Location();
                loc.Time = DateTime.Now;
                loc.Lat = t.Result.Latitude;
                loc.Lng = t.Result.Longitude;
                Core.Nearby.LocationMonitor.SharedInstance.DidUpdateLocation(loc);
            }, TaskScheduler.FromCurrentSynchronizationContext()));
        }

        // The returned content URI carries the hotspot path and the feed's Identifier, not its
        // numeric id. If the feed is missing, the result is Canceled instead.
        public void FeedSelected(long feedId)
        {
            var feed = global::Core.App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed>(feedId));
            if (feed == null) {
                SetResult (Result.Canceled);
                Finish ();
                return;
            }
            var ret = new Intent ();
            var uriB = new Android.Net.Uri.Builder ();
            var uri = uriB.Scheme ("content")
                .Authority ("zaldaria.osm")
                .AppendPath ("hotspot")
                .AppendPath (feed.Identifier)
                .Build ();
            ret.SetData (uri);
            SetResult (Result.Ok, ret);
            Finish ();
        }

        public void LaunchAccountManagement()
        {
            StartActivity(typeof(AccountManagementActivity));
            this.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }
            
        public void StartGroupcast()
        {
            var intent = new Intent (this, typeof(CreateHotspotActivity));
            // The result comes back under RequestCreateHotspot and is handled in OnActivityResult.
            StartActivityForResult (intent, RequestCreateHotspot);
        }

        public void FinishActivity()
        {
            SetResult(Result.Canceled);
            Finish();
        }
        #endregion

        // Listening stops only if OnCreate got past the sign-up check and created the geolocator.
        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            if (_Geolocator != null) {
                _Geolocator.StopListening ();
            }
        }
    }
}
