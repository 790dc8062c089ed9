// Stand-in for the ViewPagerIndicator binding's CirclePageIndicator: a row of dots, one a page of
// the pager it follows, the current one filled; it keeps its colors and the current page, and a
// page selected in the pager is told to the PageSelected handlers. It draws nothing visible.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    public class CirclePageIndicator : View, IPageIndicator
    {
        ViewPager _ViewPager;
        int _CurrentPage;

        public CirclePageIndicator(Context context) : base(context)
        {
        }

        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected CirclePageIndicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Color FillColor { get; set; }

        public Color PageColor { get; set; }

        public float StrokeWidth { get; set; }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public void SetViewPager(ViewPager view)
        {
            if (_ViewPager == view)
                return;
            _ViewPager?.SetOnPageChangeListener(null);
            _ViewPager = view;
            view.SetOnPageChangeListener(this);
            _CurrentPage = view.CurrentItem;
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        public int CurrentItem
        {
            get { return _CurrentPage; }
            set { SetCurrentItem(value); }
        }

        public void SetCurrentItem(int item)
        {
            if (_ViewPager == null)
                return;
            _ViewPager.CurrentItem = item;
            _CurrentPage = item;
        }

        public void NotifyDataSetChanged()
        {
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
            _CurrentPage = position;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
        }
    }
}
