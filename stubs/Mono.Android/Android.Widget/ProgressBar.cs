// Stand-in for Android.Widget.ProgressBar: a progress indicator; it keeps its progress and range.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool Indeterminate { get; set; }

        public int Max { get; set; } = 100;

        /// <summary>
        /// Progress is stored as given here, while Android's ProgressBar clamps it to the range up
        /// to Max.
        /// </summary>
        public int Progress { get; set; }
    }
}
