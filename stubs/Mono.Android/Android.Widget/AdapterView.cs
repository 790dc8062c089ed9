// Stand-in for Android.Widget.AdapterView and AdapterView<T>: a view group whose children are the
// views its adapter gives for its items; it asks again whenever the adapter's data changes.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        IAdapter _Adapter;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal IAdapter RawAdapter
        {
            get { return _Adapter; }
            set
            {
                if (_Adapter is BaseAdapter old)
                    old.DataChanged -= Populate;
                _Adapter = value;
                if (_Adapter is BaseAdapter added)
                    added.DataChanged += Populate;
                Populate();
            }
        }

        public int Count => _Adapter == null ? 0 : _Adapter.Count;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            if (handler == null)
                return false;
            handler(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        // The children: one view per item, as the adapter makes them.
        internal virtual void Populate()
        {
            RemoveAllViews();
            if (_Adapter == null)
                return;
            var count = _Adapter.Count;
            for (var i = 0; i < count; i++)
            {
                var child = _Adapter.GetView(i, null, this);
                if (child != null)
                    AddView(child);
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual T Adapter
        {
            get { return RawAdapter as T; }
            set { RawAdapter = value; }
        }
    }
}
