/*
 * A list adapter for hotspot clusters that adds no behaviour of its own. The constructor and
 * GetView both pass straight through to HotspotsItemAdapter.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gartevia;
using Core;

namespace App.Droid
{
    public class HotspotClusterItemAdapter : HotspotsItemAdapter
    {
        public HotspotClusterItemAdapter(ViewModelList<LDNearbyItemContainer> items, IHotspotsContext context, OmletBitmapTracker tracker)
            : base(items, context, tracker) {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return base.GetView(position, convertView, parent);
        }
    }
}
