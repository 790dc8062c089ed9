// Stand-in for Android.Widget.HeaderViewListAdapter: a list adapter that wraps another one (what a
// list with header or footer views shows).
using Android.Views;

namespace Android.Widget
{
    public class HeaderViewListAdapter : Java.Lang.Object, IListAdapter
    {
        public HeaderViewListAdapter(IListAdapter adapter)
        {
            WrappedAdapter = adapter;
        }

        public IListAdapter WrappedAdapter { get; }

        /// <summary>
        /// This counts only the wrapped adapter's items; Android's class also counts the header and
        /// footer views.
        /// </summary>
        public int Count => WrappedAdapter?.Count ?? 0;

        public Java.Lang.Object GetItem(int position) => WrappedAdapter?.GetItem(position);

        public long GetItemId(int position) => WrappedAdapter?.GetItemId(position) ?? -1;

        public View GetView(int position, View convertView, ViewGroup parent) => WrappedAdapter?.GetView(position, convertView, parent);

        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => WrappedAdapter?.RegisterDataSetObserver(observer);

        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => WrappedAdapter?.UnregisterDataSetObserver(observer);
    }
}
