using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Http {
    public static class StallableHttpClientExtensions {
        /// <summary>
        /// Sends the request, given up when either token is cancelled: the caller's, or the stall
        /// token that a time limit cancels (AutoResponseCanceller).
        /// </summary>
        public static async Task<HttpResponseMessage> SendAsync(this HttpClient client, HttpRequestMessage request,
            CancellationToken cancellationToken, CancellationToken stallCancellationToken) {
            using (var either = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, stallCancellationToken))
                return await client.SendAsync(request, either.Token).ConfigureAwait(false);
        }
    }
}
