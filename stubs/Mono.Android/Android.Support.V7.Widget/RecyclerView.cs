// Stand-in for the Android support library's Android.Support.V7.Widget.RecyclerView: a view group
// whose children are its adapter's items: for each it asks the adapter for a view holder and binds
// it; it asks again when the adapter tells its observers the data changed.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter _Adapter;
        LayoutManager _LayoutManager;
        readonly Observer _Observer;

        public RecyclerView(Context context) : this(context, null)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _Observer = new Observer(this);
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _Observer = new Observer(this);
        }

        public void SetAdapter(Adapter adapter)
        {
            _Adapter?.UnregisterAdapterDataObserver(_Observer);
            _Adapter = adapter;
            _Adapter?.RegisterAdapterDataObserver(_Observer);
            Populate();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            // Only stored; Populate ignores it, whereas the support library lays out no items at
            // all without a layout manager.
            _LayoutManager = layout;
        }

        public int ScrollPosition { get; private set; }

        public void ScrollToPosition(int position)
        {
            // Only stored here; the support library has the layout manager scroll to the position.
            ScrollPosition = position;
        }

        /// <summary>
        /// Every item gets its own new holder and child view, and none is reused; the support
        /// library creates and binds only the items the layout manager lays out, and recycles their
        /// holders.
        /// </summary>
        void Populate()
        {
            RemoveAllViews();
            if (_Adapter == null)
                return;
            var count = _Adapter.ItemCount;
            for (var i = 0; i < count; i++)
            {
                var holder = _Adapter.OnCreateViewHolder(this, _Adapter.GetItemViewType(i));
                _Adapter.OnBindViewHolder(holder, i);
                AddView(holder.ItemView);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<AdapterDataObserver> _Observers = new List<AdapterDataObserver>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual void RegisterAdapterDataObserver(AdapterDataObserver observer)
            {
                _Observers.Add(observer);
            }

            public virtual void UnregisterAdapterDataObserver(AdapterDataObserver observer)
            {
                _Observers.Remove(observer);
            }

            public void NotifyDataSetChanged()
            {
                foreach (var o in _Observers.ToArray())
                    o.OnChanged();
            }
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged()
            {
            }
        }

        sealed class Observer : AdapterDataObserver
        {
            readonly RecyclerView _View;

            public Observer(RecyclerView view)
            {
                _View = view;
            }

            public override void OnChanged() => _View.Populate();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; }

        public bool ReverseLayout { get; }
    }
}
