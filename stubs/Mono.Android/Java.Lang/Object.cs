// Stand-in for Xamarin.Android's Java.Lang.Object: the base of every bound Java type. There is no
// Java VM here; an object keeps the handle it was given and is otherwise a plain .NET object.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; protected set; }

        protected virtual Type ThresholdType => GetType();

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
