// Stand-in for the ViewPagerIndicator binding's Interfaces.IIconPageAdapter and IPageIndicator:
// a pager adapter that gives each page an icon, and an indicator that follows a pager.
using Android.Runtime;
using Android.Support.V4.View;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces
{
    public interface IIconPageAdapter : IJavaObject
    {
        int GetIconResId(int index);
        int Count { get; }
    }

    public interface IPageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);
        void SetViewPager(ViewPager view, int initialPosition);
        void SetCurrentItem(int item);
        void NotifyDataSetChanged();
    }
}
