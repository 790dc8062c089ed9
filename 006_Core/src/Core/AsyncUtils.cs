/*
 * Bridges finished tasks to TaskCompletionSource objects and provides an awaitable manual-reset
 * event. The extension methods copy a task's cancellation or fault onto a source, and the Try
 * forms ignore a source that is already complete. AsyncManualResetEvent keeps one completion
 * source per cycle. Set completes it, Reset swaps in a fresh one after it has completed, and every
 * WaitAsync overload reads the current cycle under a lock on the instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core
{
    public static class TaskCompletionExtension
    {
        /// <summary>
        /// Copies the cancellation, fault or result of t onto source. Reading t.Result assumes t
        /// has finished; if it has not, the call blocks until it does.
        /// </summary>
        public static void TrySetFromTask<T>(this TaskCompletionSource<T> source, Task<T> t)
        {
            if (t.IsCanceled)
            {
                source.TrySetCanceled();
            }
            else if (t.IsFaulted)
            {
                source.TrySetException(t.Exception);
            }
            else
            {
                source.TrySetResult(t.Result);
            }
        }

        /// <summary>
        /// Returns true when a cancellation or error was passed on and false on success, which
        /// leaves the final result for the caller to build from t's value. Unlike the Try form,
        /// SetCanceled and SetException throw if source is already complete.
        /// </summary>
        public static bool SetErrorsFromTask<TFinalResult, TIntermediateResult>(this TaskCompletionSource<TFinalResult> source, Task<TIntermediateResult> t)
        {
            if (t.IsCanceled)
            {
                source.SetCanceled();
                return true;
            } 
            else if (t.IsFaulted)
            {
                source.SetException(t.Exception);
                return true;
            }

            return false;
        }

        public static bool TrySetErrorsFromTask<TFinalResult>(
            this TaskCompletionSource<TFinalResult> source, Task t)
        {
            if (t.IsCanceled)
            {
                source.TrySetCanceled();
                return true;
            }
            
            if (t.IsFaulted)
            {
                source.TrySetException(t.Exception);
                return true;
            }

            return false;
        }
    }


    public class AsyncManualResetEvent
    {
        private TaskCompletionSource<bool> _Tcs = new TaskCompletionSource<bool>();

        Task _ThisCycle;

        public AsyncManualResetEvent()
        {
            // Waiters receive this continuation of _Tcs.Task, not the source task itself, and it
            // completes once Set is called.
            _ThisCycle = _Tcs.Task.ContinueWith(t => t.Result);
        }

        public AsyncManualResetEvent(bool initialState) : this()
        {
            if (initialState)
                Set();
        }

        /// <summary>
        /// Ends when the event is set; cancelling the token ends it as cancelled
        /// (TaskCanceledException when awaited).
        /// </summary>
        public Task WaitAsync(CancellationToken cancellationToken)
        {
            Task cycle;
            lock (this)
            {
                cycle = _ThisCycle;
            }
            // The infinite delay can only end by cancellation, so WhenAny picks either the set
            // cycle or a cancelled delay, and Unwrap returns that winner's outcome.
            return Task.WhenAny(cycle, Task.Delay(Timeout.Infinite, cancellationToken)).Unwrap();
        }

        public Task WaitAsync()
        {
            lock (this)
            {
                return _ThisCycle;
            }
        }

        // True: the event was set before the end of the timeout; False: the timeout expired.
        public Task<bool> WaitAsync(TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken))
        {
            lock (this)
            {
                var tcs = new TaskCompletionSource<bool>();

                // A cancelled token also ends the delay, so cancellation yields false rather than
                // an exception. Whichever continuation runs first sets the result, and the other
                // TrySetResult is ignored.
                Task.Delay(delay, cancellationToken).ContinueWith(t => tcs.TrySetResult(false));
                _ThisCycle.ContinueWith(t => tcs.TrySetResult(true));

                return tcs.Task;
            }
        }

        public void Set()
        {
            lock (this)
            {
                _Tcs.TrySetResult(true);
            }
        }

        public void Reset()
        {
            lock (this)
            {
                // Only a completed cycle is replaced, so resetting an event that is not set keeps
                // existing waiters attached to the cycle they already hold.
                if (_Tcs.Task.IsCompleted)
                {
                    _Tcs = new TaskCompletionSource<bool>();
                    _ThisCycle = _Tcs.Task.ContinueWith(t => t.Result);
                }
            }
        }
    }
}
