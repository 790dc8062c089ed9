// Stand-in for Android.Widget.ArrayAdapter and ArrayAdapter<T>: an adapter over a list of objects.
// Each item's view is the layout resource it was made with (inflated as LayoutInflater does; a
// platform layout, which has no file here, is a single text view with id android.R.id.text1),
// whose text view shows the object's text.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ArrayAdapter : BaseAdapter
    {
        readonly int _Resource;
        readonly List<object> _Objects;

        internal ArrayAdapter(Context context, int resource, IEnumerable<object> objects)
        {
            Context = context;
            _Resource = resource;
            _Objects = new List<object>(objects);
        }

        public Context Context { get; }

        internal object ObjectAt(int position) => _Objects[position];

        public override int Count => _Objects.Count;

        public override Java.Lang.Object GetItem(int position) => _Objects[position] as Java.Lang.Object ?? new Java.Lang.String(_Objects[position]?.ToString() ?? "");

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? ItemView(parent);
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text != null)
                text.Text = _Objects[position]?.ToString() ?? "";
            return view;
        }

        View ItemView(ViewGroup parent)
        {
            if (AppResourceFiles.Load("layout", AppResourceFiles.NameOf("Layout", _Resource)) == null)
                return new TextView(Context) { Id = Android.Resource.Id.Text1 };
            return LayoutInflater.From(Context).Inflate(_Resource, parent, false);
        }

        // The layout of the items in the spinner's open list: kept, the list is not drawn here.
        public int DropDownViewResource { get; private set; }

        public void SetDropDownViewResource(int resource)
        {
            DropDownViewResource = resource;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, Boxed(objects))
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, Boxed(objects))
        {
        }

        static IEnumerable<object> Boxed(IEnumerable<T> objects)
        {
            foreach (var o in objects)
                yield return o;
        }

        public T this[int position] => (T)ObjectAt(position);
    }
}
