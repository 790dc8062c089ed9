// Stand-in for the Android support library's Android.Support.V4.View.ViewPager: shows its adapter's
// pages one at a time. It asks the adapter for the current page and the pages within the offscreen
// limit on either side, and gives back the others; moving to a page tells the page change listeners
// and handlers (no scrolling is seen: a move ends at once).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;

        readonly Dictionary<int, Java.Lang.Object> _Items = new Dictionary<int, Java.Lang.Object>();
        readonly List<IOnPageChangeListener> _Listeners = new List<IOnPageChangeListener>();
        PagerAdapter _Adapter;
        DataSetObserver _Observer;
        int _CurrentItem;
        int _OffscreenPageLimit = 1;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PagerAdapter Adapter
        {
            get { return _Adapter; }
            set
            {
                if (_Observer == null)
                    _Observer = new PagerObserver(this);
                if (_Adapter != null)
                {
                    _Adapter.UnregisterDataSetObserver(_Observer);
                    _Adapter.StartUpdate(this);
                    foreach (var item in _Items.ToList())
                        _Adapter.DestroyItem(this, item.Key, item.Value);
                    _Adapter.FinishUpdate(this);
                    _Items.Clear();
                }
                _Adapter = value;
                _CurrentItem = 0;
                if (_Adapter != null)
                {
                    _Adapter.RegisterDataSetObserver(_Observer);
                    Populate();
                }
            }
        }

        public int CurrentItem
        {
            get { return _CurrentItem; }
            set { SetCurrentItem(value, true); }
        }

        public int OffscreenPageLimit
        {
            get { return _OffscreenPageLimit; }
            set
            {
                _OffscreenPageLimit = Math.Max(1, value);
                Populate();
            }
        }

        /// <summary>
        /// Only stored here; the support library lays pages out with this gap between them.
        /// </summary>
        public int PageMargin { get; set; }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_Adapter == null || _Adapter.Count == 0)
                return;
            item = Math.Max(0, Math.Min(item, _Adapter.Count - 1));
            var changed = item != _CurrentItem;
            _CurrentItem = item;
            Populate();
            if (!changed)
                return;
            foreach (var l in _Listeners.ToArray())
            {
                l.OnPageScrolled(item, 0f, 0);
                l.OnPageSelected(item);
                l.OnPageScrollStateChanged(ScrollStateIdle);
            }
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0f, 0));
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateIdle));
        }

        public void SetOnPageChangeListener(IOnPageChangeListener listener)
        {
            // Listeners added with AddOnPageChangeListener are dropped too; the support library
            // keeps this listener apart from those and leaves them in place.
            _Listeners.Clear();
            if (listener != null)
                _Listeners.Add(listener);
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            _Listeners.Add(listener);
        }

        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        protected virtual bool CanScroll(Android.Views.View v, bool checkV, int dx, int x, int y)
        {
            // Always false here; the support library checks the view's children and whether the
            // view can scroll horizontally by dx.
            return false;
        }

        void DataSetChanged()
        {
            if (_Adapter == null)
                return;
            _Adapter.StartUpdate(this);
            foreach (var item in _Items.ToList())
            {
                // Only PositionNone is acted on. A page that the adapter reports at a new position
                // keeps its old key here, while the support library moves it to that position and
                // has the current item follow it.
                var position = _Adapter.GetItemPosition(item.Value);
                if (position == PagerAdapter.PositionNone || item.Key >= _Adapter.Count)
                {
                    _Items.Remove(item.Key);
                    _Adapter.DestroyItem(this, item.Key, item.Value);
                }
            }
            _Adapter.FinishUpdate(this);
            if (_CurrentItem >= _Adapter.Count)
                _CurrentItem = Math.Max(0, _Adapter.Count - 1);
            Populate();
        }

        // The pages kept: the current one and those within the offscreen limit.
        void Populate()
        {
            if (_Adapter == null)
                return;
            // Nothing here checks that the count matches the last one seen; the support library
            // throws IllegalStateException when the adapter changed without NotifyDataSetChanged.
            var count = _Adapter.Count;
            int first = Math.Max(0, _CurrentItem - _OffscreenPageLimit), last = Math.Min(count - 1, _CurrentItem + _OffscreenPageLimit);
            _Adapter.StartUpdate(this);
            foreach (var item in _Items.ToList())
            {
                if (item.Key < first || item.Key > last)
                {
                    _Items.Remove(item.Key);
                    _Adapter.DestroyItem(this, item.Key, item.Value);
                }
            }
            for (var i = first; i <= last; i++)
            {
                if (!_Items.ContainsKey(i))
                    _Items[i] = _Adapter.InstantiateItem(this, i);
            }
            Java.Lang.Object current;
            if (_Items.TryGetValue(_CurrentItem, out current))
                _Adapter.SetPrimaryItem(this, _CurrentItem, current);
            _Adapter.FinishUpdate(this);
        }

        sealed class PagerObserver : DataSetObserver
        {
            readonly ViewPager _Pager;

            public PagerObserver(ViewPager pager)
            {
                _Pager = pager;
            }

            public override void OnChanged() => _Pager.DataSetChanged();
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state)
            {
                State = state;
            }

            public int State { get; }
        }
    }
}
