// Stand-in for the ViewPagerIndicator binding's TabPageIndicator: a row of tabs, one a page of the
// pager it follows, each showing the page's title (and icon, from an IIconPageAdapter); clicking a
// tab moves the pager there, and a page selected in the pager selects its tab and is told to the
// PageSelected handlers.
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    public class TabPageIndicator : HorizontalScrollView, IPageIndicator
    {
        readonly LinearLayout _TabLayout;
        ViewPager _ViewPager;
        int _SelectedTabIndex;

        public TabPageIndicator(Context context) : this(context, null)
        {
        }

        public TabPageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _TabLayout = new LinearLayout(context);
            AddView(_TabLayout);
        }

        protected TabPageIndicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public void SetViewPager(ViewPager view)
        {
            if (_ViewPager == view)
                return;
            _ViewPager?.SetOnPageChangeListener(null);
            _ViewPager = view;
            // A pager with no adapter is accepted in this stub and leaves no tabs, while the
            // library throws for it.
            view.SetOnPageChangeListener(this);
            NotifyDataSetChanged();
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        public int CurrentItem
        {
            get { return _SelectedTabIndex; }
            set { SetCurrentItem(value); }
        }

        public void SetCurrentItem(int item)
        {
            // Without a bound pager this returns quietly, while the library throws that no pager
            // is bound.
            if (_ViewPager == null)
                return;
            _SelectedTabIndex = item;
            _ViewPager.CurrentItem = item;
            for (var i = 0; i < _TabLayout.ChildCount; i++)
                _TabLayout.GetChildAt(i).Selected = i == item;
        }

        // The tabs, made again from the pager's adapter.
        public void NotifyDataSetChanged()
        {
            _TabLayout.RemoveAllViews();
            var adapter = _ViewPager?.Adapter;
            if (adapter == null)
                return;
            var icons = adapter as IIconPageAdapter;
            for (var i = 0; i < adapter.Count; i++)
            {
                var index = i;
                var tab = new TextView(Context) { TextFormatted = adapter.GetPageTitleFormatted(i) ?? new Java.Lang.String("") };
                if (icons != null)
                    tab.SetCompoundDrawablesWithIntrinsicBounds(icons.GetIconResId(i), 0, 0, 0);
                tab.Click += (sender, e) => _ViewPager.CurrentItem = index;
                _TabLayout.AddView(tab);
            }
            if (_SelectedTabIndex >= adapter.Count)
                _SelectedTabIndex = adapter.Count - 1;
            SetCurrentItem(Math.Max(0, _SelectedTabIndex));
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
            _SelectedTabIndex = position;
            for (var i = 0; i < _TabLayout.ChildCount; i++)
                _TabLayout.GetChildAt(i).Selected = i == position;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
        }
    }
}
