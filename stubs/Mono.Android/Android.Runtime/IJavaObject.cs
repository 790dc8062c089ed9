// Stand-in for Xamarin.Android's Android.Runtime.IJavaObject: what a managed peer of a Java object is.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }
}
