/*
 * Runs an action so that bursts of requests are merged, and each run starts at least the delay
 * after the request it serves. The first Execute call starts a loop that runs the action on a
 * shared pool. Calls made while the loop is active only bump the request time. After each run the
 * loop waits out the rest of the delay, then runs again if a newer request arrived. Dispose
 * cancels the token that ends the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Util
{
    public class LimitedActionRunner : IDisposable
    {
        private readonly object _SyncLock = new object();
        private readonly CancellationTokenSource _CancellationSource = new CancellationTokenSource();
        private bool _Executing;
        private long _LastExecutionStarted;
        private long _LastExecutionRequested;

        private readonly Action _Action;
        private readonly int _DelayMs;

        public LimitedActionRunner(Action action)
        {
            _DelayMs = 20;
            _Action = action;
        }

        public LimitedActionRunner(int timeDelayMs, Action action)
        {
            _DelayMs = timeDelayMs;
            _Action = action;
        }

        public async void Execute()
        {
            // Every call records its request time; a call made while a loop is active only updates
            // that time and returns. The time moves on by at least 1 ms at each call, so a request in
            // the same millisecond as the run's start still counts as new.
            lock (_SyncLock)
            {
                _LastExecutionRequested = Math.Max(JavaMilliTime.Now, _LastExecutionRequested + 1);
                if (_Executing)
                    return;
                _Executing = true;
            }
            try
            {
                while (!_CancellationSource.Token.IsCancellationRequested)
                {
                    // The request time served by this run is kept so a later request can be seen
                    // by comparing the two values.
                    _LastExecutionStarted = _LastExecutionRequested;

                    await _TaskPool.Run(_Action, _CancellationSource.Token);

                    // Time is measured from the served request, not from the run's start: with a
                    // 20 ms delay, a request at 1000 and a finish at 1008 give 8, so the loop
                    // waits 12 ms.
                    var clean = (int)(JavaMilliTime.Now - _LastExecutionStarted);
                    
                    var delay = _DelayMs - clean;

                    if(delay>0)
                        await Task.Delay(delay, _CancellationSource.Token);

                    lock (_SyncLock)
                    {
                        // When the times match, no request came in during the run or the wait, so
                        // the loop clears the flag under the lock and stops.
                        if (_LastExecutionStarted == _LastExecutionRequested)
                        {
                            _Executing = false;
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // A cancelled delay after Dispose also lands here, so the loop stops and the flag
                // is reset.
                Logger.WriteLine("LimitedActionRunner ended with exception {0}", e);
                lock (_SyncLock)
                    _Executing = false;
            }
        }

        public void Dispose()
        {
            if(_CancellationSource != null)
                _CancellationSource.Cancel();
        }

        #region TaskPool

        /// <summary>
        /// One static pool shared by every instance.
        /// </summary>
        static TaskPool _TaskPool = new TaskPool(4);

        #endregion

    }
}
