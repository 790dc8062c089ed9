// Stand-in for Android.Database.ContentObserver: told when content at a URI changes.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Database
{
    /// <summary>
    /// Runs OnChange on the calling thread when no Handler was given, otherwise posts it to that
    /// Handler, as Android does.
    /// </summary>
    public abstract class ContentObserver : Java.Lang.Object
    {
        protected ContentObserver(Handler handler) { Handler = handler; }

        protected ContentObserver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        protected Handler Handler { get; }

        public virtual void OnChange(bool selfChange) { }

        public virtual void OnChange(bool selfChange, Android.Net.Uri uri) => OnChange(selfChange);

        public virtual bool DeliverSelfNotifications() => false;

        public void DispatchChange(bool selfChange) => DispatchChange(selfChange, null);

        public void DispatchChange(bool selfChange, Android.Net.Uri uri)
        {
            if (Handler == null)
                OnChange(selfChange, uri);
            else
                Handler.Post(() => OnChange(selfChange, uri));
        }
    }
}
