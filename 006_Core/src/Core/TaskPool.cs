/*
 * Runs delegates on a fixed set of long-lived worker loops that share one queue, so at most
 * maxConcurrency queued items run at once. Each Run overload wraps the caller's delegate in a
 * Func<Task> that settles a TaskCompletionSource, adds it to the queue, and returns that source's
 * task right away. Each worker takes one item, awaits it to the end, then takes the next.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Core {
    public class TaskPool {
        /// <summary>
        /// One worker loop is started per unit of concurrency; with maxConcurrency 0 no loop starts
        /// and queued items are never taken.
        /// </summary>
        public TaskPool(int maxConcurrency) {
            _Threads = new Task[maxConcurrency];
            for(int i = 0; i < maxConcurrency; ++i) {
                Task.Run(() => Worker());
            }
        }

        // ReSharper disable once FunctionNeverReturns
        private async void Worker() {
            // Every queued wrapper catches its own exceptions, so a failing delegate faults only
            // its returned task and the loop keeps going.
            while(true) {
                Func<Task> a = await _Queue.Take();
                await a();
            }
        }

        public Task Run(Action a, CancellationToken token = new CancellationToken()) {
            // RunContinuationsAsynchronously keeps the caller's continuations from running inline
            // on the worker, which would hold the worker until they finished.
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            _Queue.Add(async () => {
                try {
                    // The token is checked only once, before the delegate starts. An
                    // OperationCanceledException thrown by the delegate itself also marks the task
                    // cancelled.
                    token.ThrowIfCancellationRequested();
                    a();
                    tcs.SetResult(null);
                } catch(OperationCanceledException) {
                    tcs.SetCanceled();
                } catch(Exception e) {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        public Task<T> Run<T>(Func<T> a, CancellationToken token = new CancellationToken()) {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

            _Queue.Add(async () => {
                try {
                    token.ThrowIfCancellationRequested();
                    tcs.SetResult(a());
                } catch(OperationCanceledException) {
                    tcs.SetCanceled();
                } catch(Exception e) {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        public Task Run(Func<Task> a, CancellationToken token = new CancellationToken()) {
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            _Queue.Add(async () => {
                try {
                    token.ThrowIfCancellationRequested();
                    // Awaiting here keeps this worker busy until the asynchronous work completes,
                    // not just until it starts.
                    await a();
                    tcs.SetResult(null);
                } catch(OperationCanceledException) {
                    tcs.SetCanceled();
                } catch(Exception e) {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        private readonly AsyncProducerConsumerCollection<Func<Task>> _Queue = 
            new AsyncProducerConsumerCollection<Func<Task>>();
        private Task[] _Threads;
    }
}
