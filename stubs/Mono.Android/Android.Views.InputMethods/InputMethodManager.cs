// Stand-in for Android.Views.InputMethods.InputMethodManager: shows and hides the soft keyboard;
// there is none here, so it keeps whether it was asked to show.
using System;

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
    }
}
