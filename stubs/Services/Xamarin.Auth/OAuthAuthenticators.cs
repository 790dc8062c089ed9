// Stand-in for Xamarin.Auth's OAuth1Authenticator and OAuth2Authenticator: they keep the
// service's addresses and keys they are given; the sign-in itself ends cancelled (see
// Authenticator.cs).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class OAuth1Authenticator : Authenticator
    {
        /// <summary>
        /// getUsernameAsync is dropped here, unlike Xamarin.Auth, which keeps it to look up the
        /// account's user name after sign-in succeeds.
        /// </summary>
        public OAuth1Authenticator(string consumerKey, string consumerSecret, Uri requestTokenUrl, Uri authorizeUrl, Uri accessTokenUrl, Uri callbackUrl, GetUsernameAsyncFunc getUsernameAsync = null)
        {
            if (string.IsNullOrEmpty(consumerKey))
                throw new ArgumentException("consumerKey must be provided", "consumerKey");
            if (string.IsNullOrEmpty(consumerSecret))
                throw new ArgumentException("consumerSecret must be provided", "consumerSecret");
            if (requestTokenUrl == null)
                throw new ArgumentNullException("requestTokenUrl");
            if (authorizeUrl == null)
                throw new ArgumentNullException("authorizeUrl");
            if (accessTokenUrl == null)
                throw new ArgumentNullException("accessTokenUrl");
            if (callbackUrl == null)
                throw new ArgumentNullException("callbackUrl");
            _ConsumerKey = consumerKey;
            _ConsumerSecret = consumerSecret;
            _RequestTokenUrl = requestTokenUrl;
            _AuthorizeUrl = authorizeUrl;
            _AccessTokenUrl = accessTokenUrl;
            _CallbackUrl = callbackUrl;
        }

        readonly string _ConsumerKey;
        readonly string _ConsumerSecret;
        readonly Uri _RequestTokenUrl;
        readonly Uri _AuthorizeUrl;
        readonly Uri _AccessTokenUrl;
        readonly Uri _CallbackUrl;
    }

    public class OAuth2Authenticator : Authenticator
    {
        // extraParameters is added to the address of the sign-in page (name=value&…).
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, string extraParameters = null, GetUsernameAsyncFunc getUsernameAsync = null)
        {
            // Here too getUsernameAsync is ignored, unlike Xamarin.Auth.
            if (string.IsNullOrEmpty(clientId))
                throw new ArgumentException("clientId must be provided", "clientId");
            if (authorizeUrl == null)
                throw new ArgumentNullException("authorizeUrl");
            if (redirectUrl == null)
                throw new ArgumentNullException("redirectUrl");
            if (accessTokenUrl == null)
                throw new ArgumentNullException("accessTokenUrl");
            _ClientId = clientId;
            _ClientSecret = clientSecret;
            _Scope = scope ?? string.Empty;
            _AuthorizeUrl = authorizeUrl;
            _RedirectUrl = redirectUrl;
            _AccessTokenUrl = accessTokenUrl;
            _ExtraParameters = extraParameters;
        }

        readonly string _ClientId;
        readonly string _ClientSecret;
        readonly string _Scope;
        readonly Uri _AuthorizeUrl;
        readonly Uri _RedirectUrl;
        readonly Uri _AccessTokenUrl;
        readonly string _ExtraParameters;
    }
}
