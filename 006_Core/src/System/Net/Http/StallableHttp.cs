/*
 * Provides a shared HttpClient whose handler holds outgoing requests while a stall flag is set.
 * OverrideHandler replaces Handler and Client together under a lock.
 */
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Http {
    internal class StallableHttpClientHandler : HttpClientHandler, IStallable {
        private readonly object _Lock = new object();
        private bool _Stall;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken) {
            lock (_Lock) {
                // A stalled request is handed to a pool thread, so the caller gets a task at once
                // instead of blocking while this lock is held.
                if (_Stall) {
                    return Task.Run(() => BlockingSendAsync(request, cancellationToken));
                }

                return base.SendAsync(request, cancellationToken);
            }
        }

        protected Task<HttpResponseMessage> BlockingSendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken) {
            lock (_Lock) {
                // Monitor.Wait releases the lock while it waits, and the loop checks the flag
                // again after each wake-up.
                while (_Stall)
                    Monitor.Wait(_Lock);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }

    public static class StallableHttp {
        static StallableHttp() {
            Handler = new StallableHttpClientHandler();
            Client = new HttpClient(Handler);
        }

        public static HttpMessageHandler Handler { get; private set; }

        public static HttpClient Client { get; private set; }

        public static void OverrideHandler(HttpMessageHandler handler) {
            lock (typeof (StallableHttp)) {
                Handler = handler;
                Client = new HttpClient(handler);
            }
        }
    }
}
