/*
 * Talks to the Drive v2 REST API. Each request is a GET built by Get with a bearer token and sent
 * through StallableHttp.Client. The finished task then passes through MapException, which returns
 * a successful response or throws an exception chosen by status code. ListFolder and
 * GetAvailableQuota deserialize the JSON body with CloudSerializer, while GetFileContent returns
 * the response itself. No state is kept between calls.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Gartevia;

namespace Core.CloudStorage.GoogleDrive
{
	/// <summary>
	/// Requests to the Google Drive API (v2), each sent with the config's access token.
	/// </summary>
	public static class GoogleDriveHelperBase
	{
		const string FilesUrl = "https://www.googleapis.com/drive/v2/files";
		const string AboutUrl = "https://www.googleapis.com/drive/v2/about";

		/// <summary>
		/// Only the two quota fields are read, under their JSON key names.
		/// </summary>
		[DataContract]
		class GoogleDriveAbout
		{
			[DataMember(Name = "quotaBytesTotal")]
			public long QuotaBytesTotal;

			[DataMember(Name = "quotaBytesUsed")]
			public long QuotaBytesUsed;
		}

		/// <summary>
		/// Turns a finished send into its response or a typed exception, as the Box and OneDrive
		/// helpers do: retryable failures become TemporaryExceptions, the rest PermanentExceptions.
		/// </summary>
		public static HttpResponseMessage MapException(string path, Task<HttpResponseMessage> rt)
		{
			// A faulted send carries an AggregateException. If it wraps a WebException or
			// HttpRequestException, that becomes a NetworkException naming the path; any other
			// inner exception is rethrown as it is.
			if (rt.Exception != null) {
				if (rt.Exception.InnerException is WebException || rt.Exception.InnerException is HttpRequestException)
					throw new NetworkException(string.Format("network access failed for google drive {0}", path), rt.Exception.InnerException);
				throw rt.Exception.InnerException;
			}

			var resp = rt.Result;
			if (resp.IsSuccessStatusCode)
				return resp;

			string message = resp.ReasonPhrase;
			// The body is appended to the reason phrase. If reading it fails, the failure is
			// logged and the reason phrase alone is used. For example, a 404 with reason "Not
			// Found" throws with the message "file not found <path>: Not Found: <body>".
			try {
				message = message + ": " + resp.Content.ReadAsStringAsync().Result;
			} catch (Exception e) {
				Logger.WriteLine("There was a problem when reading as string the reply content, {0}", e);
			}

			switch (resp.StatusCode) {
			case HttpStatusCode.BadRequest:
				throw new PermanentException("bad request for google drive " + path + ": " + message);
			case HttpStatusCode.Unauthorized:
				throw new TokenExpiredException("token expired for google drive " + path + ": " + message);
			case HttpStatusCode.Forbidden:
				throw new PermanentAccountException("forbidden for google drive " + path + ": " + message);
			case HttpStatusCode.NotFound:
				throw new MissingException("file not found " + path + ": " + message);
			case HttpStatusCode.TooManyRequests:
				throw new NetworkException("rate limited " + path + ": " + message);
			case HttpStatusCode.InternalServerError:
			case HttpStatusCode.BadGateway:
			case HttpStatusCode.ServiceUnavailable:
				throw new NetworkException("google drive server error " + path + ": " + message);
			}
			// Any other failing status, such as 409 or 504, ends here as a PermanentException
			// naming the status.
			throw new PermanentException("google drive unknown error " + resp.StatusCode + " " + path + ": " + message);
		}

		static HttpRequestMessage Get(LDCloudConfig config, string uri)
		{
			var req = new HttpRequestMessage(HttpMethod.Get, uri);
			// The token is read from config on every call, so a refreshed token in the same config
			// is used by the next request.
			req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", config.AccessToken);
			return req;
		}

		/// <summary>
		/// Lists every child of the folder that is not in the trash, following the pages the
		/// service hands out.
		/// </summary>
		public static async Task<GoogleDriveFolderItems> ListFolder(CancellationToken cancellationToken, LDCloudConfig config, string folder_id)
		{
			// The whole search expression is escaped once, so its quotes, spaces and '=' survive
			// in the query string.
			var query = Uri.EscapeDataString(string.Format("'{0}' in parents and trashed = false", folder_id));
			GoogleDriveFolderItems result = null;
			string pageToken = null;
			do {
				var uri = FilesUrl + "?maxResults=1000&q=" + query;
				if (pageToken != null)
					uri += "&pageToken=" + Uri.EscapeDataString(pageToken);

				GoogleDriveFolderItems page;
				using (var req = Get(config, uri))
				using (var msg = await StallableHttp.Client.SendAsync(req, HttpCompletionOption.ResponseContentRead, cancellationToken).ContinueWith(t => MapException(string.Format("folder_id: {0}", folder_id), t)))
				using (var response = await msg.Content.ReadAsStreamAsync()) {
					page = CloudSerializer.JsonDeserialize<GoogleDriveFolderItems>(response);
				}

				// The first page becomes the result, and the items of later pages are appended to
				// it. For example, 2,300 children returned as 1,000, 1,000 and 300 take three
				// requests and leave 2,300 entries.
				if (result == null)
					result = page;
				else
					result.Items.AddRange(page.Items);
				// A null NextPageToken ends the loop, so an empty or single-page folder costs
				// exactly one request.
				pageToken = page.NextPageToken;
			} while (pageToken != null);

			return result;
		}

		/// <summary>
		/// The caller owns the returned response; its content is the file's bytes.
		/// </summary>
		public static Task<HttpResponseMessage> GetFileContent(CancellationToken cancellationToken, LDCloudConfig config, string file_id)
		{
			var uri = string.Format("{0}/{1}?alt=media", FilesUrl, Uri.EscapeDataString(file_id));
			// ResponseHeadersRead lets the task finish once the headers arrive, leaving the body
			// unbuffered to be read from the response content. Errors name the full URI as their
			// path.
			return StallableHttp.Client.SendAsync(Get(config, uri), HttpCompletionOption.ResponseHeadersRead, cancellationToken).ContinueWith(t => MapException(uri, t));
		}

		public static async Task<CloudQuota> GetAvailableQuota(CancellationToken cancellationToken, LDCloudConfig config)
		{
			GoogleDriveAbout about;
			using (var req = Get(config, AboutUrl + "?fields=quotaBytesTotal%2CquotaBytesUsed"))
			using (var msg = await StallableHttp.Client.SendAsync(req, HttpCompletionOption.ResponseContentRead, cancellationToken).ContinueWith(t => MapException(AboutUrl, t)))
			using (var response = await msg.Content.ReadAsStreamAsync()) {
				about = CloudSerializer.JsonDeserialize<GoogleDriveAbout>(response);
			}
			// Available space is total minus used. For example, a total of 15,000,000,000 and used
			// of 4,000,000,000 give CloudQuota(11,000,000,000, 4,000,000,000).
			return new CloudQuota(about.QuotaBytesTotal - about.QuotaBytesUsed, about.QuotaBytesUsed);
		}
	}
}
