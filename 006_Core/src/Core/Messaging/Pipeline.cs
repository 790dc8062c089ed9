/*
 * Keeps one process-wide Pipeline that owns the GarteviaClient, starts data sync once, and hands
 * out exponential backoffs whose delays run from 5 seconds to 15 minutes. One network backoff
 * group is shared by all network work. Further groups are created lazily, one per slice id, in a
 * concurrent dictionary. Connectivity returning, a screen change or a user send attempt resets
 * every group that exists, so waiting retries can run again. Start returns at once, so callers
 * that need the client ready should await StartupTask.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Core.Model;
using Core.Messaging;
using SQLite;

namespace Core.Messaging
{
    public class Pipeline
    {
        public class ConnectivityChangedEventArgs : EventArgs
        {
            public bool Connected;
        }
        public delegate void ConnectivityChangedHandler(object sender, ConnectivityChangedEventArgs e);
        private static readonly Object _SyncLock = new object();
        private static readonly Core.Util.ExponentialBackoffGroup _NetworkBackoff =
            new Core.Util.ExponentialBackoffGroup(TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(15));
        private static readonly ConcurrentDictionary<long, Core.Util.ExponentialBackoffGroup> _SliceBackoffs =
            new ConcurrentDictionary<long, Util.ExponentialBackoffGroup>();
        private static Pipeline _Instance;
        private readonly GarteviaClient _GarteviaClient;
        /// <summary>
        /// Invoked by NotifyConnectivityChanged with a null sender; the null check skips the call
        /// when no handler is attached.
        /// </summary>
        private static ConnectivityChangedHandler ConnectivityChanged;
        /// <summary>
        /// Set under the lock inside Start's background task; the unlocked read at the top of Start
        /// is only a shortcut, and the lock decides which call actually performs startup.
        /// </summary>
        private bool _PipelineStarted;
        private readonly TaskCompletionSource<bool> _StartupTaskCompletionSource =
            new TaskCompletionSource<bool>();
        private Pipeline()
        {
            this._GarteviaClient = new GarteviaClient();
        }
        public static Pipeline SharedInstance
        {
            get
            {
                // Double-checked creation: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads that both saw null from building
                // two instances.
                if (_Instance == null)
                {
                    lock (_SyncLock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new Pipeline();
                        }
                    }
                }
                return _Instance;
            }
        }
        public GarteviaClient Client
        {
            get
            {
                return this._GarteviaClient;
            }
        }
        /// <summary>
        /// Completes once Start has attached the provider and started the sync.
        /// </summary>
        public Task StartupTask
        {
            get
            {
                return this._StartupTaskCompletionSource.Task;
            }
        }
        public void Start<TStorageContext>(IPipelineProvider<TStorageContext> provider)
            where TStorageContext : YeouijuStorageContext
        {
            if (this._PipelineStarted)
            {
                return;
            }
            ExceptionSupport.DieOnException(Task.Run(() =>
            {
                bool neededStart = false;
                // The constructor is private and only SharedInstance creates it, so _Instance is
                // the object Start runs on and this locks the singleton itself; only the one
                // caller that flips the flag sees neededStart true, so SetResult runs at most
                // once.
                lock (_Instance)
                {
                    if (!this._PipelineStarted)
                    {
                        this._PipelineStarted = true;
                        neededStart = true;
                    }
                }
                if (neededStart)
                {
                    // Order matters: the provider is attached before sync starts, and StartupTask
                    // completes only after provider.Start returns; if any of these calls throws,
                    // SetResult is not reached and StartupTask stays incomplete.
                    Client.SetPipelineProvider(provider);
                    Client.StartDataSync();
                    provider.Start();
                    _StartupTaskCompletionSource.SetResult(true);
                }
            }));
        }
        public static void NotifyConnectivityChanged(bool connected)
        {
            // Only a reconnect resets backoffs; a disconnect just notifies.
            if (connected)
            {
                ResetBackoffs();
            }
            if (ConnectivityChanged != null)
            {
                ConnectivityChanged(null, new ConnectivityChangedEventArgs()
                {
                    Connected = connected
                });
            }
        }
        public static void ScreenChanged()
        {
            ResetBackoffs();
        }
        public static void UserTriedToSendData()
        {
            ResetBackoffs();
        }
        private static void ResetBackoffs()
        {
            _NetworkBackoff.Reset();
            // Only groups present at this moment are reset; slice groups are never removed from
            // the dictionary, so it grows with each new slice id.
            foreach (var sliceBackoff in _SliceBackoffs.Values)
            {
                sliceBackoff.Reset();
            }
        }


        public static Core.Util.ExponentialBackoff CreateNetworkBackoff()
        {
            return _NetworkBackoff.CreateBackoff();
        }
        public static Core.Util.ExponentialBackoff CreateBackoffForSlice(long sliceId)
        {
            Core.Util.ExponentialBackoffGroup sliceBackoff;
            // Get-or-add: when another thread inserts the same slice id first, TryAdd fails and
            // the stored group is fetched, so every caller for a slice shares one group and one
            // Reset reaches all its backoffs.
            if (!_SliceBackoffs.TryGetValue(sliceId, out sliceBackoff))
            {
                sliceBackoff = new Util.ExponentialBackoffGroup(TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(15));
                if (!_SliceBackoffs.TryAdd(sliceId, sliceBackoff))
                {
                    _SliceBackoffs.TryGetValue(sliceId, out sliceBackoff);
                }
            }
            return sliceBackoff.CreateBackoff();
        }
    }
}
