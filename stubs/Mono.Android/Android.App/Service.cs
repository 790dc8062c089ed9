// Stand-in for Android.App.Service and IntentService: a component without a screen. The host
// attaches, creates and starts it (OnCreate, OnStartCommand, OnBind, OnDestroy are public here as
// in Android's own class); StopSelf goes to the host's queue.
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public abstract class Service : ContextWrapper
    {
        protected Service() { }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Application Application => AndroidHost.Application;

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual bool OnUnbind(Intent intent) => false;

        public virtual void OnRebind(Intent intent) { }

        public virtual void OnDestroy() { }

        public virtual void OnLowMemory() { }

        public virtual void OnTaskRemoved(Intent rootIntent) { }

        public void StopSelf() => AndroidHost.Send(new HostRequest { Kind = HostRequestKind.StopService, Sender = this, Intent = new Intent(this, GetType()) });

        /// <summary>
        /// The startId is ignored: unlike Android, which stops only when it is the latest start,
        /// this always stops.
        /// </summary>
        public void StopSelf(int startId) => StopSelf();

        public bool StopSelfResult(int startId)
        {
            StopSelf();
            // Always true here; Android answers false when a newer start has arrived.
            return true;
        }

        /// <summary>
        /// Empty here, unlike Android, where the service becomes a foreground one with this
        /// notification shown.
        /// </summary>
        public void StartForeground(int id, Notification notification) { }

        public void StopForeground(bool removeNotification) { }
    }

    public abstract class IntentService : Service
    {
        readonly string _Name;
        readonly object _Gate = new object();
        Thread _Worker;
        readonly System.Collections.Generic.Queue<Intent> _Pending = new System.Collections.Generic.Queue<Intent>();

        protected IntentService() { }

        protected IntentService(string name) { _Name = name; }

        protected IntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract void OnHandleIntent(Intent intent);

        public override IBinder OnBind(Intent intent) => null;

        // Each intent is handled in turn on one worker thread; the service stops itself when none
        // is left.
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            lock (_Gate)
            {
                _Pending.Enqueue(intent);
                if (_Worker == null)
                {
                    _Worker = new Thread(Work) { IsBackground = true, Name = "IntentService[" + (_Name ?? GetType().Name) + "]" };
                    _Worker.Start();
                }
            }
            return StartCommandResult.NotSticky;
        }

        void Work()
        {
            while (true)
            {
                Intent next;
                lock (_Gate)
                {
                    if (_Pending.Count == 0)
                    {
                        _Worker = null;
                        break;
                    }
                    next = _Pending.Dequeue();
                }
                OnHandleIntent(next);
            }
            StopSelf();
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2,
    }
}
