/*
 * Runs a loopback HTTP listener on port 2020 and routes requests to provider objects registered
 * under a URL token. Start returns the existing startup task if there is one; otherwise a timer
 * tries to start the listener at once and every 10 seconds until it succeeds, then an accept loop
 * hands each request to HandleRequest on its own task. Stop aborts and drops the listener so a
 * later Start builds a fresh one. The interest methods start the server for the first user and
 * stop it once the count is back to zero.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Http {
	public partial class LocalHttpService {
		public static readonly int Port = 2020;
		public static readonly string BaseUrl = "http://127.0.0.1:" + Port;
		public static readonly string RoutedUrlFormat = BaseUrl + "/{0}/{1}/{2}";
		public static readonly Lazy<Regex> _RoutedRegex = new Lazy<Regex>(() => new Regex(@"^https?://[^/]*/([^/?]*)(/[^/?]*)+(?:\?|$)"));

		public static readonly string BlobServiceToken = CommonUtils.RandomHexString(32);
		public static readonly string ScriptLoaderToken = "script";

		private static HttpListener _Listener;

		private static volatile bool _Starting;
		private static volatile bool _Started;

		private static readonly Dictionary<string, SafeWeakReference> _Providers = new Dictionary<string, SafeWeakReference>();
		private static readonly BlobService _BlobService = new BlobService();
		private static readonly DdxHttpProvider _DdxProvider = new DdxHttpProvider();

		static LocalHttpService() {
			RegisterProvider(BlobServiceToken, _BlobService);
			RegisterProvider(ScriptLoaderToken, _DdxProvider);
		}

		public static Task Start() {
			var completion = new TaskCompletionSource<object>();
			lock (typeof(LocalHttpService)) {
				if (_StartupTask != null) {
					return _StartupTask;
				}
				_Listener = new HttpListener();
				_Listener.Prefixes.Add(BaseUrl + "/");

				_StartupTask = completion.Task;
				Timer timer = null;

				_Starting = true;
				timer = new Timer((o) =>
				{
					lock (typeof(LocalHttpService)) {
						try {
							_Listener.Start();
							_Starting = false;
							_Started = true;
							var curListener = _Listener;
							Task.Run(async () =>
							{
								try {
									// The loop ends once Stop or a restart replaces _Listener, or
									// the listener stops listening.
									while (curListener == _Listener && curListener.IsListening) {
										HttpListenerContext context = await _Listener.GetContextAsync();
										Task.Run(() => /* Don't allow exceptions to propagate to runtime since we're detached */ ExceptionSupport.IgnoreExceptions(HandleRequest(context), true));
									}
								} catch (Exception e) {
									Logger.WriteLine("Error running HTTP server loop: {0}", e);
								}
							});
							completion.SetResult(null);
						} catch (Exception e) {
							Logger.WriteLine("Failed starting http server: {0}", e);
							// A failed Start closes the listener, so the next attempt needs a new one.
							if (_Starting) {
								_Listener = new HttpListener();
								_Listener.Prefixes.Add(BaseUrl + "/");
							}
						}
						// Only a successful start stops the timer; a failure leaves it to retry 10
						// seconds later.
						if (_Started) {
							timer.Change(Timeout.Infinite, Timeout.Infinite);
							timer.Dispose();
						}
					}
				}, null, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(10));
				return _StartupTask;
			}
		}

		public static void Stop() {
			lock (typeof(LocalHttpService)) {
				if (_Listener == null || (!_Started && !_Starting)) {
					return;
				}

				if (_Started) {
					_Listener.Abort();
				}

				_Listener = null;
				_Starting = false;
				_Started = false;
				_StartupTask = null;
			}
		}

		public static void RegisterProvider(string token, object obj) {
			lock (_Providers) {
				// Dictionary.Add throws if the token is already registered.
				_Providers.Add(token, new SafeWeakReference(obj));
			}
		}

		private static Task _StartupTask;

		private static volatile int _Interest;
		public static void IncrementInterest() {
			if (++_Interest == 1) {
				Start();
			}
		}

		public static async void DecrementInterest() {
			// Because the decrement waits, a new user arriving within 15 seconds raises the count
			// to 2 instead of 1, so the server is not stopped and restarted.
			await Task.Delay(TimeSpan.FromSeconds(15));
			if (--_Interest == 0) {
				Stop();
			}
		}
	}
}
