// Stand-in for Android.App.Application: the app's one process-wide context. Made by the host (it
// becomes AndroidHost.Application when created).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public Application() { }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static Context Context => (Context)AndroidHost.Application ?? FallbackContext.Instance;

        // Posts to the main looper (see Android.OS.Looper).
        public static System.Threading.SynchronizationContext SynchronizationContext => Android.OS.Looper.MainSynchronizationContext;

        public virtual void OnCreate()
        {
            if (AndroidHost.Application == null)
                AndroidHost.Application = this;
        }

        public virtual void OnTerminate() { }

        public virtual void OnLowMemory() { }

        public virtual void OnTrimMemory(TrimMemory level) { }

        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        // The context answered before any Application exists.
        sealed class FallbackContext : ContextWrapper
        {
            public static readonly FallbackContext Instance = new FallbackContext();
        }
    }
}
