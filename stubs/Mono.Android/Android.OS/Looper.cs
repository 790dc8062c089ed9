// Stand-in for Android.OS.Looper: a thread's queue of timed actions. The main looper
// (Looper.MainLooper) is the app's one UI thread: whoever plays the host pumps it, either by
// calling Loop() on its own thread (until Quit) or step by step with RunPending()/RunOne().
// Its thread is the thread that last pumped it (or called PrepareMainLooper); that thread gets a
// SynchronizationContext that posts to the main looper, as Xamarin.Android's UI thread has, so
// awaits and TaskScheduler.FromCurrentSynchronizationContext come back to it.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        sealed class Entry
        {
            public long When;
            public long Order;
            public Action Action;
            public Handler Owner;
            public object Token;
        }

        static readonly ThreadLocal<Looper> Current = new ThreadLocal<Looper>();
        static readonly Looper Main = new Looper();

        readonly object _Gate = new object();
        readonly List<Entry> _Queue = new List<Entry>();
        long _Order;
        bool _Quitting;

        Looper() { }

        public static Looper MainLooper => Main;

        public Java.Lang.Thread Thread => new Java.Lang.Thread { Name = OwnerThread?.Name };

        internal System.Threading.Thread OwnerThread { get; private set; }

        public static Looper MyLooper() => Current.Value ?? (System.Threading.Thread.CurrentThread == Main.OwnerThread ? Main : null);

        public static void Prepare()
        {
            if (Current.Value == null)
                Current.Value = new Looper { OwnerThread = System.Threading.Thread.CurrentThread };
        }

        public static void PrepareMainLooper()
        {
            Main.OwnerThread = System.Threading.Thread.CurrentThread;
            Current.Value = Main;
            Main.InstallContext();
        }

        // What posts to the main looper (Xamarin.Android's Application.SynchronizationContext).
        internal static readonly SynchronizationContext MainSynchronizationContext = new MainContext();

        void InstallContext()
        {
            if (this == Main && !(SynchronizationContext.Current is MainContext))
                SynchronizationContext.SetSynchronizationContext(MainSynchronizationContext);
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Main.Enqueue(() => d(state), 0, null, null);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Main.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Main.Enqueue(() => { try { d(state); } finally { done.Set(); } }, 0, null, null);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        // The current thread's looper runs its queue until Quit is called.
        public static void Loop()
        {
            var looper = MyLooper() ?? Main;
            looper.OwnerThread = System.Threading.Thread.CurrentThread;
            while (looper.RunOne(Timeout.InfiniteTimeSpan)) { }
        }

        public void Quit()
        {
            lock (_Gate)
            {
                _Quitting = true;
                Monitor.PulseAll(_Gate);
            }
        }

        public void QuitSafely() => Quit();

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == OwnerThread;

        // How many actions wait in the queue (due or not).
        public int Pending
        {
            get { lock (_Gate) return _Queue.Count; }
        }

        internal void Enqueue(Action action, long delayMillis, Handler owner, object token)
        {
            if (action == null)
                return;
            lock (_Gate)
            {
                var e = new Entry
                {
                    When = Now() + Math.Max(0, delayMillis),
                    Order = _Order++,
                    Action = action,
                    Owner = owner,
                    Token = token,
                };
                var i = _Queue.FindIndex(x => x.When > e.When);
                if (i < 0)
                    _Queue.Add(e);
                else
                    _Queue.Insert(i, e);
                Monitor.PulseAll(_Gate);
            }
        }

        internal void Remove(Handler owner, Func<Action, object, bool> match)
        {
            lock (_Gate)
                _Queue.RemoveAll(e => e.Owner == owner && match(e.Action, e.Token));
        }

        internal bool Has(Handler owner, Func<Action, object, bool> match)
        {
            lock (_Gate)
                return _Queue.Exists(e => e.Owner == owner && match(e.Action, e.Token));
        }

        // Runs every action that is due now (on the calling thread, which becomes the looper's
        // thread) and answers how many ran.
        public int RunPending()
        {
            var n = 0;
            while (RunOne(TimeSpan.Zero))
                n++;
            return n;
        }

        // Waits up to timeout for the next due action and runs it; false when none came (or the
        // looper quits).
        public bool RunOne(TimeSpan timeout)
        {
            OwnerThread = System.Threading.Thread.CurrentThread;
            InstallContext();
            Entry next = null;
            var deadline = timeout == Timeout.InfiniteTimeSpan ? long.MaxValue : Now() + (long)timeout.TotalMilliseconds;
            lock (_Gate)
            {
                while (true)
                {
                    if (_Quitting)
                        return false;
                    var now = Now();
                    if (_Queue.Count > 0 && _Queue[0].When <= now)
                    {
                        next = _Queue[0];
                        _Queue.RemoveAt(0);
                        break;
                    }
                    if (now >= deadline)
                        return false;
                    var wake = Math.Min(deadline, _Queue.Count > 0 ? _Queue[0].When : long.MaxValue);
                    var wait = wake == long.MaxValue ? Timeout.Infinite : (int)Math.Min(int.MaxValue, Math.Max(1, wake - now));
                    Monitor.Wait(_Gate, wait);
                }
            }
            next.Action();
            return true;
        }

        static long Now() => System.Environment.TickCount64;
    }
}
