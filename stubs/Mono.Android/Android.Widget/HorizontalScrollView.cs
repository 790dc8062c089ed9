// Stand-in for Android.Widget.HorizontalScrollView: a frame that scrolls its child sideways; a
// smooth scroll ends at once.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // The child is as wide as it wants: it scrolls.
        protected override void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed) =>
            base.MeasureChildWithMargins(child, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), widthUsed, parentHeightMeasureSpec, heightUsed);

        public void SmoothScrollTo(int x, int y)
        {
            ScrollTo(x, y);
        }
    }
}
