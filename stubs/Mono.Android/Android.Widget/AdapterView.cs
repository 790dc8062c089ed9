// Stand-in for Android.Widget.AdapterView and AdapterView<T>: a view group whose children are the
// views its adapter gives for its items, in rows; it asks again whenever the adapter's data changes. Item
// clicks and long clicks go to the listener and the handlers; the selection keeps its position.
using System;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        IAdapter _Adapter;
        DataSetObserver _Observer;
        IOnItemClickListener _OnItemClickListener;
        IOnItemSelectedListener _OnItemSelectedListener;
        View _EmptyView;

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
                if (_Observer == null)
                    _Observer = new PopulatingObserver(this);
                _Adapter?.UnregisterDataSetObserver(_Observer);
                _Adapter = value;
                _Adapter?.RegisterDataSetObserver(_Observer);
                Populate();
            }
        }

        public int Count => _Adapter == null ? 0 : _Adapter.Count;

        /// <summary>
        /// All items are children here, so the first visible position is 0 and the last is Count -
        /// 1; Android counts only the items on screen.
        /// </summary>
        public int FirstVisiblePosition => 0;

        public int LastVisiblePosition => Count - 1;

        public int SelectedItemPosition { get; private set; } = InvalidPosition;

        public Java.Lang.Object SelectedItem =>
            _Adapter != null && SelectedItemPosition >= 0 && SelectedItemPosition < _Adapter.Count ? _Adapter.GetItem(SelectedItemPosition) : null;

        public virtual void SetSelection(int position)
        {
            // The listener hears at once and on every call here, and OnNothingSelected is never
            // called; Android posts the notice and sends it only when the selection changes.
            SelectedItemPosition = position;
            var view = GetChildAt(position);
            if (_OnItemSelectedListener != null && view != null)
                _OnItemSelectedListener.OnItemSelected(this, view, position, GetItemIdAtPosition(position));
        }

        public long GetItemIdAtPosition(int position)
        {
            // Gives -1 here; Android gives INVALID_ROW_ID, which is Long.MIN_VALUE.
            return _Adapter == null || position < 0 ? InvalidPosition : _Adapter.GetItemId(position);
        }

        public View EmptyView
        {
            get { return _EmptyView; }
            set
            {
                _EmptyView = value;
                UpdateEmptyView();
            }
        }

        public IOnItemClickListener OnItemClickListener
        {
            get { return _OnItemClickListener; }
            set { _OnItemClickListener = value; }
        }

        public IOnItemSelectedListener OnItemSelectedListener
        {
            get { return _OnItemSelectedListener; }
            set { _OnItemSelectedListener = value; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handled = false;
            if (_OnItemClickListener != null)
            {
                _OnItemClickListener.OnItemClick(this, view, position, id);
                handled = true;
            }
            var handler = ItemClick;
            if (handler != null)
            {
                handler(this, new ItemClickEventArgs(this, view, position, id));
                handled = true;
            }
            return handled;
        }

        // What a long press on an item does: the ItemLongClick handlers hear of it.
        internal bool PerformItemLongClick(View view, int position, long id)
        {
            var handler = ItemLongClick;
            if (handler == null)
                return false;
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            handler(this, args);
            return args.Handled;
        }

        // The children: one view per item, as the adapter makes them.
        internal virtual void Populate()
        {
            RemoveAllViews();
            if (_Adapter != null)
            {
                var count = _Adapter.Count;
                for (var i = 0; i < count; i++)
                {
                    // Every item gets a new view, with null as the view to reuse; Android makes
                    // views only for items on screen and passes recycled ones.
                    var child = _Adapter.GetView(i, null, this);
                    if (child != null)
                        AddView(child);
                }
            }
            UpdateEmptyView();
        }

        // The item views in rows down the list (a grid puts Columns of them in a row), each as wide
        // as its column lets it and as tall as it wants.
        internal virtual int Columns(int width) => 1;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Every child is measured and placed, so the height covers all rows; Android's list
            // and grid views lay out only the rows that fit and scroll to the rest.
            var room = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            var columns = Columns(room);
            var cell = MeasureSpec.MakeMeasureSpec(Math.Max(0, room / columns), MeasureSpec.GetMode(widthMeasureSpec));
            int width = 0, height = 0, row = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var lp = child.LayoutParameters;
                child.Measure(GetChildMeasureSpec(cell, 0, columns == 1 ? lp.Width : LayoutParams.MatchParent),
                    lp.Height >= 0 ? MeasureSpec.MakeMeasureSpec(lp.Height, MeasureSpecMode.Exactly) : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                width = Math.Max(width, child.MeasuredWidth * columns);
                row = Math.Max(row, child.MeasuredHeight);
                if (i % columns == columns - 1 || i == ChildCount - 1)
                {
                    height += row;
                    row = 0;
                }
            }
            SetMeasuredDimension(ResolveSize(Math.Max(width + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(height + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var columns = Columns(r - l - PaddingLeft - PaddingRight);
            var cell = (r - l - PaddingLeft - PaddingRight) / columns;
            int y = PaddingTop, row = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var x = PaddingLeft + i % columns * cell;
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
                row = Math.Max(row, child.MeasuredHeight);
                if (i % columns == columns - 1)
                {
                    y += row;
                    row = 0;
                }
            }
        }

        /// <summary>
        /// Only the empty view changes here; Android also hides the adapter view itself while the
        /// empty view shows, and shows it again after.
        /// </summary>
        void UpdateEmptyView()
        {
            if (_EmptyView != null)
                _EmptyView.Visibility = Count == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        sealed class PopulatingObserver : DataSetObserver
        {
            readonly AdapterView _View;

            public PopulatingObserver(AdapterView view)
            {
                _View = view;
            }

            public override void OnChanged() => _View.Populate();
        }

        public interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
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

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }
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
