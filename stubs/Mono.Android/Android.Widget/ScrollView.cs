// Stand-in for Android.Widget.ScrollView: a frame that scrolls its child up and down; a smooth scroll
// ends at once.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // The child is as tall as it wants: it scrolls.
        protected override void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed) =>
            base.MeasureChildWithMargins(child, parentWidthMeasureSpec, widthUsed, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), heightUsed);

        public void SmoothScrollTo(int x, int y)
        {
            ScrollTo(x, y);
        }

        // Scrolls to the top or the bottom of the child.
        public bool FullScroll(FocusSearchDirection direction)
        {
            var child = GetChildAt(0);
            var bottom = child == null ? 0 : Math.Max(0, child.Height - Height);
            ScrollTo(ScrollX, direction == FocusSearchDirection.Down ? bottom : 0);
            return true;
        }
    }
}
