/*
 * Shows its single child horizontally centered when the layout first loads, and stops recentering
 * once the user touches the view.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

namespace App.Editor
{
    class NiceHorizontalScrollView : HorizontalScrollView
    {
        /// <summary>
        /// Stays false until the first intercepted touch, so every measure pass before then
        /// recenters.
        /// </summary>
        bool _Initialized;

        public NiceHorizontalScrollView(Context context): base(context)
        {
           
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            _Initialized = true;
            return base.OnInterceptTouchEvent(ev);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            View firstChild = GetChildAt(0);

            // Skipped while either width is zero, since the centering offset needs both sizes; for
            // example a 1000-wide child in a 400-wide view scrolls to (1000 - 400) / 2 = 300.
            if (!_Initialized && MeasuredWidth != 0 && firstChild.MeasuredWidth != 0)
            {
                // Automatically scroll horizontally to be centered when first loaded
                ScrollTo((firstChild.MeasuredWidth - MeasuredWidth) / 2, ScrollY);
            }
        }
    }
}
