// Stand-in for Android.Widget.EditText: a text view the user types in; it keeps the selection.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Focusable = true;
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal int SelectionStart { get; private set; }

        internal int SelectionEnd { get; private set; }

        public void SetSelection(int index)
        {
            SetSelection(index, index);
        }

        public void SetSelection(int start, int stop)
        {
            // Any start and stop are kept here, even negative or past the end of the text, where
            // Android throws an IndexOutOfBoundsException.
            SelectionStart = start;
            SelectionEnd = stop;
        }

        internal override void OnTextSet(int before)
        {
            SetSelection(Text.Length);
            base.OnTextSet(before);
        }
    }
}
