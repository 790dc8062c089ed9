// Stand-in for Android.Hardware.Camera: the device's camera. The stand-in device has none, so
// Open answers null as Android does without a back-facing camera.
using System;
using Android.Runtime;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        protected Camera(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static int NumberOfCameras => 0;

        public static Camera Open() => null;

        public void Release() { }
    }
}
