// Stand-in for Android.Widget.ViewSwitcher: a view animator of two children.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    /// <summary>
    /// Unlike Android's ViewSwitcher, which throws on a third child, this stub takes any number of
    /// children.
    /// </summary>
    public class ViewSwitcher : ViewAnimator
    {
        public ViewSwitcher(Context context) : base(context)
        {
        }

        public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewSwitcher(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
