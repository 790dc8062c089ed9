/*
 * Produces an HMAC-SHA1 OAuth 1.0a signature and header. Callers get fresh values from
 * GenerateTimeStamp and GenerateNonce and pass them to GenerateSignature. That method merges the
 * oauth pairs with the URL's query pairs, encodes, sorts and signs them, and also returns the
 * pieces it signed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Core.PhotoStorage
{
    /// <summary>
    /// Signs a request the OAuth 1.0a way (RFC 5849), as Flickr's API wants it: the method, the
    /// normalized address and the sorted parameters are signed with the consumer and token secrets.
    /// </summary>
    public static class OAuth1Util
    {
        public enum SignatureTypes
        {
            HMACSHA1,
        }

        /// <summary>
        /// Percent-encodes every byte of the UTF-8 text except RFC 3986's unreserved characters.
        /// </summary>
        static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value ?? string.Empty))
            {
                // Each UTF-8 byte is tested as a char, so every byte of a multi-byte character
                // (0x80 and above) fails the test and is escaped on its own; for example, é
                // becomes %C3%A9.
                var c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                    sb.Append(c);
                else
                    sb.AppendFormat("%{0:X2}", b);
            }
            return sb.ToString();
        }

        public static string GenerateTimeStamp()
        {
            // Whole seconds since the Unix epoch in UTC, with the fraction cut off, as a decimal
            // string.
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
        }

        public static string GenerateNonce()
        {
            // 16 bytes from a cryptographic generator, written as 32 lowercase hex characters.
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Returns the signature; normalizedUrl and normalizedParameters are the parts it was made
        /// from, and authHeader is the Authorization header that carries it.
        /// </summary>
        public static string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
                                               string httpMethod, string timeStamp, string nonce, SignatureTypes signatureType,
                                               out string normalizedUrl, out string normalizedParameters, out string authHeader)
        {
            var oauth = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("oauth_consumer_key", consumerKey),
                new KeyValuePair<string, string>("oauth_nonce", nonce),
                new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"),
                new KeyValuePair<string, string>("oauth_timestamp", timeStamp),
                new KeyValuePair<string, string>("oauth_version", "1.0"),
            };
            if (!string.IsNullOrEmpty(token))
                oauth.Add(new KeyValuePair<string, string>("oauth_token", token));

            var parameters = new List<KeyValuePair<string, string>>(oauth);
            // Query pairs are unescaped here and encoded again below, so they are signed in the
            // same form as the oauth values; a pair with no '=' gets an empty value.
            foreach (var pair in url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                parameters.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty));
            }

            normalizedUrl = url.Scheme.ToLowerInvariant() + "://" + url.Host.ToLowerInvariant();
            if (!url.IsDefaultPort)
                normalizedUrl += ":" + url.Port;
            normalizedUrl += url.AbsolutePath;

            // Pairs are sorted ordinally by encoded key and then by encoded value, so repeated
            // keys still sort in a fixed order.
            normalizedParameters = string.Join("&", parameters
                .Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));

            var baseString = httpMethod.ToUpperInvariant() + "&" + Encode(normalizedUrl) + "&" + Encode(normalizedParameters);
            string signature;
            // The key is the encoded consumer secret, then '&', then the encoded token secret; a
            // null or empty token secret leaves the key ending in '&'.
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret) + "&" + Encode(tokenSecret))))
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));

            // The signature is added only after signing, so it appears in the header but never in
            // its own base string; the header lists the oauth pairs in the order they were added,
            // unsorted.
            oauth.Add(new KeyValuePair<string, string>("oauth_signature", signature));
            authHeader = "OAuth " + string.Join(", ", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
            return signature;
        }
    }
}
