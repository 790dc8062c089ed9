// Stand-in for Xamarin.Android's Android.Runtime.AndroidEnvironment: how managed code raises a
// Java throwable and hooks unhandled exceptions. With no Java caller, a raised throwable is thrown.
using System;

namespace Android.Runtime
{
    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        public static void RaiseThrowable(Java.Lang.Throwable throwable)
        {
            if (throwable != null)
                throw throwable;
        }

        // What the host calls with an exception nothing caught; answers whether a handler took it.
        public static bool RaiseUnhandled(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }
}
