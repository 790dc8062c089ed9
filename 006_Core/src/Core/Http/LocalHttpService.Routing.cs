using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace Core.Http {
	public partial class LocalHttpService {
		/// <summary>
		/// Serves BaseUrl/{token}/{method}/{arguments...}: the [HttpBridged] method of that name
		/// and argument count on the provider registered under the token gets the path segments
		/// as its arguments, and what it returns (a stream or bytes) is the reply. A provider,
		/// method or result that is not there is a 404.
		/// </summary>
		private static async Task HandleRequest(HttpListenerContext context) {
			var response = context.Response;
			try {
				var segments = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				object provider = null;
				if (segments.Length >= 2) {
					SafeWeakReference reference;
					lock (_Providers) {
						_Providers.TryGetValue(segments[0], out reference);
					}
					provider = reference == null ? null : reference.Target;
				}
				var arguments = segments.Skip(2).ToArray();
				var method = provider == null ? null : provider.GetType()
					.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == segments[1] && m.GetParameters().Length == arguments.Length && m.IsDefined(typeof(HttpBridgedAttribute), true));
				if (method == null) {
					response.StatusCode = (int)HttpStatusCode.NotFound;
					return;
				}

				var parameters = method.GetParameters();
				var values = new object[arguments.Length];
				for (int i = 0; i < arguments.Length; ++i) {
					values[i] = Convert.ChangeType(arguments[i], parameters[i].ParameterType);
				}
				var result = method.Invoke(provider, values);

				var attribute = (HttpBridgedAttribute)method.GetCustomAttribute(typeof(HttpBridgedAttribute), true);
				if (attribute.ContentType != null)
					response.ContentType = attribute.ContentType;
				if (attribute.NoCache)
					response.AddHeader("Cache-Control", "no-cache");

				var bytes = result as byte[];
				var stream = result as Stream;
				if (bytes != null) {
					await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
				} else if (stream != null) {
					using (stream) {
						await stream.CopyToAsync(response.OutputStream);
					}
				} else {
					response.StatusCode = (int)HttpStatusCode.NotFound;
				}
			} finally {
				response.Close();
			}
		}
	}
}
