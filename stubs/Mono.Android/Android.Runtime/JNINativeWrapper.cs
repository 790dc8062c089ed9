// Stand-in for Xamarin.Android's Android.Runtime.JNINativeWrapper: wraps the delegate Java would
// call for a bound method. Nothing calls in from Java here, so the delegate is handed back as is.
using System;

namespace Android.Runtime
{
    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }
}
