using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Core.Html
{
    /// <summary>
    /// A screen that view models and platform tasks can reach a context through: the app's
    /// activities, fragments and services implement it (App.Droid.BaseActivity,
    /// ViewModelFragment, OobService, ...), and IContextProviderExtensions.GetContext turns it
    /// into the Activity that shows dialogs and starts intents. The members below work from the
    /// screen's activity, so an implementing screen need not write them.
    /// </summary>
    public partial interface IContextProvider
    {
        /// <summary>
        /// True once the screen has no activity any more, or its activity is finishing or
        /// destroyed.
        /// </summary>
        bool IsFinishedOrFinishing
        {
            get
            {
                var activity = ScreenActivity(this);
                return activity == null || activity.IsFinishing || activity.IsDestroyed;
            }
        }

        /// <summary>
        /// Whether this screen can show dialogs: an activity or a fragment in one can, a service
        /// cannot.
        /// </summary>
        bool PlatformCanShowRichUI
        {
            get { return ScreenActivity(this) != null; }
        }

        /// <summary>
        /// Cancels what the screen started when it goes away; a screen that keeps no such token
        /// gives CancellationToken.None.
        /// </summary>
        CancellationToken CancellationToken
        {
            get { return CancellationToken.None; }
        }

        /// <summary>
        /// Completes once the screen is in the foreground (resumed): true; or once it is gone
        /// (finished or destroyed) before that: false.
        /// </summary>
        async Task<bool> ForegroundActive()
        {
            object screen = this;
            var lifecycle = screen as IManagedLifecycle;
            var fragment = screen as Fragment;
            while (true)
            {
                if (lifecycle != null ? lifecycle.IsDestroyed : IsFinishedOrFinishing)
                    return false;
                if (lifecycle != null ? lifecycle.IsResumed : fragment != null ? fragment.IsResumed : true)
                    return true;
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// The screen's Java handle (its activity's, fragment's or service's), by which platform code
        /// finds it again (Java.Lang.Object.GetObject); zero for a screen that is no Java object.
        /// </summary>
        System.IntPtr Handle
        {
            get
            {
                var peer = this as Android.Runtime.IJavaObject;
                return peer != null ? peer.Handle : System.IntPtr.Zero;
            }
        }

        private static Activity ScreenActivity(IContextProvider provider)
        {
            object screen = provider;
            var fragment = screen as Fragment;
            return fragment != null ? fragment.Activity : screen as Activity;
        }
    }
}
