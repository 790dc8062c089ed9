/*
 * Shows nearby hotspots as a list and on a map inside one fragment, and starts creating or joining
 * a hotspot. OnCreate builds and registers the two view models. OnCreateView binds the views to a
 * bitmap tracker, activates a map provider and attaches the list adapter. When no map provider can
 * be built, the main container is hidden and a panel explains the Google Play services status,
 * with an optional fix button. Actions that need an id first open an id-creation activity and
 * resume through OnActivityResult by request code, and selected or created feeds are passed to the
 * host activity as an IHotspotHandler.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.PM;
using Android.Locations;

using Core;
using Core.Model;
using Core.MapService;
using Core.Html;

using Gartevia;

using Android.Net;
using Java.Net;

using Android.Media;
using Android.Provider;
using Android.Support.V4.App;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;

using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace App.Droid
{
	public class GroupHotspotsFragment : ViewModelFragment, FeedListActivity_IMapProvider, MapProvider_INativeBinding, IHotspotsNativeBinding, IHotspotsContext, IContextProvider
	{
		Context _Context;

		LinearLayout _MainViewContainer;

		#region Lifecycle

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_HotSpotViewModel = new GroupHotspotsViewModel() {  };
			RegisterViewModel(_HotSpotViewModel);

			// The list view model gets this fragment as its context, so it can call back into
			// UpdateNearbyFeeds and the other binding members.
			_HotSpotListViewModel = new GroupHotspotViewModelList(this);
			RegisterViewModel(_HotSpotListViewModel);

			// FullUser allows every sensor-driven orientation while still honouring the user's
			// rotation lock.
			Activity.RequestedOrientation = ScreenOrientation.FullUser;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Kept for the toast in UpdateNearbyFeeds(List), which can run without going through
			// Activity.
			_Context = container.Context;
			_Tracker = new OmletBitmapTracker();

			// The source starts out cancelled so that the first failing ActivateMap sees
			// IsCancellationRequested and starts loading the no-map icon.
			_NoMapCancellationTokenSource = new CancellationTokenSource();
			_NoMapCancellationTokenSource.Cancel();

			// Inflated without a parent, and every looked-up view is registered with the tracker
			// so OnDestroyView can release them together.
			var v = inflater.Inflate(Resource.Layout.group_hotspots_fragment, null);
			_Tracker.RegisterDispose(v);

			_MainViewContainer = v.FindViewById<LinearLayout>(Resource.Id.GroupHotspotsFragment_MainViewContainer);
			_Tracker.RegisterDispose(_MainViewContainer);

			_NoMapProviderContainer = v.FindViewById<LinearLayout>(Resource.Id.GroupHotspotsFragment_NoMapProviderContainer);
			_Tracker.RegisterDispose(_NoMapProviderContainer);

			_FixPlayServiceButton = v.FindViewById<Button>(Resource.Id.GroupHotspotsFragment_NoMapProviderContainer_FixPlayServiceButton);
			_Tracker.RegisterDispose(_FixPlayServiceButton);

			_NoMapImageView = v.FindViewById<FixedSizeImageView>(Resource.Id.GroupHotspotsFragment_NoMapProviderContainer_NoMapIcon);
			_Tracker.RegisterDispose(_NoMapImageView);

			_NoMapTextView = v.FindViewById<TextView>(Resource.Id.GroupHotspotsFragment_NoMapProviderContainer_NoMapMessage);
			_Tracker.RegisterDispose(_NoMapTextView);

			// Must run after the no-map views and _MainViewContainer are assigned, because both
			// ActivateMap branches write to them.
			ActivateMap();

			_HotspotsListView = v.FindViewById<ListView>(Resource.Id.GroupHotspotsFragment_ListedHotspots);
			_Tracker.RegisterDispose(_HotspotsListView);

			_CreateHotspotButton = v.FindViewById<Button>(Resource.Id.GroupHotspotsFragment_CreateHotspotButton);
			_Tracker.RegisterDispose(_CreateHotspotButton);
			_CreateHotspotButton.Text = _HotSpotViewModel.LocalizedCreateBroadcast;
			_Tracker.RegisterDispose(_CreateHotspotButton);

			_NoHotspotTextView = v.FindViewById<TextView>(Resource.Id.GroupHotspotsFragment_NoHotspotTextView);
			_NoHotspotTextView.Text = _HotSpotViewModel.LocalizedNoHotspot;
			_Tracker.RegisterDispose(_NoHotspotTextView);

			// The adapter reads from the list view model and puts a section-title row first, so
			// list positions include that header.
			_HotspotsListView.Adapter = new HotspotsItemAdapter(_HotSpotListViewModel, this, _Tracker);

			_CreateHotspotButton.Click += StartGroupcast;
			_FixPlayServiceButton.Click += OnFixPlayserviceButtonClick;

			_HotspotsListView.ItemClick += OnHotspotItemClick;

			return v;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Rebuilds the host's options menu for this fragment.
			Activity.InvalidateOptionsMenu();

			// Resumes an existing map or, when none exists, retries ActivateMap, for example after
			// Play services was installed.
			MapView_OnResume();

			// The host activity must implement IContextProvider or this cast throws.
			_HotSpotListViewModel.UpdateLocation((IContextProvider)Activity);
		}

		public override void OnPause()
		{
			base.OnPause();
		}

		public override void OnStart()
		{
			base.OnStart();

			_Tracker.OnStart();
		}

		public override void OnStop()
		{
			// The map is paused in OnStop, not in OnPause, so it keeps running while the fragment
			// is only partly hidden.
			MapView_OnPause();

			base.OnStop();

			_Tracker.OnStop();
		}

		public override void OnLowMemory()
		{
			MapView_OnLowMemory();
		}

		public override void OnDestroyView()
		{
			// Monitoring stops and handlers are detached before the tracker releases the views
			// they are attached to.
			_HotSpotListViewModel.StopMonitoring();

			_CreateHotspotButton.Click -= StartGroupcast;
			_HotspotsListView.ItemClick -= OnHotspotItemClick;
			_FixPlayServiceButton.Click -= OnFixPlayserviceButtonClick;

			DeactivateMap();

			_Tracker.OnDestroyView();

			base.OnDestroyView();
		}

		public override void OnDestroy() 
		{
			// Map destruction waits for OnDestroy, after OnDestroyView has already deactivated the
			// map.
			MapView_OnDestroy();

			base.OnDestroy();
		}

		#endregion

		/// <summary>
		/// Request codes that route results in OnActivityResult; RequestPlayService is handed to
		/// the Play services error intent.
		/// </summary>
		const int RequestCreateHotspot = 9;
		const int RequestPlayService = 13;
		const int RequestCreateOmletIdForCreateHotspot = 14;
		const int RequestCreateOmletIdForOnHotspotItemClick = 15;

		/// <summary>
		/// Holds an item click that is waiting for id creation, so it can be replayed once that
		/// activity returns Ok.
		/// </summary>
		AdapterView.ItemClickEventArgs _DeferredItemClickEventArgs;

		public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			// For a created hotspot, the returned Uri's trailing id is looked up under the storage
			// lock. A missing feed gives an error toast instead of notifying the host. Results
			// that are not Ok are ignored.
			if (requestCode == RequestCreateHotspot) {
				if (resultCode == Result.Ok) {
					var feedId = ContentUris.ParseId(data.Data);
					var feed = Core.App.Shared.Storage.Locked((sc)=>sc.GetObjectById<Core.Model.Feed>(feedId));
					if (feed != null) {
						((IHotspotHandler)Activity).HotspotCreated(feedId);
					}
					else {
						Toast.MakeText(Activity, Vernacular.Catalog.GetString("Error creating hotspot"), Android.Widget.ToastLength.Short).Show();
					}
				}
			}
			else if (requestCode == RequestCreateOmletIdForCreateHotspot) {
				if (resultCode == Result.Ok) {
					// Retries with null arguments, which StartGroupcast does not read; if
					// HasOmletId is still false it opens the id activity again.
					StartGroupcast(null, null);
				}
			}
			else if (requestCode == RequestCreateOmletIdForOnHotspotItemClick) {
				if (resultCode == Result.Ok && _DeferredItemClickEventArgs != null) {
					OnHotspotItemClick(null, _DeferredItemClickEventArgs);
				}
			}
		}

		public interface IHotspotHandler
		{
			void HotspotSelected(long feedId);
			void HotspotCreated(long feedId);
		}

		/// <summary>
		/// Checks IsResumed both before and inside the dispatched callback, because the fragment
		/// can pause before the callback runs. It then toggles the empty-list text and passes the
		/// items to the map.
		/// </summary>
		public void UpdateNearbyFeeds()
		{
			if (IsResumed == false) {
				return;
			}

			new DispatchAdapter().Invoke(()=>{
				if (IsResumed == false) {
					return;
				}

				if (_HotSpotListViewModel.Items.Count == 0) {
					_NoHotspotTextView.Visibility = ViewStates.Visible;
				}
				else {
					_NoHotspotTextView.Visibility = ViewStates.Gone;
				}

				UpdateNearbyFeeds(_HotSpotListViewModel.Items);
			});
		}

		public void FeedSelected(long Id)
		{
			((IHotspotHandler)Activity).HotspotSelected(Id);
		}

		#region Listed Items

		public GroupHotspotsViewModel HotspotsViewModel => _HotSpotViewModel;

		public LinearLayout MainViewContainer => _MainViewContainer;

		public TextView HotspotsListButtonTextView => null;

		LinearLayout _NoMapProviderContainer;
		FixedSizeImageView _NoMapImageView;
		CancellationTokenSource _NoMapCancellationTokenSource;
		TextView _NoMapTextView;

		ListView _HotspotsListView;
		TextView _NoHotspotTextView;

		Button _CreateHotspotButton;
		Button _FixPlayServiceButton;

		GroupHotspotsViewModel _HotSpotViewModel;
		GroupHotspotViewModelList _HotSpotListViewModel;

		OmletBitmapTracker _Tracker;

		/// <summary>
		/// Builds a vertically centred toast without showing it; the caller calls Show.
		/// </summary>
		public static Toast CenterToast(Context context, string message, Android.Widget.ToastLength length)
		{
			Toast toast = Toast.MakeText(context, message, length);
			toast.SetGravity(GravityFlags.CenterVertical, 0, 0);
			return toast;
		}

		public void ShowCenterToast(string message)
		{
			GroupHotspotsFragment.CenterToast(Activity, message, Android.Widget.ToastLength.Long).Show();
		}

		public void StartGroupcast(object sender, EventArgs e)
		{
			if (AppSupport.Shared.HasOmletId == false) {
				var i = new Intent(Activity, typeof(GroupHotspotsOmletIdActivity));
				StartActivityForResult(i, RequestCreateOmletIdForCreateHotspot);
				return;
			}

			var intent = new Intent(Activity, typeof(CreateHotspotActivity));
			StartActivityForResult(intent, RequestCreateHotspot);
		}

		public void OnHotspotItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Cleared first so an older deferred click cannot be replayed by a later result.
			_DeferredItemClickEventArgs = null;
			if (AppSupport.Shared.HasOmletId == false) {
				_DeferredItemClickEventArgs = e;
				var i = new Intent(Activity, typeof(GroupHotspotsOmletIdActivity));
				StartActivityForResult(i, RequestCreateOmletIdForOnHotspotItemClick);
				return;
			}

			OnHotspotJoinClick(e.Position);
		}

		public void OnHotspotJoinClick(int position)
		{
			// The position indexes the adapter's Items, which include the section header, so it
			// lines up with ListView positions.
			var hotspot = (_HotspotsListView.Adapter as HotspotsItemAdapter).GetNearbyItem(position);
			// Section titles are not joinable.
			if (hotspot.Expiration == -1) {
				return;
			}

			// A value other than -1 is a feed that can be opened at once; -1 means the user must
			// go through the join prompt.
			var feedId = _HotSpotViewModel.FeedIdToStartDirectly(hotspot);
			if (feedId != -1) {
				FeedSelected(feedId);
			}
			else {
				PromptJoinHotspot(hotspot, -1);
			}
		}

		public void PromptJoinHotspot(LDNearbyItemContainer feed, int specifiedIndex = -1)
		{
			GroupHotspotsViewModel.PromptJoinHotspot(this, feed, specifiedIndex, 0);
		}

		/// <summary>
		/// Returns true only if every item in the marker is nearby the given feed; an empty marker
		/// returns true.
		/// </summary>
		public bool IsValidHotspotMarker(HotspotClusterActivity.HotspotMarker hotspotMarker, LDNearbyItemContainer feed)
		{
			foreach (LDNearbyItemContainer item in hotspotMarker) {
				if (GeolocationUtils.IsNearby(item.FeedMetadata.Latitude, item.FeedMetadata.Longitude, feed.FeedMetadata.Latitude, feed.FeedMetadata.Longitude) == false) {
					return false;
				}
			}
			return true;
		}

		public void DeactivateMap()
		{
			if (_CurrentMapProvider != null) {
				_CurrentMapProvider.DeactivateMap();
			}
		}

		/// <summary>
		/// A saved provider is used only if it is available on this device; otherwise, and when
		/// nothing is saved, the default provider is returned.
		/// </summary>
		public static Core.MapService.MapServiceProvider GetSavedOrDefaultMapProvider(Android.Content.Context context)
		{
			Core.MapService.MapServiceProvider mapServiceProvider;
			if (MapServiceUtils.TryLoadFromPref(out mapServiceProvider)) {
				if (DroidMapServiceUtils.IsMapServiceAvailable(mapServiceProvider, context) == false) {
					// Use default provider
					return DroidMapServiceUtils.DefaultProvider(context);
				}
				return mapServiceProvider;
			}
			else {
				return DroidMapServiceUtils.DefaultProvider(context);
			}
		}

		/// <summary>
		/// ActivateMap treats a null result as no usable map and shows the no-map panel.
		/// </summary>
		FeedListActivity.FeedListActivity_MapProvider CreateFeedListActivityMapProvider(Core.MapService.MapServiceProvider provider)
		{
			return FeedListActivity.FeedListActivity_MapProvider.Create(provider, Activity, this);
		}

		PendingIntent _FixPlayServiceIntent;

		public FeedListActivity.FeedListActivity_MapProvider _CurrentMapProvider;

		void OnFixPlayserviceButtonClick(object sender, EventArgs e)
		{
			if (_FixPlayServiceIntent == null) {
				return;
			}

			try {
				_FixPlayServiceIntent.Send();
			}
			catch (Exception) {
				// The app might have been destroyed while we wait.
				// For safety we catch anything.
			}
		}

		/// <summary>
		/// Keeps the current provider if it serves the same map service. Otherwise it deactivates
		/// the old one before creating a new one, so two providers are never active together.
		/// </summary>
		public void ActivateMap()
		{
			var mapServiceProvider = GetSavedOrDefaultMapProvider(Activity);
			if (_CurrentMapProvider == null) {
				_CurrentMapProvider = CreateFeedListActivityMapProvider(mapServiceProvider);
			}
			else if (_CurrentMapProvider.MapServiceProvider != mapServiceProvider) {
				_CurrentMapProvider.DeactivateMap();
				_CurrentMapProvider = CreateFeedListActivityMapProvider(mapServiceProvider);
			}

			if (_CurrentMapProvider != null) {
				_CurrentMapProvider.ActivateMap();
				// Cancelling here lets a later failure start a fresh icon load.
				_NoMapCancellationTokenSource.Cancel();
				_NoMapProviderContainer.Visibility = ViewStates.Gone;
				_MainViewContainer.Visibility = ViewStates.Visible;
				_HotSpotListViewModel.ShowProgressSpinner = false;
			}
			else {
				_HotSpotListViewModel.ShowProgressSpinner = true;

				_MainViewContainer.Visibility = ViewStates.Gone;
				// A new icon load starts only when the previous source was cancelled, so repeated
				// failures do not queue duplicate loads.
				if (_NoMapCancellationTokenSource.Token.IsCancellationRequested) {
					_NoMapCancellationTokenSource = new CancellationTokenSource();
					_Tracker.GetBitmapFromResource(Activity, Resource.Drawable.icon, 0, _NoMapCancellationTokenSource.Token, (b,initial)=>{
						_NoMapImageView.SetImageBitmap(b);
						return true;
					}, ()=>{
						_NoMapImageView.SetImageBitmap(null);
					});
				}
				_NoMapProviderContainer.Visibility = ViewStates.Visible;
				_FixPlayServiceButton.Visibility = ViewStates.Visible;
			
				// Activity can be null once the fragment is detached; the panel then stays visible
				// with its earlier text.
				if (Activity != null) {
					var availability = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(Activity);
					// The click handler ignores taps while this intent is null.
					_FixPlayServiceIntent = GooglePlayServicesUtil.GetErrorPendingIntent(availability, Activity, RequestPlayService);
					_NoMapTextView.Text = GooglePlayServicesUtil.GetErrorString(availability);
					// These two raw status names are replaced with a readable message.
					if (_NoMapTextView.Text == "SERVICE_INVALID" || _NoMapTextView.Text == "NO_SERVICE") {
						_NoMapTextView.Text = Vernacular.Catalog.GetString("Can not connect to map service!"); 
					}

					// Only missing, outdated and disabled services have a fix action; for any
					// other status the button is hidden.
					if (availability == ConnectionResult.ServiceMissing) {
						if (OmletApp.IsTablet) {
							_NoMapTextView.Text = Resources.GetString(Resource.String.IDS_UNSUPPORTED_NO_GOOGLE_MAPS_TABLET);
						}
						else {
							_NoMapTextView.Text = Resources.GetString(Resource.String.IDS_UNSUPPORTED_NO_GOOGLE_MAPS);
						}
						_FixPlayServiceButton.Text = Vernacular.Catalog.GetString("Install", "Button to go to the play store to install a required update");
					}
					else if (availability == ConnectionResult.ServiceVersionUpdateRequired) {
						_NoMapTextView.Text = Resources.GetString(Resource.String.google_play_services_update_text);
						_FixPlayServiceButton.Text = Vernacular.Catalog.GetString("Update", "Button to go to the play store to install a required update");
					}
					else if (availability == ConnectionResult.ServiceDisabled) {
						_NoMapTextView.Text = Resources.GetString(Resource.String.google_play_services_enable_text);
						_FixPlayServiceButton.Text = Vernacular.Catalog.GetString("Enable");
					}
					else {
						_FixPlayServiceButton.Visibility = ViewStates.Gone;
					}
				}
			}
		}

		public void MapView_OnDestroy()
		{
			if (_CurrentMapProvider != null) {
				_CurrentMapProvider.MapView_OnDestroy();
			}
		}

		public void MapView_OnLowMemory()
		{
			if (_CurrentMapProvider != null) {
				_CurrentMapProvider.MapView_OnLowMemory();
			}
		}

		public void MapView_OnPause()
		{
			if (_CurrentMapProvider != null) {
				_CurrentMapProvider.MapView_OnPause();
			}
		}

		public void MapView_OnResume()
		{
			if (_CurrentMapProvider != null) {
				_CurrentMapProvider.MapView_OnResume();
			}
			else {
				ActivateMap();
			}
		}

		/// <summary>
		/// Does nothing without a provider or a list. If the provider has not finished loading, the
		/// update is dropped with a toast.
		/// </summary>
		public void UpdateNearbyFeeds(List<LDNearbyItemContainer> nearbyFeeds)
		{
			if (_CurrentMapProvider == null) {
				return;
			}

			if (nearbyFeeds == null) {
				return;
			}

			if (_CurrentMapProvider.IsLoaded == false) {
				var message = Vernacular.Catalog.GetString("Your map service provider is not available");
				Toast.MakeText(_Context, message, Android.Widget.ToastLength.Short).Show();
				return;
			}

			_CurrentMapProvider.UpdateNearbyFeeds(nearbyFeeds);
		}

		public void MapProvider()
		{
			var item_list = DroidMapServiceUtils.GetAvailableServiceProviders(Activity);
			// ToDictionary throws on a duplicate key, so providers and display texts must each be
			// unique.
			var items = item_list.ToDictionary(item=>item.Provider);
			var inverse_items = item_list.ToDictionary(item=>item.DisplayText);
			var choice = inverse_items.Keys.ToList();

			if (choice.Count == 0) {
				PlatformTasks.AlertDialog((IContextProvider)Activity, Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("No map service providers are available"));
				return;
			}

			var item_view = Activity.LayoutInflater.Inflate(Resource.Layout.MapSelectionView, null);
			var spinner = item_view.FindViewById<Spinner>(Resource.Id.MapSelectionView_Spinner);
			var adapter = StringArraySpinnerAdapter.Create(Activity, choice);

			spinner.Adapter = adapter;
			var index = 0;
			Core.MapService.MapServiceProvider current;
			// Preselects the saved provider or the default; if it is not in the available list,
			// the first entry is selected.
			if (MapServiceUtils.TryLoadFromPref(out current) == false) {
				current = DroidMapServiceUtils.DefaultProvider(Activity);
			}
			if (items.ContainsKey(current)) {
				index = choice.IndexOf(items[current].DisplayText);
			}
			else {
				index = -1;
			}
			if (index == -1) {
				index = 0;
			}
			spinner.SetSelection(index);

			var Builder = new AlertDialog.Builder(Activity);
			Builder.SetTitle(Vernacular.Catalog.GetString("Map service provider"));
			Builder.SetView(item_view);
			Builder.SetMessage(Vernacular.Catalog.GetString("Show maps using"));
			// Not cancelable, so only Done closes the dialog.
			Builder.SetCancelable(false);
			Builder.SetPositiveButton(Vernacular.Catalog.GetString("Done"), (o, a)=>{
				((Dialog)o).Dismiss();
				// Maps the selected display text back to its provider and saves it. The map
				// switches the next time ActivateMap reads the preference.
				MapServiceUtils.SaveToPref(inverse_items[choice[spinner.SelectedItemPosition]].Provider);
			});
			var dialog = Builder.Create();
			dialog.Show();
		}
		#endregion
	}
	}
