// Stand-in for Android.App.Application: the app's one process-wide context. Made by the host (it
// becomes AndroidHost.Application when created); making it brings the app's resource ids into the
// libraries' Resource classes (ResourceIdManager.UpdateIdValues) and makes the app's content
// providers (before its OnCreate), as the app's start does.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public Application()
        {
            ResourceIdManager.UpdateIdValues();
            ContentResolver.InstallProviders(this);
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            ResourceIdManager.UpdateIdValues();
        }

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
