// Stand-in for the FloatingActionButton library's Com.Github.Clans.Fab.FloatingActionMenu: a
// floating button that opens to show its child buttons; it keeps whether it is open and tells its
// toggle listener when that changes.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Com.Github.Clans.Fab
{
    public class FloatingActionMenu : ViewGroup
    {
        IOnMenuToggleListener _ToggleListener;

        public FloatingActionMenu(Context context) : base(context)
        {
        }

        public FloatingActionMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected FloatingActionMenu(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool IsOpened { get; private set; }

        public void SetOnMenuToggleListener(IOnMenuToggleListener listener)
        {
            _ToggleListener = listener;
        }

        public void Close(bool animate) => Toggle(false);

        void Toggle(bool opened)
        {
            if (IsOpened == opened)
                return;
            IsOpened = opened;
            _ToggleListener?.OnMenuToggle(opened);
        }

        public interface IOnMenuToggleListener : IJavaObject
        {
            void OnMenuToggle(bool opened);
        }
    }
}
