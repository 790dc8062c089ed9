/*
 * Flickr OAuth 1.0a state for the app. Credentials are stored as JSON in the "apps" preferences
 * and cached in a static field. The authenticator saves them once sign-in succeeds, and request
 * signing reads them back. RefreshFlickrAuthenticator must run, and sign-in must succeed, before
 * signing has anything to use. Nested data contracts map Flickr's JSON and XML replies for
 * uploads, login tests, permissions and photo sets.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Xamarin.Auth;

namespace Core.PhotoStorage
{
    public static partial class SharedFlickrUtil
    {
        public static OAuth1Authenticator FlickrAuthenticator { get; private set; }
        /// <summary>
        /// Cache behind Credentials, which stays null until it is loaded from preferences or
        /// assigned.
        /// </summary>
        private static FlickrCredentials _Credentials;
        public static FlickrCredentials Credentials
        {
            get
            {
                // The getter and setter share the type object as their lock, so loading and saving
                // cannot interleave across threads.
                lock (typeof(SharedFlickrUtil))
                {
                    // If nothing is stored, the cache stays null, so every later read queries
                    // preferences again until credentials are set.
                    if (_Credentials == null)
                    {
                        AppPreferences apps = AppPreferences.Load("apps");
                        string cfj = apps.Get<string>("FlickrCredentials", null);

                        if (cfj != null)
                        {
                            _Credentials = JsonUtils.DeserializeObject<FlickrCredentials>(cfj);
                        }
                    }

                    return _Credentials;
                }
            }
            private set
            {
                lock (typeof(SharedFlickrUtil))
                {
                    // A null value clears the stored entry. The preference is written before the
                    // cache changes.
                    string cfj = value == null ? null : JsonUtils.SerializeObject(value);
                    AppPreferences.Load("apps")
                                  .Edit()
                                  .Set("FlickrCredentials", cfj)
                                  .Save();
                    _Credentials = value;
                }
            }
        }

        public static void RefreshFlickrAuthenticator(EventHandler<AuthenticatorCompletedEventArgs> completedEvents,
                                                      EventHandler<AuthenticatorErrorEventArgs> errorEvents)
        {

            // Each call replaces the authenticator, and the handlers below attach only to the new
            // instance. The perms=write query asks Flickr for write access.
            FlickrAuthenticator = new OAuth1Authenticator(
                consumerKey: "YOUR_FLICKR_CONSUMER_KEY",
                consumerSecret: "YOUR_FLICKR_CONSUMER_SECRET",
                requestTokenUrl: new Uri("https://www.flickr.com/services/oauth/request_token"),
                authorizeUrl: new Uri("https://www.flickr.com/services/oauth/authorize?perms=write"),
                accessTokenUrl: new Uri("https://www.flickr.com/services/oauth/access_token"),
                callbackUrl: new Uri("http://www.app.example"),
                getUsernameAsync: null);


            // If authorization succeeds or is canceled, .Completed will be fired.
            FlickrAuthenticator.Completed += (sender, eventArgs) => {

                // Completed also fires when the user cancels, so credentials are saved only when
                // IsAuthenticated is true.
                if (eventArgs.IsAuthenticated)
                {
                    Credentials = new FlickrCredentials(eventArgs.Account);
                }
            };

            // This is subscribed after the saving handler, and multicast delegates run in
            // subscription order, so caller handlers see Credentials already set.
            FlickrAuthenticator.Completed += completedEvents;
            FlickrAuthenticator.Error += errorEvents;
        }

        /// <returns>The signature.</returns>
        /// <param name="url">URL.</param>
        /// <param name="method">Method.</param>
        /// <param name="normalized_url">Normalized URL.</param>
        /// <param name="normalized_params">Normalized parameters.</param>
        /// <param name="auth_header">Auth header.</param>
        private static string GenerateSignature(string url, string method, out string normalized_url, out string normalized_params, out string auth_header)
        {
            // Stored credentials are required; without them c is null and the member reads throw.
            // Each call signs with HMAC-SHA1 using a fresh timestamp and nonce, and returns the
            // normalised URL, parameters and auth header through out parameters.
            var c = Credentials;
            return OAuth1Util.GenerateSignature(new Uri(url), c.ConsumerToken, c.ConsumerSecret, c.AccessToken, c.AccessSecret,
                                                method, OAuth1Util.GenerateTimeStamp(), OAuth1Util.GenerateNonce(),
                                                signatureType: OAuth1Util.SignatureTypes.HMACSHA1,
                                                normalizedUrl: out normalized_url,
                                                normalizedParameters: out normalized_params,
                                                authHeader: out auth_header);
        }

        #region api calls

        /// <summary>
        /// Exception type for Flickr call failures that carries only a message.
        /// </summary>
        public class FlickrException : Exception
        {
            public FlickrException(string msg) : base(msg)
            {
            }
        }
        #endregion 

        #region Data Contracts

        /// <summary>
        /// JsonUtils serialises this into preferences, and the DataMember names become its JSON
        /// keys.
        /// </summary>
        [DataContract]
        public class FlickrCredentials
        {
            [DataMember(Name="consumer_token")]
            public string ConsumerToken;
            [DataMember(Name = "consumer_secret")]
            public string ConsumerSecret;
            [DataMember(Name = "access_token")]
            public string AccessToken;
            [DataMember(Name = "access_secret")]
            public string AccessSecret;

            public FlickrCredentials() {}

            /// <summary>
            /// Copies the four OAuth values from the account's properties, so the account has to
            /// carry all four keys.
            /// </summary>
            public FlickrCredentials (Account account)
            {
                ConsumerToken = account.Properties["oauth_consumer_key"];
                ConsumerSecret = account.Properties["oauth_consumer_secret"];
                AccessToken = account.Properties["oauth_token"];
                AccessSecret = account.Properties["oauth_token_secret"];
            }
        }

        /// <summary>
        /// Maps an XML upload reply: an rsp root with a stat attribute, a photoid element, and an
        /// err element with code and msg attributes.
        /// </summary>
        [DataContract]
        [XmlRoot("rsp")]
        public class UploadResponse
        {
            [XmlAttribute("stat")]
            [DataMember]
            public string Status;
            [XmlElement("photoid")]
            [DataMember]
            public string PhotoId;

            [XmlElement("err")]
            [DataMember]
            public UploadResponseError Error;

            [DataContract]
            public class UploadResponseError
            {
                [XmlAttribute("code")]
                [DataMember]
                public int Code;
                [DataMember]
                [XmlAttribute("msg")]
                public string Message;
            }
        }

        /// <summary>
        /// JSON login-test reply carrying stat, the user id, and code and message fields.
        /// </summary>
        [DataContract]
        public class TestLoginResponse
        {
            [DataMember(Name="stat")]
            public string Status;
            [DataMember(Name = "user")]
            public UserInfo User;
            [DataMember(Name = "code")]
            public int Code;
            [DataMember(Name = "message")]
            public string message;

            [DataContract]
            public class UserInfo
            {
                [DataMember(Name = "id")]
                public string Id;
            }
        }

        [DataContract]
        public class SetPermissionResponse
        {
            [DataMember(Name="stat")]
            public string Status;
            /// <summary>
            /// The photo id's text arrives under the _content key, next to its secret values.
            /// </summary>
            [DataMember(Name = "photoid")]
            public PhotoId User;

            [DataContract]
            public class PhotoId
            {
                [DataMember(Name="_content")]
                public string Content;
                [DataMember(Name = "secret")]
                public string Secret;
                [DataMember(Name = "originalsecret")]
                public string OriginalSecret;
            }
        }

        /// <summary>
        /// Members take the values 0 to 3 in declared order.
        /// </summary>
        public enum Permission
        {
            Public,
            OnlyYou,
            Friends,
            Family,
        }

        /// <summary>
        /// JSON reply to creating a photo set, with the status and the new set's id and address.
        /// </summary>
        [DataContract]
        public class CreatePhotoSetResponse
        {
            [DataMember(Name="stat")]
            public string Status;
            [DataMember(Name = "photoset")]
            public PhotoSet PhotoSet;
        }

        [DataContract]
        public class PhotoSet
        {
            [DataMember(Name="id")]
            public string id;
            [DataMember(Name = "url")]
            public string Url;
        }

        /// <summary>
        /// JSON reply to adding a photo to a set, with the status and an optional err object
        /// holding code and msg.
        /// </summary>
        [DataContract]
        public class AddPhotoToSetResponse
        {
            [DataMember(Name = "stat")]
            public string Status;
            [DataMember(Name = "err")]
            public AddPhotoToSetResponseError Error;

            [DataContract]
            public class AddPhotoToSetResponseError
            {
                [DataMember(Name = "code")]
                public int Code;
                [DataMember(Name = "msg")]
                public string Message;
            }
        }
        #endregion
    }
}
