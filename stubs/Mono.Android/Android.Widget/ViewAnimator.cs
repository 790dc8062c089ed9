// Stand-in for Android.Widget.ViewAnimator: a frame that shows one child at a time.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ViewAnimator : FrameLayout
    {
        public ViewAnimator(Context context) : base(context)
        {
        }

        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewAnimator(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected ViewAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
