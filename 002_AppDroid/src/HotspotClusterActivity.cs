/*
 * Hosts a HotspotClusterFragment in a dialog-themed window with no title bar. Each selected
 * hotspot or feed opens FeedActivity.
 */
using System.Collections.Generic;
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
    /// <summary>
    /// The fragment reads a HotspotMarker from this activity's intent as JSON, under the
    /// PARAMETER_HOTSPOTMARKER extra.
    /// </summary>
    [Activity(Label = "Create Hotspot", Theme = "@style/Theme.AppCompat.Dialog.Light.FixedSize")]
    public class HotspotClusterActivity : BaseActivity, Core.Html.IContextProvider, HotspotClusterFragment.IHotspotClusterHandler
    {
        public static string PARAMETER_HOTSPOTMARKER = "HotspotMarker";
        /// <summary>
        /// A cluster of nearby items at one map point, given by Lat and Lng.
        /// </summary>
        public class HotspotMarker : List<LDNearbyItemContainer>
        {
            public double Lat { get; set; }
            public double Lng { get; set; }
        }

        private HotspotClusterFragment _Fragment;

        private const string TAG = "HotspotCluster";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // RequestWindowFeature has to run before SetContentView, or Android throws.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.searched_hotspots);

            // After the activity is recreated, the FragmentManager restores the tagged fragment,
            // so a new one is added only when none is found. The new fragment gets a copy of the
            // intent extras as its arguments.
            _Fragment = FragmentManager.FindFragmentByTag(TAG) as HotspotClusterFragment;
            if (_Fragment == null)
            {
                _Fragment = new HotspotClusterFragment();
                var args = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                _Fragment.Arguments = args;
                FragmentManager.BeginTransaction().Add(Resource.Id.fragmentContainer, _Fragment, TAG).Commit();
            }
        }

        public override bool OnKeyDown(Android.Views.Keycode keyCode, KeyEvent e)
        {
            // The Menu key is consumed and does nothing here.
            if ((keyCode == Keycode.Menu))
            {
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }

        #region IHotspotClusterHandler implementation

        public void FeedSelected(long feedId)
        {
            Intent intent = new Intent(this, typeof(FeedActivity));
            intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
            StartActivity(intent);
            this.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        /// <summary>
        /// A selected hotspot is opened as a feed, the same way as FeedSelected.
        /// </summary>
        public void HotspotSelected(long feedId)
        {
            FeedSelected(feedId);
        }

        #endregion

    }
}
