// Stand-in for Android.Content.AbstractThreadedSyncAdapter, ContentProviderClient and SyncResult:
// what the system's sync manager runs for an account (a sync the app requests goes to the host's
// queue, see ContentResolver.RequestSync; the host binds the sync adapter's service and runs the
// adapter its binder stands for).
using System;
using Android.Accounts;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class AbstractThreadedSyncAdapter : Java.Lang.Object
    {
        protected AbstractThreadedSyncAdapter(Context context, bool autoInitialize)
        {
            Context = context;
            AutoInitialize = autoInitialize;
        }

        protected AbstractThreadedSyncAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }

        public bool AutoInitialize { get; }

        public IBinder SyncAdapterBinder => new SyncBinder { Adapter = this };

        internal sealed class SyncBinder : Binder
        {
            internal AbstractThreadedSyncAdapter Adapter;
        }

        public abstract void OnPerformSync(Account account, Bundle extras, string authority, ContentProviderClient provider, SyncResult syncResult);

        public virtual void OnSyncCanceled() { }

        public virtual void OnSyncCanceled(Java.Lang.Thread thread) => OnSyncCanceled();
    }

    public class ContentProviderClient : Java.Lang.Object
    {
        public ContentProviderClient(string authority) { Authority = authority; }

        internal string Authority { get; }

        public bool Release() => true;
    }

    public class SyncResult : Java.Lang.Object
    {
        public SyncResult() { }

        public bool DatabaseError { get; set; }

        public bool TooManyDeletions { get; set; }

        public bool HasError => DatabaseError;
    }
}
