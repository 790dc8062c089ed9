/*
 * Wraps HTTP access to the messaging server and owns the four background workers (sender,
 * processor, blob processor, consumer), each of which receives this client in its constructor. The
 * constructor blocks until the database exists, restores the saved frontend URL and tunes the
 * shared HTTP handler; StartDataSync and StopDataSync then drive the workers. Every request goes
 * through WebRequestAsync, which builds the URL from FrontendUrl, attaches the device token and,
 * when asked, an authorization header derived from it, serializes the body, and maps failures to
 * YeouijuException. A token returned in a response header replaces the stored one, so later
 * requests use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Core.AppModel;
using Core.Messaging;
using Core.Protocol;
using Newtonsoft.Json;
using System.Diagnostics;

namespace Core.Messaging
{
	public class YeouijuClient : IDisposable
	{
		/// <summary>
		/// Guards StartDataSync against starting the workers twice; StopDataSync clears it.
		/// </summary>
		private bool _SyncingData;
		private readonly string _ServerBase;
		private readonly YeouijuBlobProcessor _BlobProcessor;
		private readonly YeouijuMessageConsumer _MessageConsumer;
		private readonly YeouijuMessageProcessor _MessageProcessor;
		private readonly YeouijuMessageSender _MessageSender;
		/// <summary>
		/// Frontend URL used as the base of every request; it starts equal to the persisted value.
		/// </summary>
		private string _ServerSpecific;
		/// <summary>
		/// Last value written to preferences, compared so that an unchanged URL is not saved again.
		/// </summary>
		private string _CachedFrontendUrl;
		private readonly TaskCompletionSource<bool> _RegistrationTaskCompletionSource;
		/// <summary>
		/// Lazily loaded copy of the token held in storage.
		/// </summary>
		private string _DeviceToken;
		/// <summary>
		/// Cached "YJ0 &lt;token&gt;" header; it is set to null whenever the token changes so that
		/// it is rebuilt.
		/// </summary>
		private string _AuthorizationHeader;
		
		public YeouijuClient()
		{
			_ServerBase = "https://server.example";

			// The workers created below use the database, so a missing database is logged with its
			// call stack and then waited for synchronously rather than failing later.
			if (DatabaseHelpers.DatabaseCreationTask.IsCompleted == false)
			{
				Logger.WriteLine("+++ SERIOUS ERROR! Database not created before starting pipeline. {0}", new StackTrace());
				DatabaseHelpers.DatabaseCreationTask.Wait();
			}

			_CachedFrontendUrl = AppPreferences.Load().Get<string>("frontend", null);
			_ServerSpecific = _CachedFrontendUrl;
			_MessageConsumer = new YeouijuMessageConsumer(this);
			_MessageProcessor = new YeouijuMessageProcessor(this);
			_MessageSender = new YeouijuMessageSender(this);
			_BlobProcessor = new YeouijuBlobProcessor(this);

			_RegistrationTaskCompletionSource = new TaskCompletionSource<bool>();

			// Only an HttpClientHandler exposes decompression and proxy settings; any other
			// handler type is left as it is.
			var handler = StallableHttp.Handler as HttpClientHandler;
            if (handler != null)
            {
                if (handler.SupportsAutomaticDecompression)
                    handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                handler.Proxy = PlatformUtils.NativeWebProxy;
            }

			// Default headers are cleared because each request adds its own token and
			// authorization headers.
			StallableHttp.Client.DefaultRequestHeaders.Clear();
		}

		public void Dispose()
		{

		}

		public YeouijuMessageProcessor MessageProcessor
		{
			get
			{
				return _MessageProcessor;
			}
		}

		public YeouijuMessageConsumer MessageConsumer
		{
			get
			{
				return _MessageConsumer;
			}
		}

		public YeouijuMessageSender MessageSender
		{
			get
			{
				return _MessageSender;
			}
		}

		public YeouijuBlobProcessor BlobProcessor
		{
			get
			{
				return _BlobProcessor;
			}
		}

		/// <summary>
		/// With a connection supplied by the caller, the context does not own it and the caller
		/// closes it; with none, a new connection is opened and the context owns it.
		/// </summary>
		public YeouijuStorageContext CreateMessageStorageContext(SQLite.SQLiteConnection conn = null)
		{
			return YeouijuStorageContext.Create(conn ?? Pipeline.SharedInstance.Client.CreateDatabaseConnection(), ownsConnection: conn == null);
		}

		public string ServerBase
		{
			get
			{
				return _ServerBase;
			}
		}

		public string FrontendUrl
		{
			get
			{
				return _ServerSpecific;
			}
			// Persists the value through CachedFrontendUrl before updating the value used for
			// requests.
			set
			{
				CachedFrontendUrl = value;
				_ServerSpecific = value;
			}
		}

		string CachedFrontendUrl
		{
			set
			{
				if (_CachedFrontendUrl == value)
					return;

				_CachedFrontendUrl = value;

				AppPreferences.Load().Edit()
					.Set("frontend", _CachedFrontendUrl)
					.Save();
			}
		}

		public string DeviceToken
		{
			get
			{
				// A null result is not cached, so storage is read again on each access until a
				// token exists.
				if (_DeviceToken == null)
					_DeviceToken = App.Shared.Storage.Locked(sc => sc.Messaging.DeviceToken);

				return _DeviceToken;
			}
			set
			{
				_DeviceToken = value;
				// Writing the token also drops the cached authorization header, which is rebuilt
				// from the new value on the next authenticated request.
				App.Shared.Storage.Locked(sc => sc.Messaging.DeviceToken = value);
				_AuthorizationHeader = null;
			}
		}

		string AuthorizationHeader
		{
			get
			{
				if (_AuthorizationHeader == null)
				{
					var token = DeviceToken;
					// Authenticated requests therefore need a registered token, which is why
					// RegisterForDeviceTokenAsync posts without authentication.
					if (token == null)
						throw new InvalidProgramException("Cant get authorization header without a device token");

					_AuthorizationHeader = string.Format("YJ0 {0}", token);
				}
				return _AuthorizationHeader;
			}
		}

		public void StartDataSync()
		{
			if (_SyncingData)
				return;

			_SyncingData = true;

			// The consumer is not started here, but StopDataSync does stop it.
			_MessageSender.Start();
			_MessageProcessor.Start();
			_BlobProcessor.Start();
		}

		public void StopDataSync()
		{
            // There is no guard here: stopping always stops all four workers and clears the flag,
            // even when sync was not running.
            Logger.WriteLine("Halting data sync\n{0}", Environment.StackTrace);

			_MessageSender.Stop();
			_MessageProcessor.Stop();
			_BlobProcessor.Stop();
			_MessageConsumer.Stop();

			_SyncingData = false;
		}

        public void SetPipelineProvider<TStorageContext>(IPipelineProvider<TStorageContext> provider) where TStorageContext : YeouijuStorageContext
		{
			_MessageProcessor.SetPipelineProvider(provider);
		}

		/// <summary>
		/// Overloads without an authenticated argument send the authorization header.
		/// </summary>
		public async Task GetAsync(string path)
		{
			await WebRequestAsync<object>(path, "GET", true, null);
		}

		public Task PostAsync(string path, bool authenticated, object data)
		{
			return WebRequestAsync<object>(path, "POST", authenticated, data);
		}

		public Task PostAsync(string path, object data)
		{
			return WebRequestAsync<object>(path, "POST", true, data);
		}

		public Task<T> GetAsync<T>(string path)
		{
			return WebRequestAsync<T>(path, "GET", true, null);
		}

		public Task<T> PostAsync<T>(string path, object data)
		{
			return WebRequestAsync<T>(path, "POST", true, data);
		}

		public Task<T> PostAsync<T>(string path, bool authenticated, object data)
		{
			return WebRequestAsync<T>(path, "POST", authenticated, data);
		}

		public async Task<T> WebRequestAsync<T>(string path, string method, bool authenticated, object data)
		{
			// The path is appended after a slash, so a base of B and a path of "op/register" give
			// "B/op/register".
			var url = string.Format("{0}/{1}", FrontendUrl, path);

			try
			{
				var request = new HttpRequestMessage(new HttpMethod(method), url);

				// The token header is sent on every request, authenticated or not.
				request.Headers.Add("X-OMLET-YJ0-TOKEN", DeviceToken);

				if (authenticated)
					request.Headers.Authorization = AuthenticationHeaderValue.Parse(AuthorizationHeader);

				if (data != null)
				{
					// A byte array is sent raw as the body; anything else is sent as JSON text.
					if (!(data is byte[])) // Not blob Data
					{
						// check for recursive references  
						JsonSerializerSettings settings = new JsonSerializerSettings();
						// A reference loop raises an error instead of being written silently;
						// DefaultValueHandling.Ignore leaves out members that hold default values.
						settings.ReferenceLoopHandling = ReferenceLoopHandling.Error;
                        settings.DefaultValueHandling = DefaultValueHandling.Ignore;
                        settings.MaxDepth = 4;
                        
                        try
                        {
                            request.Content = new StringContent(JsonConvert.SerializeObject(data, settings));
                        }
                        catch (JsonSerializationException jse)
                        {
                            // A loop error is reported and rethrown as RecursiveJsonException
                            // carrying the offending type; other serialization errors propagate
                            // unchanged.
                            if (jse.Message.StartsWith("Self referencing loop detected"))
                            {
                                Logger.CaptureException(jse);
                                throw new RecursiveJsonException(data.GetType());
                            }

                            throw;
                        }
					}
					else // Blob data
						request.Content = new StreamContent(new MemoryStream((byte[]) data));
				}

				// ResponseHeadersRead returns once the headers arrive, so the body is read later
				// and only on the paths that need it.
				var response = await StallableHttp.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

				// Check if our deviceToken has been changed by the server, if so we need to update it.
				if (response.Headers.Contains("X-OMLET-YJ0-TOKEN"))
				{
					// This runs before the status check, so a token issued along with an error
					// response is still stored; the DeviceToken setter persists it.
					var YJTokenHeaderValues = response.Headers.GetValues("X-OMLET-YJ0-TOKEN");
					var currentDeviceToken = DeviceToken;
					var newDeviceToken = System.Linq.Enumerable.FirstOrDefault<string>(YJTokenHeaderValues);

					if (!string.Equals(currentDeviceToken, newDeviceToken))
					{
						// This will also reset our _AuthorizationHeader to null so it can be recalculated
						DeviceToken = newDeviceToken;
					}
				}

				if (!response.IsSuccessStatusCode)
				{
					var reason = response.ReasonPhrase;
					if (response.Content != null)
					{
						try
						{
							// The body usually explains the error better than the reason phrase;
							// if reading it fails, the reason phrase is kept.
							reason = await response.Content.ReadAsStringAsync();
						}
						catch (Exception) { }
					}

					// The exception carries the numeric status, so IsNetworkError is false for any
					// HTTP error status.
					throw new YeouijuException("Response from {0} with status {1}: {2}".F(url, (int) response.StatusCode, reason), (int) response.StatusCode, reason);
				}

				// Only simple names are compared: a T named "Task" skips reading the body and
				// yields default, while Task<X> has the name "Task`1" and object has "Object", so
				// both fall through to deserialization.
				var typeIsTaskNonObject = typeof(T).Name == typeof(Task).Name;
                    
				if (typeIsTaskNonObject)
				{
					return default(T);
				}

                // A binary response is copied whole into memory and returned as a byte array
                // instead of being parsed as JSON.
                var typeIsByteArray = typeof(T) == typeof(byte[]);

                if (typeIsByteArray == true)
                {
                    var responseStream = await response.Content.ReadAsStreamAsync();
                    var outputStream = new MemoryStream();
                    responseStream.CopyTo(outputStream);
                    return (T)((object)outputStream.ToArray());
                }

                var responseString = await response.Content.ReadAsStringAsync();

                // Any other T is deserialized from the JSON body.
                var deserialized = JsonConvert.DeserializeObject<T>(responseString);

                return deserialized;
                
			}
			catch (TaskCanceledException)
			{
				// An HttpClient timeout surfaces as TaskCanceledException; status 0 makes it count
				// as a network error.
				throw new YeouijuException("Timeout fetching {0}".F(url), 0, (string)null);
			}
            catch (RecursiveJsonException)
            {
                // This catch comes before the general handler below so that the loop error reaches
                // the caller unchanged.
                throw;
            }			
			catch (Exception e)
			{
				var inner = e.InnerException;
				// A failed host lookup is also turned into a status-0 network error; everything
				// else is rethrown.
				if (inner != null && inner.Message.Contains("No address associated with hostname"))
					throw new YeouijuException(inner.Message, 0, (string)null);

				throw;
			}
		}

		public async Task<string> RegisterForDeviceTokenAsync()
		{
			// Registration is posted without authentication because registration is what yields
			// the device token.
			var username = RawIdentity.NormalizeUsername(Yeouiju.Sensor.SystemUsername);
			// ClientVersion joins the reported version name and the source revision as
			// "name:revision".
			var registration = new YJRegistration { UserName = username, Platform = HardwarePlatform.RawPlatform.ToString(), ClientVersion = "{0}:{1}".F(Yeouiju.GetReportedVersionName(), Yeouiju.SCM_REVISION) };
			var result = await PostAsync<YJDeviceRegistration>("op/register", false, registration);

			var warnings = result.RejectionReasons;
			if (warnings != null && warnings.Count > 0) {
				Logger.WriteLine("Registration warnings: {0} --> {1}", username, string.Join("; ", warnings));
				// Only the first warning is shown to the user; any others are only logged.
				if (warnings.Count > 1)
					Logger.WriteLine("Multiple warnings ... ignoring all but first: {0}", string.Join("; ", warnings));
				var message = warnings[0];
				if (!string.IsNullOrWhiteSpace(message)) {
					var warning = Vernacular.Catalog.GetString ("Unable to register your account ({0}):\n{1}");
					Logger.WriteLine("registration warning: {0} --> {1}", username, message);
					// The localized template receives the device phone number and the localized
					// warning text, and the result becomes the app's user message.
					App.Shared.UserMessage = App.Shared.FormatResourceString(warning, HardwarePlatform.PhoneNumber, Vernacular.Catalog.GetString (message));
				}
			}

			// The token is returned, not stored; this method does not assign DeviceToken itself.
			return result.DeviceToken;
		}

		public SQLite.SQLiteConnection CreateDatabaseConnection()
		{
			return DatabaseHelpers.Connect();
		}
	}

	public class ClientAuthenticationException : Exception
	{
		public ClientAuthenticationException(string message) : base(message)
		{
		}
	}

	public class YeouijuException : Exception
	{
		/// <summary>
		/// HTTP status of the failed response, or 0 for timeouts and failed host lookups.
		/// </summary>
		public readonly int Status;
		public readonly string Reason;

		public YeouijuException(string message, int status, Exception inner) : base(message, inner) {}
		public YeouijuException(string message, int status, string reason) : base(message)
		{
			this.Status = status;
			this.Reason = reason;
		}

		public bool IsNetworkError
		{
			get
			{
				// True for a status of 0 or below, meaning no HTTP response was received: a
				// timeout gives 0 and true, while a 404 gives false.
				return this.Status <= 0;
			}
		}
	}
}
