using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Util
{
    /// <summary>
    /// Retry delay that starts at the minimum and doubles with each wait up to the maximum.
    /// Reset, or a reset of the group it came from, brings it back to the minimum; a group reset
    /// also ends a wait in progress.
    /// </summary>
    public class ExponentialBackoff
    {
        private readonly object _SyncLock = new object();
        private readonly TimeSpan _Min;
        private readonly TimeSpan _Max;
        private readonly ExponentialBackoffGroup _Group;
        private TimeSpan _Next;
        private Task _GroupReset;

        public ExponentialBackoff(TimeSpan min, TimeSpan max)
            : this(min, max, null)
        {
        }

        internal ExponentialBackoff(TimeSpan min, TimeSpan max, ExponentialBackoffGroup group)
        {
            _Min = min;
            _Max = max;
            _Next = min;
            _Group = group;
            if (group != null)
                _GroupReset = group.ResetSignal;
        }

        public void Reset()
        {
            lock (_SyncLock)
            {
                _Next = _Min;
            }
        }

        public Task DelayAsync()
        {
            return DelayAsync(CancellationToken.None);
        }

        /// <summary>
        /// Waits the current delay and doubles the next one. A cancelled token ends the wait by
        /// throwing.
        /// </summary>
        public async Task DelayAsync(CancellationToken cancel)
        {
            TimeSpan delay;
            Task groupReset;
            lock (_SyncLock)
            {
                if (_Group != null && _GroupReset.IsCompleted)
                {
                    _GroupReset = _Group.ResetSignal;
                    _Next = _Min;
                }
                groupReset = _GroupReset;
                delay = _Next;
                var doubled = TimeSpan.FromTicks(_Next.Ticks * 2);
                _Next = doubled > _Max ? _Max : doubled;
            }
            var wait = Task.Delay(delay, cancel);
            await Task.WhenAny(groupReset == null ? new[] { wait } : new[] { wait, groupReset });
            cancel.ThrowIfCancellationRequested();
        }
    }
}
