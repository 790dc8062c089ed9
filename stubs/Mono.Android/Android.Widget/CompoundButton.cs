// Stand-in for Android.Widget.CompoundButton: a button with a checked state; clicking toggles it,
// and the CheckedChange handlers hear of every change.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class CompoundButton : Button, ICheckable
    {
        bool _Checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool Checked
        {
            get { return _Checked; }
            // A handler that sets Checked raises CheckedChange again at once here, whereas Android
            // skips a nested notification made while it is already notifying.
            set
            {
                if (_Checked == value)
                    return;
                _Checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, value));
            }
        }

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            if (AttributeValue(attrs, "checked") == "true")
                _Checked = true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(CompoundButton buttonView, bool isChecked)
            {
                ButtonView = buttonView;
                IsChecked = isChecked;
            }

            public CompoundButton ButtonView { get; }
            public bool IsChecked { get; }
        }
    }
}
