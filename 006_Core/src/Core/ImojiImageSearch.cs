/*
 * Searches a remote image service and turns its JSON results into PreparedImage lists. SearchImoji
 * first makes sure an access token is cached by calling InternalAuthorization, which posts a
 * client-credentials request using a Basic header built from the client id and secret. It then
 * calls Search with that token, deserializes the body into the nested DataContract classes and
 * maps each result's "320" and "512" PNG URLs. The token sits in a static field shared by all
 * calls, and it is cleared whenever the search path throws so that the next call authorizes again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Core.CoreShared.ImageSearch;

namespace Core {
	public class ImojiImageSearch {
		/// <summary>
		/// Cached token response shared by every caller; null means the next SearchImoji call
		/// authorizes first.
		/// </summary>
		static ImojiAuthorization _AuthorizationInformation;

		public static async Task<List<PreparedImage>> SearchImoji (string searchTerm)
		{
			// If the token body deserializes to null, the AccessToken read below throws inside the
			// try, so the catch resets the cache and the error reaches the caller.
			await InternalAuthorization();

			try {
				var response = await Search (searchTerm, _AuthorizationInformation.AccessToken);
				var body = await response.Content.ReadAsStringAsync ();
				var results = JsonUtils.DeserializeObject<ImojiList> (body);

				var preparedImages = new List<PreparedImage> ();

				if (results == null) {
					return preparedImages;
				}

				// A missing results list throws here and goes to the outer catch, which also drops
				// the token.
				foreach (var image in results.Imojis) {
					try {
						// A missing urls or png object throws here and is caught per item, so only
						// that result is logged and skipped.
						var fullImageUrl = image.Urls.Images.FullImageUrl;
						var thumbnailUrl = image.Urls.Images.ThumbImageUrl;
						// Both dimensions are fixed at 512 whichever URL ends up as the full
						// image.
						int size = 512;

						// A thumbnail is required, and the full URL falls back to it; a result
						// with only a "320" entry gets the same URL for both.
						if (thumbnailUrl == null) {
							continue;
						}

						if (fullImageUrl == null)
							fullImageUrl = thumbnailUrl;

						preparedImages.Add (new PreparedImage (size, size, thumbnailUrl, fullImageUrl));
					} catch (Exception ex) {
						System.Console.WriteLine ("Error adding imoji: {0}", ex);
					}
				}

				return preparedImages;
			} catch (Exception) {
				// Any failure, such as a rejected token, discards the cached token before
				// rethrowing so the next search re-authorizes.
				_AuthorizationInformation = null;

				throw;
			}
		}

		static string CreateBasicAuthentication(string clientId, string secret)
		{
			// For example, id "a" and secret "b" give "a:b", whose UTF-8 bytes encode to "YTpi",
			// so the header value is "Basic YTpi".
			string valueToEncode = clientId + ":" + secret;
			var encodedValue = System.Text.Encoding.UTF8.GetBytes (valueToEncode);
			return "Basic " + System.Convert.ToBase64String (encodedValue);
		}

		public static async Task<HttpResponseMessage> Search (string query, string accessToken, int limit = 100, int offset = 0)
		{
			// The query is inserted as given, so the caller must URL-encode it; the defaults
			// request the first page of up to 100 results.
			var searchUrl = string.Format("https://api.imoji.io/v2/imoji/search?access_token={0}&query={1}&limit={2}&offset={3}", accessToken, query, limit.ToString(), offset.ToString());
			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Imoji-Sdk-Version", "0.1.0");

			// The response is returned without a status check, and SearchImoji parses whatever
			// body comes back.
			return await httpClient.GetAsync(new Uri(searchUrl));
		}

		public static async Task<HttpResponseMessage> Authorize(string clientId, string secret)
		{
			// Build authorization token request content
			var content = new List <KeyValuePair<string, string>>();
			content.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));
			HttpContent requestContent = new FormUrlEncodedContent(content);

			var request = new HttpRequestMessage ();
			request.RequestUri = new Uri("https://api.imoji.io/v2/oauth/token");
			request.Method = HttpMethod.Post;
			request.Content = requestContent;
		
			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Imoji-Sdk-Version", "0.1.0");
			// The credentials travel only in this header; the form body carries just grant_type.
			httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", CreateBasicAuthentication(clientId, secret));
			return await httpClient.SendAsync(request);
		}

		static async Task<ImojiAuthorization> InternalAuthorization()
		{
			// Authorizes only when the cache is empty; otherwise the cached token is reused.
			if (_AuthorizationInformation == null) {
				// This isn't set or has been reset
				var response = await ImojiImageSearch.Authorize("YOUR_IMOJI_CLIENT_ID", "YOUR_IMOJI_CLIENT_SECRET");
				var body = await response.Content.ReadAsStringAsync();
				_AuthorizationInformation = JsonUtils.DeserializeObject<ImojiAuthorization> (body);
			}

			return _AuthorizationInformation;
		}

		/// <summary>
		/// DataMember names give the JSON keys that these properties are matched to.
		/// </summary>
		[DataContract]
		public class ImojiAuthorization {
			[DataMember(Name="token_type")]
			public string TokenType{ get; set; }

			[DataMember(Name="access_token")]
			public string AccessToken{ get; set; }

			[DataMember(Name="expires_in")]
			public int Expiration{ get; set; }

			[DataMember(Name="refresh_token")]
			public string RefreshToken{ get; set; }
		}

		[DataContract]
		public class ImojiList {
			[DataMember(Name="results")]
			public List<ImojiData> Imojis { get; set; }
		}

		[DataContract]
		public class ImojiData {
			[DataMember(Name="tags")]
			public List<string> Tags{ get; set; }

			[DataMember(Name="urls")]
			public ImojiUrls Urls{ get; set; }
		}

		[DataContract]
		public class ImojiUrls {
			[DataMember(Name="png")]
			public ImojiImages Images{ get; set; }
		}

		[DataContract]
		public class ImojiImages {
			/// <summary>
			/// The "512" entry is treated as the full image and "320" as the thumbnail.
			/// </summary>
			[DataMember(Name="512")]
			public string FullImageUrl { get; set; }

			[DataMember(Name="320")]
			public string ThumbImageUrl { get; set; }
		}
	}
}
