// Stand-in for Android.OS.Vibrator: the device's vibration motor. The stand-in device has none.
using System;
using Android.Runtime;

namespace Android.OS
{
    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator() { }

        protected Vibrator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool HasVibrator => false;

        public void Vibrate(long milliseconds) { }

        public void Cancel() { }
    }
}
