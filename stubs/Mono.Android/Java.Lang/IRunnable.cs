// Stand-in for Java.Lang.IRunnable (java.lang.Runnable) and Xamarin.Android's Java.Lang.Runnable,
// which wraps an Action.
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Runnable", "", "Java.Lang.IRunnableInvoker")]
    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action _Handler;

        public Runnable() { }

        public Runnable(Action handler) { _Handler = handler; }

        public Runnable(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual void Run() => _Handler?.Invoke();
    }
}
