/*
 * Extension method that replaces all headers on an HttpRequestMessage with a dictionary, sending
 * typed content headers to the body's collection and everything else to the request's.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Core
{
	public static class ApplyHeadersExtension {
		public static void ApplyHeaders (
			this HttpRequestMessage request, 
			Dictionary<string, string> headers)
		{
			// Both collections are cleared first, so headers from an earlier call never survive.
			request.Headers.Clear();

			if (request.Content != null)
			{
				request.Content.Headers.Clear();
			}

			foreach (var header in headers)
			{
				switch (header.Key)
				{
				case "Cache-Control":
					request.Headers.Add(header.Key, header.Value);
					break;
				// Content must be non-null for these three keys, and Content-Length must parse as
				// a long.
				case "Content-Length":
					request.Content.Headers.ContentLength = 
						long.Parse(header.Value);
					break;
				case "Content-MD5":
					request.Content.Headers.TryAddWithoutValidation(
						header.Key, header.Value);
					break;
				case "Content-Type":
					request.Content.Headers.ContentType =
						new System.Net.Http.Headers.MediaTypeHeaderValue(header.Value);
					break;
				default:
					request.Headers.TryAddWithoutValidation(
						header.Key, header.Value);
					break;
				}
			}
		}
	}
}
