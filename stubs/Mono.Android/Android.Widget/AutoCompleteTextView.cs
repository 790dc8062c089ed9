// Stand-in for Android.Widget.AutoCompleteTextView: an edit text that offers completions from its
// adapter; there is no drop-down to show here, so it keeps the adapter and the threshold.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected AutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IListAdapter Adapter { get; set; }

        public int Threshold { get; set; } = 2;

        public void DismissDropDown()
        {
        }
    }
}
