/*
 * Places nearby chat feeds on an embedded map inside the feed list screen and keeps the map
 * following the device position. A static factory picks a concrete provider by map service, and
 * the host drives it through ActivateMap, DeactivateMap, UpdateNearbyFeeds and the MapView
 * lifecycle hooks. Both providers group feeds into clusters, use the cluster's mean position, and
 * open a detail activity on click. The Google provider also acts as the map's location source: it
 * feeds Geolocator positions, converted to GCJ-02, to the map, and it recenters on each new fix
 * unless the user has panned away. LocationMonitor is shared state that both providers update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Core.MapService;
using Core.Screens;
using Xamarin.Geolocation;
using Android.Locations;
using Android.Gms.Maps;
using Android.Gms.Common;
using Android.Gms.Maps.Model;
using Core;
using Core.Nearby;
using Core.Html;
using Java.Lang;
using Core.Model;

namespace App.Droid
{
	public partial class FeedListActivity
	{
		/// <summary>
		/// Derives from Java.Lang.Object so that subclasses can implement Java listener interfaces
		/// such as the GoogleMap callbacks.
		/// </summary>
		public abstract class FeedListActivity_MapProvider : Java.Lang.Object, FeedListActivity_IMapProvider
		{
			#region c'tors

			public FeedListActivity_MapProvider (MapServiceProvider  provider, Activity activity, MapProvider_INativeBinding mapProvider_INativeBinding)
			{
				MapServiceProvider = provider;
				_Activity = activity;
				_MapProvider_INativeBinding = mapProvider_INativeBinding;
			}

			#endregion

			#region properties

			public MapServiceProvider  MapServiceProvider { get; protected set; }
			public Activity _Activity { get; protected set; }
			public MapProvider_INativeBinding _MapProvider_INativeBinding { get; protected set; }


			#endregion

			#region abstract methods

			/// <summary>
			/// Subclasses decide how to show, hide and populate the map, and what counts as loaded.
			/// </summary>
			public abstract void DeactivateMap();
			public abstract void ActivateMap();
			public abstract void UpdateNearbyFeeds (List<Gartevia.LDNearbyItemContainer> nearbyFeeds);

			public abstract bool IsLoaded{ get; }
			#endregion

			#region methods

			/// <summary>
			/// No-op defaults. Subclasses forward these to their native map view when it exists.
			/// </summary>
			public virtual void MapView_OnDestroy(){}
			public virtual void MapView_OnLowMemory(){}
			public virtual void MapView_OnPause(){}
			public virtual void MapView_OnResume(){}


			#endregion

			#region static methods

			/// <summary>
			/// Only Google gets an instance here. Any other provider value, BaiduWeb included,
			/// returns null, so callers must handle a null provider.
			/// </summary>
			public static FeedListActivity_MapProvider Create (MapServiceProvider  provider, Activity activity, MapProvider_INativeBinding mapProvider_INativeBinding)
			{
				switch (provider) {
				case MapServiceProvider.Google:
					return new FeedListActivity_MapProvider_Google (activity, mapProvider_INativeBinding);
				default:
					return null;
				}
			}

			#endregion
		}

		/// <summary>
		/// Lazily builds a CustomMapView, initializes it once, and serves as its camera, info
		/// window, load and location source listener.
		/// </summary>
		public class FeedListActivity_MapProvider_Google
		: FeedListActivity_MapProvider
		, GoogleMap.IOnInfoWindowClickListener
		, GoogleMap.IOnCameraChangeListener
		, GoogleMap.IOnMapLoadedCallback
		, Android.Gms.Maps.ILocationSource
		{
			#region c'tors

			public FeedListActivity_MapProvider_Google(Activity activity, MapProvider_INativeBinding mapProvider_INativeBinding)
				: base(MapServiceProvider.Google, activity, mapProvider_INativeBinding)
			{

			}

			#endregion
			#region private variables


			/// <summary>
			/// Half the side of the default view square and also the radius of the drawn circle, in
			/// meters.
			/// </summary>
			private static readonly double _DefaultRadius = 3000;
			private CustomMapView _MapView;
			private bool _MapInitialized;
			/// <summary>
			/// True once the camera has moved away from the last known location. It stops automatic
			/// recentering.
			/// </summary>
			private bool _MapMoved;
			/// <summary>
			/// Stays false until the map reports its first own location. Until then camera changes
			/// are ignored.
			/// </summary>
			private bool _FirstLocationFound;
			/// <summary>
			/// Marks that the next camera change comes from a programmatic move, so it is not taken
			/// as a user pan.
			/// </summary>
			private bool _NewLocationFound;
			/// <summary>
			/// Already in GCJ-02 map coordinates. It is the centre of the radius circle.
			/// </summary>
			private LatLng _CurrentLatLng;
			/// <summary>
			/// Maps each marker id to its cluster so an info window click can find the feeds. It is
			/// rebuilt on every update.
			/// </summary>
			private Dictionary<string,HotspotClusterActivity.HotspotMarker> _NearbyFeedMarkers = new Dictionary<string, HotspotClusterActivity.HotspotMarker>();
			/// <summary>
			/// Set by the map through Activate and cleared by Deactivate. While it is null,
			/// positions are not pushed to the map.
			/// </summary>
			private ILocationSourceOnLocationChangedListener _LocationChangedListener;

			private Geolocator _Geolocator;
			private bool _LoadedMap;

			#endregion
			#region override methods

			/// <summary>
			/// Hides and shrinks the view even before initialization. The location teardown only
			/// runs once the map has been initialized.
			/// </summary>
			public override void DeactivateMap()
			{
				if (!_LoadedMap)
					return;

				_MapView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0,0);
				_MapView.Visibility = Android.Views.ViewStates.Gone;
				if (!_MapInitialized)
					return;

				_Geolocator.StopListening();
				_MapView.Map.SetLocationSource(null);
				_MapView.Map.MyLocationChange -= MapOnMyLocationChange;
				_MapView.Map.MyLocationEnabled = false;

				//disable monitoring
				LocationMonitor.SharedInstance.NoLongerMonitoring();


				// Pauses the native view. A later ActivateMap resumes it.
				_MapView.OnPause();
			}

			public override bool IsLoaded {
				get
				{
					// Both flags are required, because a missing Play Services install leaves the
					// view loaded but not initialized.
					return _LoadedMap && _MapInitialized;
				}
			}

			/// <summary>
			/// Adds the view hidden, with weight 1 and zero height, so it takes its share of the
			/// container only once shown.
			/// </summary>
			private void LoadMap()
			{
				_MapView = new CustomMapView(_Activity);
				_MapView.SetBackgroundColor(Android.Graphics.Color.Transparent);
				_MapView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, 0, 1F);
				_MapView.Visibility = Android.Views.ViewStates.Gone;

				_MapProvider_INativeBinding.MainViewContainer.AddView(_MapView);
				_LoadedMap = true;
			}

			/// <summary>
			/// Builds a square 2 × 3000 m wide around the centre, so that fitting the camera to it
			/// shows about a 3 km radius.
			/// </summary>
			private static LatLngBounds LatLngBoundsForDefaultZoom(LatLng center)
			{
				var builder = new LatLngBounds.Builder ();

				var topRight = MoveTo (center, _DefaultRadius, _DefaultRadius);
				var bottomLeft = MoveTo (center, -_DefaultRadius, -_DefaultRadius);

				builder.Include (topRight);
				builder.Include (bottomLeft);
				return builder.Build ();
			}

			/// <summary>
			/// Offsets a point by metres north and east using a flat-earth approximation, which is
			/// accurate for short distances.
			/// </summary>
			private static LatLng MoveTo(LatLng startLL, double toNorth, double toEast)
			{
				var lonToEast = MeterToLongitude (toEast, startLL.Latitude);
				var latToNorth = MeterToLatitude (toNorth);

				return new LatLng (startLL.Latitude + latToNorth, startLL.Longitude + lonToEast);
			}

			/// <summary>
			/// The circle of latitude shrinks by cos(latitude). At 60°, 3000 m gives 3000 / (0.5 ×
			/// 6366198) ≈ 0.000942 rad, which is about 0.054°. The result grows without bound near
			/// the poles.
			/// </summary>
			private static double MeterToLongitude(double meterToEast, double latitude)
			{
				var latArc = latitude.ToRadians ();
				var radius = System.Math.Cos (latArc) * EARTHRADIUS;
				var rad = meterToEast / radius;
				return rad.ToDegrees ();
			}

			/// <summary>
			/// For example, 3000 / 6366198 ≈ 0.000471 rad, which is about 0.027° of latitude.
			/// </summary>
			private static double MeterToLatitude(double meterToNorth)
			{
				var rad = meterToNorth / EARTHRADIUS;
				return rad.ToDegrees ();
			}

			/// <summary>
			/// A mean Earth radius in metres, shared by both conversions.
			/// </summary>
			private static double EARTHRADIUS = 6366198.0;

			/// <summary>
			/// Shows the map full size. On the first successful call it initializes the map, the
			/// camera, the camera listener and the Geolocator, then resumes the view and attaches
			/// the per-activation listeners.
			/// </summary>
			public override void ActivateMap()
			{
				if (!_LoadedMap)
					LoadMap();
				
				_MapView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent,Android.Views.ViewGroup.LayoutParams.MatchParent);
				_MapView.Visibility = Android.Views.ViewStates.Visible;

				if (!_MapInitialized) {
					try {
						MapsInitializer.Initialize (_Activity);
						_MapView.OnCreate (null);
						// A fixed starting camera at zoom 0 until OnMapLoaded or the first
						// location fix moves it.
						var startLL = new LatLng(37.47d, -122.12d);

						// The programmatic move that follows must not count as a user pan.
						_NewLocationFound = true;
						_FirstLocationFound = false;
						_MapView.Map.MoveCamera(CameraUpdateFactory.NewLatLng(startLL));
						_MapView.Map.AnimateCamera(CameraUpdateFactory.ZoomTo(0));


						_MapView.Map.SetOnCameraChangeListener(this);

						_Geolocator = new Geolocator(_Activity);
						_Geolocator.PositionChanged += _Geolocator_PositionChanged;


						_MapInitialized = true;
					} catch (GooglePlayServicesNotAvailableException){
						return;
					}

				}
				_MapView.OnResume();

				_MapMoved = false;
				if (_MapView.Map != null) {
					_MapView.Map.SetOnMapLoadedCallback (this);
					// Makes the map call Activate and Deactivate here, so the blue dot comes from
					// the Geolocator positions.
					_MapView.Map.SetLocationSource (this);

					_MapView.Map.MyLocationChange += MapOnMyLocationChange;
					_MapView.Map.MyLocationEnabled = true;


					_MapView.Map.SetOnInfoWindowClickListener(this);
				}


			}

			/// <summary>
			/// Once the map has loaded, jumps to the last known location, if any. It republishes
			/// that location to the monitor and draws the 3 km view when the view has a size.
			/// </summary>
			void GoogleMap.IOnMapLoadedCallback.OnMapLoaded ()
			{
				if (LocationMonitor.SharedInstance.PreviousLocation != null) {
					LocationMonitor.SharedInstance.DidUpdateLocation (LocationMonitor.SharedInstance.PreviousLocation);
					var center = LocationMonitor.SharedInstance.PreviousLocation;
					LatLng startLL = DroidGeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02LatLng(center.Lat,center.Lng);

					_NewLocationFound = true;
					_FirstLocationFound = false;
					_MapView.Map.MoveCamera (CameraUpdateFactory.NewLatLng (startLL));

					// NewLatLngBounds with padding needs a laid-out view. A zero size would make
					// that call fail, so only the plain move is done then.
					if (_MapView.Width != 0 && _MapView.Height != 0)
						_MapView.Map.AnimateCamera (CameraUpdateFactory.NewLatLngBounds (LatLngBoundsForDefaultZoom (startLL), 0));

					_CurrentLatLng = startLL;
				}
			}



			/// <summary>
			/// Publishes each raw WGS84 fix to LocationMonitor, then passes a GCJ-02 copy to the
			/// map's listener when one is attached.
			/// </summary>
			private void _Geolocator_PositionChanged(object sender, PositionEventArgs e)
			{
				var l = new Core.Nearby.Location(){Time = e.Position.Timestamp.DateTime,Lat= e.Position.Latitude,Lng=e.Position.Longitude};
				LocationMonitor.SharedInstance.DidUpdateLocation (l);


				if (_LocationChangedListener == null)
					return;

				double longitude,latitude;
				// The map draws in GCJ-02, so positions are converted before the map sees them.
				GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02 (e.Position.Latitude, e.Position.Longitude, out latitude, out longitude);

				var ll = new Android.Locations.Location (string.Empty);
				ll.Latitude = latitude;
				ll.Longitude = longitude;
				// Android Location.Time is milliseconds since the Unix epoch, so the offset is
				// measured from 1970-01-01 UTC.
				var dt = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				ll.Time = (long)e.Position.Timestamp.Subtract (new DateTimeOffset (dt)).TotalMilliseconds;
				_LocationChangedListener.OnLocationChanged (ll);
			}


			/// <summary>
			/// Redraws everything in one DispatchAdapter invocation: the list button count, the
			/// radius circle, and one marker for each cluster of feeds with coordinates.
			/// </summary>
			public override void UpdateNearbyFeeds(List<Gartevia.LDNearbyItemContainer> nearbyFeeds)
			{

				new DispatchAdapter().Invoke(()=>{

					// Old marker ids become invalid once the map is cleared below.
					_NearbyFeedMarkers.Clear();
							if (_MapProvider_INativeBinding.HotspotsListButtonTextView != null) {
								// The count covers every feed, including those skipped later for
								// having no coordinates.
								if (nearbyFeeds == null || nearbyFeeds.Count == 0)
									(_MapProvider_INativeBinding.HotspotsListButtonTextView).Visibility = Android.Views.ViewStates.Invisible;
								else {
									(_MapProvider_INativeBinding.HotspotsListButtonTextView).Visibility = Android.Views.ViewStates.Visible;
									(_MapProvider_INativeBinding.HotspotsListButtonTextView).Text = string.Empty + nearbyFeeds.Count;
								}
							}

					GoogleMap googleMap = null;
					// When Play Services is missing, only the button is updated.
					if (GooglePlayServicesUtil.IsGooglePlayServicesAvailable (_Activity) == ConnectionResult.Success)
						googleMap = _MapView.Map;
					if (googleMap != null) {

						// Removes the previous circle and markers, which is why the circle is
						// added again afterwards.
						googleMap.Clear ();
						if (_CurrentLatLng != null) {
							var circleOptions = new CircleOptions ();
							circleOptions.InvokeCenter (_CurrentLatLng)
								.InvokeRadius (_DefaultRadius).InvokeFillColor (Android.Graphics.Color.ParseColor ("#332eacd4"))
								.InvokeStrokeColor (Android.Graphics.Color.ParseColor ("#cc2eacd4"))
								.InvokeStrokeWidth (8);

							var circle = googleMap.AddCircle (circleOptions);

						}

						List<HotspotClusterActivity.HotspotMarker> clusteredItems = new List<HotspotClusterActivity.HotspotMarker> ();

						// With null feeds, only the circle remains drawn.
						if (nearbyFeeds == null)
							return;


						foreach (var nearbyItemContainer in nearbyFeeds) {
							// (0,0) is treated as "no position".
							if (nearbyItemContainer.FeedMetadata.Latitude == 0 && nearbyItemContainer.FeedMetadata.Longitude == 0)
								continue;

							HotspotClusterActivity.HotspotMarker existingHotspotMarker = null;
							// Greedy clustering: a feed joins the first existing cluster that the
							// binding accepts, otherwise it starts a new one. The result depends
							// on input order.
							for (int i = 0; i < clusteredItems.Count; i++) {
								if (_MapProvider_INativeBinding.IsValidHotspotMarker (clusteredItems [i], nearbyItemContainer)) {
									existingHotspotMarker = clusteredItems [i];

									clusteredItems [i].Add (nearbyItemContainer);
									//calculate the center most item in the cluster
									double lat = 0;
									double lng = 0;
									foreach (var nic in existingHotspotMarker) {
										lat += nic.FeedMetadata.Latitude;
										lng += nic.FeedMetadata.Longitude;
									}
									// The cluster position is the mean of its members. Feeds at
									// (10,20) and (12,22) give (11,21).
									clusteredItems [i].Lat = lat / existingHotspotMarker.Count;
									clusteredItems [i].Lng = lng / existingHotspotMarker.Count;
									break;
								}
							}

							if (existingHotspotMarker == null) {
								existingHotspotMarker = new HotspotClusterActivity.HotspotMarker ();
								existingHotspotMarker.Add (nearbyItemContainer);

								existingHotspotMarker.Lat = nearbyItemContainer.FeedMetadata.Latitude;
								existingHotspotMarker.Lng = nearbyItemContainer.FeedMetadata.Longitude;

								clusteredItems.Add (existingHotspotMarker);
							}

						}

						foreach (HotspotClusterActivity.HotspotMarker hotspotMarker in clusteredItems) {
							System.Console.WriteLine ("hotspot: new marker");
							if (hotspotMarker.Count == 0) {
								System.Console.WriteLine ("hotspot: marker has 0");
								continue;
							}
							// A single feed uses its own position and name as the marker title.
							if (hotspotMarker.Count == 1) {
								System.Console.WriteLine ("hotspot: marker has 1");

								var nearbyItemContainer = hotspotMarker [0];
								var snippet = Vernacular.Catalog.GetString ("Tap to view");

								var ll = DroidGeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02LatLng (nearbyItemContainer.FeedMetadata.Latitude, nearbyItemContainer.FeedMetadata.Longitude);

								MarkerOptions markerOptions = new MarkerOptions ().SetSnippet (snippet).SetPosition (ll).SetTitle (nearbyItemContainer.FeedMetadata.FeedName);
								var newMarker = googleMap.AddMarker (markerOptions);
								// Keyed by marker id so OnInfoWindowClick can get the cluster
								// back.
								_NearbyFeedMarkers [newMarker.Id] = hotspotMarker;
								newMarker.ShowInfoWindow ();


							} else {
								// Several feeds are shown at the cluster mean, with the formatted
								// count as the title.
								System.Console.WriteLine ("hotspot: marker has multiple");
								string val = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("{0} Chats", "https://assets.example/translation/2014_June_V1/FeedListActivity_MapProvider_Google_255.jpg"), hotspotMarker.Count);

								var snippet = Vernacular.Catalog.GetString ("Tap to view", "https://assets.example/translation/2014_June_V1/FeedListActivity_MapProvider_Google_255.jpg");
								var ll = DroidGeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02LatLng (hotspotMarker.Lat, hotspotMarker.Lng);

								MarkerOptions markerOptions = new MarkerOptions ().SetSnippet (snippet).SetPosition (ll).SetTitle (val);
								var newMarker = googleMap.AddMarker (markerOptions);
								_NearbyFeedMarkers [newMarker.Id] = hotspotMarker;
								newMarker.ShowInfoWindow ();
							}

						}
					}
					} 
				);
			}

			/// <summary>
			/// Forwarded only after initialization, because _MapView or its OnCreate may not exist
			/// before that.
			/// </summary>
			public override void MapView_OnDestroy()
			{
				if (_MapInitialized)
					_MapView.OnDestroy();
				base.MapView_OnDestroy();
			}

			public override void MapView_OnLowMemory()
			{
				if (_MapInitialized)
					_MapView.OnLowMemory();
				base.MapView_OnLowMemory();
			}

			public override void MapView_OnPause()
			{
				if (_MapInitialized)
					_MapView.OnPause();
				base.MapView_OnPause();
			}

			public override void MapView_OnResume()
			{
				if (_MapInitialized)
					_MapView.OnResume();
				base.MapView_OnResume();
			}

			#endregion

			#region GMap Listener

			/// <summary>
			/// Tracks whether the user has panned away. The first change after a programmatic move
			/// resets the flag. Later changes count as a pan unless the camera target equals the
			/// converted last known location exactly.
			/// </summary>
			public void OnCameraChange(CameraPosition position) {

				if (!_FirstLocationFound)
					return;

				if (_NewLocationFound) {
					_NewLocationFound = false;
					_MapMoved = false;
				} else {
					var currLL = GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(Core.Nearby.LocationMonitor.SharedInstance.PreviousLocation);
					if (_MapView.Map.CameraPosition.Target.Latitude == currLL.Lat && _MapView.Map.CameraPosition.Target.Longitude == currLL.Lng) {
						_MapMoved = false;
					}else {
						_MapMoved = true;
					}
				}

			}

			/// <summary>
			/// One feed opens it directly if it is stored, not expired and writable, and prompts to
			/// join otherwise. A cluster opens HotspotClusterActivity with the cluster serialized
			/// as JSON.
			/// </summary>
			public void OnInfoWindowClick (Marker marker) {
				Core.Logger.WriteLine ("nearby clicked on marker id: " + marker.Id);
				var hotspot = _NearbyFeedMarkers [marker.Id];
				if (hotspot.Count == 1)
				{
					var feed = hotspot [0];
					Core.Logger.WriteLine ("nearby feed: " + feed.FeedMetadata.FeedName);
					var objFeed = Core.App.Shared.Storage.Locked(sc=>sc.GetObjectByKey<Core.Model.Feed>(feed.Feed.Encoded));
					if (objFeed != null && !objFeed.Expired && objFeed.HasWriteAccess)
					{
						_MapProvider_INativeBinding.FeedSelected(objFeed.Id);
					}else
					{
						_MapProvider_INativeBinding.PromptJoinHotspot(feed,-1);
                    }
				} else {
					var intent = new Intent(_Activity, typeof(HotspotClusterActivity));
					intent.PutExtra (HotspotClusterActivity.PARAMETER_HOTSPOTMARKER, Core.JsonUtils.SerializeObject (hotspot));
					_Activity.StartActivity (intent);
				}
			}
			/// <summary>
			/// Each map location fix recenters to the 3 km view unless the user has panned. It also
			/// arms both flags so that OnCameraChange starts tracking.
			/// </summary>
			private void MapOnMyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs args) {
				var googleMap = (GoogleMap) sender;

				var myLatLng = new LatLng (args.Location.Latitude, args.Location.Longitude);

				//we need to update our current location to move the map
				_NewLocationFound = true;
				_FirstLocationFound = true;

				if (!_MapMoved) { //if the user has moved the map, don't center
					// The bounds animation needs a laid-out view, so a zero size skips the
					// recentering and keeps the old _CurrentLatLng.
					if (_MapView.Height == 0 || _MapView.Width == 0)
						return;

					googleMap.AnimateCamera (CameraUpdateFactory.NewLatLngBounds (LatLngBoundsForDefaultZoom (myLatLng), 0));
					_CurrentLatLng = myLatLng;
				}
			}



			/// <summary>
			/// Called by the map after SetLocationSource(this). It starts Geolocator updates with a
			/// minimum time of 0 and a minimum distance of 10.
			/// </summary>
			public void Activate(ILocationSourceOnLocationChangedListener p0)
			{
				_LocationChangedListener = p0;
				_Geolocator.StartListening(0,10);
			}

			public void Deactivate()
			{
				_LocationChangedListener = null;
				_Geolocator.StopListening();
			}
			#endregion



		}

		/// <summary>
		/// Shows the map in a web view driven by BaiduWebMapHtmlProvider. Cluster data is handed to
		/// the HTML side together with the last known location.
		/// </summary>
		public class FeedListActivity_MapProvider_BaiduWeb
		: FeedListActivity_MapProvider
		, Core.Screens.BaiduWebMapHtmlProvider.INativeBinding
		, Core.Screens.BaiduWebMapHtmlProvider.IBaiduWebMapContext
		{
			#region c'tors

			public FeedListActivity_MapProvider_BaiduWeb(Activity activity, MapProvider_INativeBinding mapProvider_INativeBinding)
				: base(MapServiceProvider.BaiduWeb,activity, mapProvider_INativeBinding)
			{
				_MapProvider = new BaiduWebMapHtmlProvider (this,this);
				_MapView = Core.Html.BenchWebView.Create(activity);
				_MapView.Screen = _MapProvider;
				// From Honeycomb on, the web view is forced to software rendering.
				if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
				{
					_MapView.View.SetLayerType (Android.Views.LayerType.Software,null);
				}
				// Starts loading the page at construction, so it can initialize before the view is
				// shown.
				_MapView.Screen.PreLoad();

				_MapProvider.MapInitializedHandler+= OnMapInitialized;
			}

			#endregion

			#region private variables

			private BenchWebView _MapView;
			private BaiduWebMapHtmlProvider _MapProvider;
			private bool _LoadedMap;
			/// <summary>
			/// Shows whether a feed update has reached the initialized map, so OnMapInitialized
			/// knows whether to replay the stored list.
			/// </summary>
			private bool _UpdatedNearbyFeeds;
			/// <summary>
			/// The latest list, kept for replay when the map finishes initializing.
			/// </summary>
			private List<Gartevia.LDNearbyItemContainer> _previousNearbyFeeds;

			#endregion

			#region private methods

			private void LoadMap()
			{
				_MapView.View.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, 0, 1F);

				_MapProvider_INativeBinding.MainViewContainer.AddView(_MapView.View);
				_LoadedMap = true;
			}

			#endregion

			#region Override methods

			/// <summary>
			/// Hides the view, stops location monitoring, and unsubscribes from map initialization.
			/// </summary>
			public override void DeactivateMap()
			{
				if (!_LoadedMap)
					return;

				_MapView.View.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0,0);
				_MapView.View.Visibility = Android.Views.ViewStates.Gone;

				//disable monitoring
				Core.Nearby.LocationMonitor.SharedInstance.NoLongerMonitoring();

				_MapProvider.MapInitializedHandler-= OnMapInitialized;
			}

			/// <summary>
			/// Resubscribes on every call, attaches the view on the first call, and republishes the
			/// last location so listeners refresh the map.
			/// </summary>
			public override void ActivateMap()
			{
				_MapProvider.MapInitializedHandler+= OnMapInitialized;
				if (!_LoadedMap)
					LoadMap();

				_MapView.View.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, 0, 1F);
				_MapView.View.Visibility = Android.Views.ViewStates.Visible;

				if (_MapView != null && Core.Nearby.LocationMonitor.SharedInstance.PreviousLocation != null) {
					Core.Nearby.LocationMonitor.SharedInstance.DidUpdateLocation (Core.Nearby.LocationMonitor.SharedInstance.PreviousLocation);;
				}
			}



			public override void MapView_OnDestroy()
			{
				base.MapView_OnDestroy();
			}

			public override void MapView_OnLowMemory()
			{
				base.MapView_OnLowMemory();
			}

			public override void MapView_OnPause()
			{
				base.MapView_OnPause();
			}

			public override void MapView_OnResume()
			{
				base.MapView_OnResume();
			}

			/// <summary>
			/// Replays the stored feed list when UpdateNearbyFeeds was called before the HTML map
			/// was ready.
			/// </summary>
			private void OnMapInitialized(object sender, System.EventArgs e)
			{
				//invoke the update nearby feeds if the map was initalized after the call to update feeds
				if (!_UpdatedNearbyFeeds) {
					UpdateNearbyFeeds (_previousNearbyFeeds);
				}
			}

			/// <summary>
			/// Stores the list first, so an early call before initialization is replayed by
			/// OnMapInitialized.
			/// </summary>
			public override void UpdateNearbyFeeds(List<Gartevia.LDNearbyItemContainer> nearbyFeeds)
			{
				_previousNearbyFeeds = nearbyFeeds;
				if (!_MapProvider.MapInitialized)
					return;

				_UpdatedNearbyFeeds = true;

				List<Core.Screens.BaiduWebMapHtmlProvider.HotspotMarker> clusteredItems = new List<Core.Screens.BaiduWebMapHtmlProvider.HotspotMarker>();
				if (nearbyFeeds != null)
				{
					foreach (var nearbyItemContainer in nearbyFeeds)
					{
						if (nearbyItemContainer.FeedMetadata.Latitude == 0 && nearbyItemContainer.FeedMetadata.Longitude  == 0)
							continue;

						Core.Screens.BaiduWebMapHtmlProvider.HotspotMarker existingHotspotMarker = null;
						for (int i=0;i<clusteredItems.Count;i++)
						{
							// Wraps the Baidu cluster in the Android marker type, because
							// IsValidHotspotMarker only accepts that type.
							var hsm = new HotspotClusterActivity.HotspotMarker()
							{
								Lat = clusteredItems[i].Latitude,
								Lng = clusteredItems[i].Longitude
							};
							hsm.AddRange(clusteredItems[i].Feeds);

							if (_MapProvider_INativeBinding.IsValidHotspotMarker(hsm,nearbyItemContainer))
							{
								existingHotspotMarker = clusteredItems[i];
								// Arrays are immutable in size, so the cluster's array is replaced
								// by a copy with one more element.
								clusteredItems[i].Feeds = clusteredItems[i].Feeds.Concat (new [] { nearbyItemContainer }).ToArray ();

								//calculate the center most item in the cluster
								double lat = 0;
								double lng = 0;
								foreach (var nic in clusteredItems[i].Feeds)
								{
									lat += nic.FeedMetadata.Latitude;
									lng += nic.FeedMetadata.Longitude;
								}
								// Mean of the members, as in the Google provider. These
								// coordinates stay in raw form and are not converted to GCJ-02.
								clusteredItems[i].Latitude = lat/clusteredItems[i].Feeds.Length;
								clusteredItems[i].Longitude = lng/clusteredItems[i].Feeds.Length;
								break;
							}
						}

						if (existingHotspotMarker == null)
						{
						
							existingHotspotMarker = new Core.Screens.BaiduWebMapHtmlProvider.HotspotMarker ();
							existingHotspotMarker.Feeds = new [] { nearbyItemContainer };

							existingHotspotMarker.Latitude = nearbyItemContainer.FeedMetadata.Latitude;
							existingHotspotMarker.Longitude = nearbyItemContainer.FeedMetadata.Longitude;

							clusteredItems.Add (existingHotspotMarker);
						}
					}
				}
					
				// Nothing reaches the HTML map until a location is known, even when clusters
				// exist.
				if (LocationMonitor.SharedInstance.PreviousLocation != null)
				{
					LocationMonitor.SharedInstance.DidUpdateLocation (LocationMonitor.SharedInstance.PreviousLocation);
					var center = LocationMonitor.SharedInstance.PreviousLocation;
					_MapProvider.UpdateLocation (center,clusteredItems.ToArray());
				}
			}

			public override bool IsLoaded {
				get
				{
					// Unlike Google, only attachment counts, not map initialization.
					return _LoadedMap;
				}
			}

			#endregion

			#region IListener Implementation
			/// <summary>
			/// Called from the HTML side. Every click, even on a single feed, opens
			/// HotspotClusterActivity with the cluster serialized as JSON.
			/// </summary>
			public void OnNearbyMarkerClick(Core.Screens.BaiduWebMapHtmlProvider.HotspotMarker hotspotMarker)
			{
				var intent = new Intent(_Activity, typeof(HotspotClusterActivity));
				var h = new HotspotClusterActivity.HotspotMarker()
				{
					Lng = hotspotMarker.Longitude,
					Lat = hotspotMarker.Latitude
				};
				h.AddRange (hotspotMarker.Feeds);
				intent.PutExtra (HotspotClusterActivity.PARAMETER_HOTSPOTMARKER, Core.JsonUtils.SerializeObject (h));
				_Activity.StartActivity (intent);
			}
			#endregion
		}
	}
}
