// Stand-in for Android.Widget.ArrayAdapter<T>: an adapter over a list of objects, each shown as a
// text view with the object's text.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly List<T> _Objects;
        readonly Context _Context;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            _Context = context;
            _Objects = new List<T>(objects);
        }

        public override int Count => _Objects.Count;

        public override T this[int position] => _Objects[position];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? new TextView(_Context);
            view.Text = _Objects[position]?.ToString() ?? "";
            return view;
        }
    }
}
