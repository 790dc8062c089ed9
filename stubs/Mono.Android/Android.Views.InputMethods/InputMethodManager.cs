// Stand-in for Android.Views.InputMethods.InputMethodManager: shows and hides the soft keyboard;
// there is none here, so it keeps which view it was last asked to show it for.
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        internal View ShownFor { get; private set; }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            ShownFor = view;
            return view != null;
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (ShownFor == null || ShownFor.WindowToken != windowToken)
                return false;
            ShownFor = null;
            return true;
        }
    }
}
