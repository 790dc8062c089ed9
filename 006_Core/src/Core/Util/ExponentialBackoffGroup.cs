using System;
using System.Threading.Tasks;

namespace Core.Util
{
    /// <summary>
    /// Hands out backoffs that share one reset: Reset brings every backoff of the group back to
    /// its minimum and ends the waits they are in.
    /// </summary>
    public class ExponentialBackoffGroup
    {
        private readonly object _SyncLock = new object();
        private readonly TimeSpan _Min;
        private readonly TimeSpan _Max;
        private TaskCompletionSource<bool> _ResetSignal = new TaskCompletionSource<bool>();

        public ExponentialBackoffGroup(TimeSpan min, TimeSpan max)
        {
            _Min = min;
            _Max = max;
        }

        /// <summary>
        /// Completes at the next Reset.
        /// </summary>
        internal Task ResetSignal
        {
            get
            {
                lock (_SyncLock)
                {
                    return _ResetSignal.Task;
                }
            }
        }

        public ExponentialBackoff CreateBackoff()
        {
            return new ExponentialBackoff(_Min, _Max, this);
        }

        public void Reset()
        {
            TaskCompletionSource<bool> signal;
            lock (_SyncLock)
            {
                signal = _ResetSignal;
                _ResetSignal = new TaskCompletionSource<bool>();
            }
            signal.TrySetResult(true);
        }
    }
}
