/*
 * Lists the hotspots of one map cluster and opens or offers to join the one tapped. The cluster is
 * read from the host activity's intent as JSON into a HotspotClusterViewModel, which feeds the
 * list adapter. A GroupHotspotsViewModel decides whether a hotspot's feed can open directly. A tap
 * made without an OmletId is saved, the id-creation activity is started for a result, and the tap
 * is replayed when that activity returns Ok. Opening a feed casts the host activity to
 * IHotspotClusterHandler.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gartevia;

using Core;

namespace App.Droid
{
    public class HotspotClusterFragment : ViewModelFragment,
        IHotspotsContext,
        Core.IHotspotsNativeBinding,
        Core.Html.IContextProvider
    {
        /// <summary>
        /// Request code that ties the id-creation result back to the saved list click.
        /// </summary>
        private const int RequestCreateOmletIdForOnHotspotItemClick = 15;

        public interface IHotspotClusterHandler
        {
            void HotspotSelected(long feedId);
        }

        private GroupHotspotsViewModel _GroupHotspotsViewModel;
        private HotspotClusterViewModel _ViewModel;
        private OmletBitmapTracker _Tracker;

        private ListView _HotspotsListView;

        /// <summary>
        /// The click saved while the user creates an OmletId, replayed by OnActivityResult.
        /// </summary>
        private AdapterView.ItemClickEventArgs _DeferredItemClickEventArgs;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var intent = Activity.Intent;
            // The marker comes from the activity's intent, not from Arguments. A missing or
            // malformed extra goes straight to the deserializer.
            var model = JsonUtils.DeserializeObject<HotspotClusterActivity.HotspotMarker>(intent.GetStringExtra(HotspotClusterActivity.PARAMETER_HOTSPOTMARKER));

            _ViewModel = new HotspotClusterViewModel(model, false);
            RegisterViewModel(_ViewModel);

            _GroupHotspotsViewModel = new GroupHotspotsViewModel();
            RegisterViewModel(_GroupHotspotsViewModel);
        }

        private TextView _CountTextView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _Tracker = new OmletBitmapTracker();
            var view = inflater.Inflate(Resource.Layout.fragment_searched_hotspots, null);
            _Tracker.RegisterDispose(view);

            _CountTextView = view.FindViewById<TextView>(Resource.Id.textView_feedcount);
            _CountTextView.Text = _ViewModel.LocalizedFeedCount;
            _Tracker.RegisterDispose(_CountTextView);

            _HotspotsListView = view.FindViewById<ListView>(Resource.Id.listView_hotspots);
            _Tracker.RegisterDispose(_HotspotsListView);
            _HotspotsListView.Adapter = new HotspotClusterItemAdapter(_ViewModel, this, _Tracker);
            _HotspotsListView.ItemClick += OnHotspotListItemClick;

            return view;
        }

        public override void OnDestroyView()
        {
            _HotspotsListView.ItemClick -= OnHotspotListItemClick;
            _Tracker.OnDestroyView();
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            base.OnStop();
            _Tracker.OnStop();
        }

        private void OnHotspotListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The saved click is cleared first, so only the latest click without an id is saved
            // for replay.
            _DeferredItemClickEventArgs = null;
            if (!AppSupport.Shared.HasOmletId)
            {
                _DeferredItemClickEventArgs = e;
                Intent intent = new Intent(Activity, typeof(GroupHotspotsOmletIdActivity));
                StartActivityForResult(intent, RequestCreateOmletIdForOnHotspotItemClick);
                return;
            }

            // The adapter is a HotspotClusterItemAdapter, which derives from HotspotsItemAdapter.
            // Items whose Expiration is -1 are ignored.
            var feed = (_HotspotsListView.Adapter as HotspotsItemAdapter).GetNearbyItem(e.Position);
            if (feed.Expiration == -1L) return;

            // A result of -1 means the feed can't be opened directly, so the user is asked to join
            // the hotspot. Any other value is the feed id to open.
            var feedId = _GroupHotspotsViewModel.FeedIdToStartDirectly(feed);
            if (feedId != -1)
            {
                FeedSelected(feedId);
            }
            else
            {
                PromptJoinHotspot(feed);
            }
        }

        /// <summary>
        /// The host activity has to implement IHotspotClusterHandler or this cast throws.
        /// HotspotClusterActivity does.
        /// </summary>
        public void FeedSelected(long Id)
        {
            ((IHotspotClusterHandler)Activity).HotspotSelected(Id);
        }

        #region IHotspotsContext implementation

        public void ShowCenterToast(string message)
        {
            GroupHotspotsFragment.CenterToast(Activity, message, ToastLength.Long).Show();
        }

        public void UpdateNearbyFeeds()
        {
            // no-op
        }

        #endregion

        #region IHotspotsNativeBinding implementation

        public void PromptJoinHotspot(LDNearbyItemContainer feed, int specifiedIndex = -1)
        {
            // Passes this fragment as the binding, the feed, the index (-1 when none is given) and
            // 0 to the shared view model routine.
            GroupHotspotsViewModel.PromptJoinHotspot(this, feed, specifiedIndex, 0);
        }

        public void OnHotspotJoinClick(int position)
        {
            // no-op
        }

        public GroupHotspotsViewModel HotspotsViewModel { get { return _GroupHotspotsViewModel; } }

        #endregion


        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Triggered by OnHotspotListItemClick
            if (requestCode == RequestCreateOmletIdForOnHotspotItemClick &&
                resultCode == Result.Ok &&
                _DeferredItemClickEventArgs != null
               )
            {
                // The replay runs the same handler with a null sender, so the id check runs again
                // before the saved position is looked up.
                OnHotspotListItemClick(null, _DeferredItemClickEventArgs);
            }
        }

    }
}
