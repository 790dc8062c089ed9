// Stand-in for Android.Widget.AbsListView: the base of the list and grid views. Nothing scrolls
// here: a scroll moves the selection and tells the scroll listener and handlers; the settings
// (choice mode, checked items, fast scroll, selector...) are kept, and an item click in
// multiple-choice mode checks or unchecks the item.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
        MultipleModal = 3,
    }

    public enum TranscriptMode
    {
        Disabled = 0,
        Normal = 1,
        AlwaysScroll = 2,
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        IOnScrollListener _OnScrollListener;
        readonly HashSet<int> _Checked = new HashSet<int>();

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ChoiceMode ChoiceMode { get; set; }

        public bool FastScrollEnabled { get; set; }

        public bool StackFromBottom { get; set; }

        public TranscriptMode TranscriptMode { get; set; }

        public Drawable Selector { get; set; }

        /// <summary>
        /// Every call is kept here whatever the choice mode; Android ignores it in None mode and,
        /// in Single mode, unchecks the other items.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (value)
                _Checked.Add(position);
            else
                _Checked.Remove(position);
        }

        // A click on an item in multiple-choice mode toggles its checked state first, as on Android.
        public override bool PerformItemClick(View view, int position, long id)
        {
            // Only Multiple is handled here; Android also checks the clicked item in Single mode,
            // unchecking the rest, and toggles in MultipleModal while its action mode is on.
            if (ChoiceMode == ChoiceMode.Multiple)
                SetItemChecked(position, !_Checked.Contains(position));
            return base.PerformItemClick(view, position, id);
        }

        public Android.Util.SparseBooleanArray CheckedItemPositions
        {
            get
            {
                if (ChoiceMode == ChoiceMode.None)
                    return null;
                var positions = new Android.Util.SparseBooleanArray();
                foreach (var p in _Checked)
                    positions.Put(p, true);
                return positions;
            }
        }

        public void InvalidateViews()
        {
            Populate();
        }

        public void SetOnScrollListener(IOnScrollListener l)
        {
            _OnScrollListener = l;
        }

        public event EventHandler<ScrollEventArgs> Scroll;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public void SmoothScrollToPosition(int position)
        {
            ScrollTo(position);
        }

        /// <summary>
        /// The offset is ignored, and nothing moves: ScrollTo only reports.
        /// </summary>
        public void SmoothScrollToPositionFromTop(int position, int offset)
        {
            ScrollTo(position);
        }

        // A scroll that ends at once: the listener and the handlers hear of the new first item.
        internal void ScrollTo(int position)
        {
            // Every item is a child here, so the visible and total counts are both the item count
            // and the first visible item stays 0; Android reports only the items on screen.
            var count = Count;
            _OnScrollListener?.OnScroll(this, FirstVisiblePosition, count, count);
            Scroll?.Invoke(this, new ScrollEventArgs(this, FirstVisiblePosition, count, count));
            _OnScrollListener?.OnScrollStateChanged(this, ScrollState.Idle);
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
        }

        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
                TotalItemCount = totalItemCount;
            }

            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h)
            {
            }
        }
    }
}
