using System.Net.Http;

namespace Core.CoreShared.ImageSearch
{
	/// <summary>
	/// The HTTP client the image searches send through: the app's shared client (StallableHttp),
	/// held while the connection is stalled like every other request.
	/// </summary>
	static class Services
	{
		public static HttpClient SharedHttpClient {
			get { return StallableHttp.Client; }
		}
	}
}
