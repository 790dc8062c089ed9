// Stand-in for Android.Content.Context: the app's environment (folders, resources, services).
using System;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        protected Context() { }

        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
