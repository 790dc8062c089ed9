/*
 * Drives Google Drive sign-in through a Xamarin.Auth OAuth2 authenticator and turns the resulting
 * account into an LDCloudConfig. RefreshGoogleDriveAuthenticator builds a fresh authenticator
 * whose completion handler records the signed-in account in _UserAccount. Configuration reads that
 * account, so it works only after a successful completion. RequestServerToRefreshToken instead
 * asks the server, through the messaging pipeline, to refresh the stored cloud config.
 */
using System;
using Xamarin.Auth;
using Gartevia;
using Core.Model;
using Core.Messaging;

namespace Core.CloudStorage
{
    public static class SharedGoogleDriveUtil
    {
        /// <summary>
        /// Holds the account from the last authenticated completion; building a new authenticator
        /// does not clear it, and it stays null until the first success.
        /// </summary>
        private static Account _UserAccount;

        /// <summary>
        /// Gets the google drive authenticator.
        /// </summary>
        /// <value>The google drive authenticator.</value>
        public static OAuth2Authenticator GoogleDriveAuthenticator { get; private set; }

        /// <summary>
        /// we may meet this strange bug that google drive token could be refreshed incorrectly. this is for debugging purpose
        /// it seems the refresh token issued for android client has this issue.
        /// </summary>
        /// <param name="config">Config.</param>
        public static void RequestServerToRefreshToken(LDCloudConfig config)
        {
            Logger.WriteLine("google drive send token refreshing request to server, has refresh token: {0}, has access token: {1} ", !string.IsNullOrEmpty(config.RefreshToken), !string.IsNullOrEmpty(config.AccessToken));
            // The control message is sent from the message processor's thread; this method returns
            // once the action is queued, before anything is sent.
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, new LDRefreshCloudConfigRequest());
            });            
        }

        public static void RefreshGoogleDriveAuthenticator(EventHandler<AuthenticatorCompletedEventArgs> completedEvents, EventHandler<AuthenticatorErrorEventArgs> errorEvents)
        {
            GoogleDriveAuthenticator = new OAuth2Authenticator(
                    "GOOGLE_CLIENT_ID.apps.googleusercontent.com",
                    "GOOGLE_CLIENT_SECRET",
                    "https://www.googleapis.com/auth/drive",
                    new Uri("https://accounts.google.com/o/oauth2/auth"),
                    new Uri("urn:ietf:wg:oauth:2.0:oob:auto"),
                    new Uri("https://accounts.google.com/o/oauth2/token"), 
                    "access_type=offline",
                    null);
            GoogleDriveAuthenticator.Title = Vernacular.Catalog.GetString("Authenticate");
            // Subscribed before the caller's handler, and a multicast event calls handlers in
            // subscription order, so _UserAccount is already set when completedEvents runs and may
            // call Configuration.
            GoogleDriveAuthenticator.Completed += (object sender, AuthenticatorCompletedEventArgs eventArgs) =>
            {
                if (eventArgs.IsAuthenticated)
                {
                    _UserAccount = eventArgs.Account;
                }
            };
            GoogleDriveAuthenticator.Completed += completedEvents;
            GoogleDriveAuthenticator.Error += errorEvents;
        }

        public static LDCloudConfig Configuration()
        {
            LDCloudConfig config = new LDCloudConfig();
            config.Provider = CloudStorageItem.ServiceType.GoogleDrive.ToString();
            config.BlobsFolder = "files";
            // Each Properties lookup throws KeyNotFoundException if the token response lacked that
            // key.
            config.AccessToken = _UserAccount.Properties["access_token"];
            config.AccessSecret = string.Empty;
            config.ConsumerToken = "GOOGLE_CLIENT_ID.apps.googleusercontent.com";
            config.ConsumerSecret = "GOOGLE_CLIENT_SECRET";
            config.Certificate = "elvora";
            config.RefreshToken = _UserAccount.Properties["refresh_token"];
            // expires_in is stored as given, for example "3600" becomes 3600, the token lifetime
            // in seconds under OAuth 2.0; a non-numeric value makes long.Parse throw.
            config.Expiration = long.Parse(_UserAccount.Properties["expires_in"]);
            return config;
        }
    }
}
