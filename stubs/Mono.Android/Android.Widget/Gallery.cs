// Stand-in for Android.Widget.Gallery: a horizontal strip of the adapter's item views.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class Gallery : AbsSpinner
    {
        public Gallery(Context context) : base(context)
        {
        }

        public Gallery(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Gallery(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected Gallery(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
