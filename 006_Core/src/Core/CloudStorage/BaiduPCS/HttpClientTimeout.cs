using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Core.CloudStorage.BaiduPCS
{
	/// <summary>
	/// The HTTP clients of the Baidu PCS calls, both sending through StallableHttp's handler:
	/// RetryHttpClient for short requests, sent again after a network failure, and
	/// DownloadHttpClient for file contents, with a long time limit.
	/// </summary>
	public class HttpClientTimeout
	{
		public static readonly HttpClientTimeout Instance = new HttpClientTimeout();

		private HttpClientTimeout()
		{
			RetryHttpClient = new HttpClient(new RetryHandler(3)) { Timeout = TimeSpan.FromSeconds(30) };
			DownloadHttpClient = new HttpClient(new RetryHandler(1)) { Timeout = TimeSpan.FromMinutes(10) };
		}

		public HttpClient RetryHttpClient { get; private set; }

		public HttpClient DownloadHttpClient { get; private set; }

		/// <summary>
		/// Sends a request without a body up to the given number of times while the network
		/// fails; an answer from the server, good or bad, is handed back at once.
		/// </summary>
		private class RetryHandler : HttpMessageHandler
		{
			private readonly int _Attempts;

			public RetryHandler(int attempts)
			{
				_Attempts = attempts;
			}

			protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				for (int attempt = 1; ; attempt++) {
					var copy = new HttpRequestMessage(request.Method, request.RequestUri);
					foreach (var header in request.Headers)
						copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
					try {
						return await StallableHttp.Client.SendAsync(copy, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
					} catch (HttpRequestException) {
						if (attempt >= _Attempts)
							throw;
					}
				}
			}
		}
	}
}
