/*
 * Keeps OneDrive sign-in state in static members shared by the whole process.
 * RefreshOneDriveAuthenticator builds an OAuth2 authenticator, and its success handler stores the
 * signed-in account. Configuration then copies that account's access and refresh tokens into a new
 * cloud config, so it must run only after a successful authentication, because it dereferences the
 * stored account. RequestServerToRefreshToken queues a refresh request to the server on the
 * message processor.
 */
using System;
using Gartevia;
using Core.Model;
using Core.Messaging;
using Xamarin.Auth;
using Vernacular;
using System.Runtime.Serialization.Json;
using SndCloudStorageItem = Gartevia.LDCloudConfig;
using Core.Util;
using Newtonsoft.Json;

namespace Core.CloudStorage
{
    public static class SharedOneDriveUtil
    {
        public static OAuth2Authenticator OneDriveAuthenticator { get; private set; }
	    static Account _UserAccount;
        public static void RequestServerToRefreshToken(LDCloudConfig config)
        {
	        Logger.WriteLine("onedrive send token refreshing request to server");
            // The returned task is not awaited here, so this method does not wait for the request
            // to be sent.
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, new LDRefreshCloudConfigRequest(), null)
            );
        }

		public static void RefreshOneDriveAuthenticator(EventHandler<AuthenticatorCompletedEventArgs> completedEvents, EventHandler<AuthenticatorErrorEventArgs> errorEvents )
		{
			// Each call replaces the authenticator; handlers attached to the previous instance
			// stay with that instance.
			OneDriveAuthenticator =  new OAuth2Authenticator(
"YOUR_ONEDRIVE_CLIENT_ID",
"YOUR_ONEDRIVE_CLIENT_SECRET",
"wl.skydrive, wl.offline_access, wl.skydrive_update",
new Uri("https://login.live.com/oauth20_authorize.srf"),
new Uri("https://login.live.com/oauth20_desktop.srf"),
new Uri("https://login.live.com/oauth20_token.srf"));
			OneDriveAuthenticator.Title = Catalog.GetString("Authenticate");

			// This handler is registered before the caller's completedEvents, so _UserAccount is
			// already set when the caller's handler runs and can call Configuration.
			OneDriveAuthenticator.Completed += (sender, eventArgs) => {
				if (eventArgs.IsAuthenticated)
				{
					_UserAccount = eventArgs.Account;
				}
			};

			OneDriveAuthenticator.Completed += completedEvents;
			OneDriveAuthenticator.Error += errorEvents;
		}

	    public static Gartevia.LDCloudConfig Configuration()
	    {
		    var config = new Gartevia.LDCloudConfig();
		    config.Provider = CloudStorageItem.ServiceType.OneDrive.ToString();
		    config.BlobsFolder = "files";
		    config.AccessToken = _UserAccount.Properties["access_token"];
		    config.AccessSecret = string.Empty;
		    config.ConsumerToken = "YOUR_ONEDRIVE_CLIENT_ID";
		    config.ConsumerSecret = "YOUR_ONEDRIVE_CLIENT_SECRET";
		    config.Certificate = "omlet";
		    config.RefreshToken = _UserAccount.Properties["refresh_token"];
		    // long.Parse throws if expires_in is missing from the account properties or is not
		    // numeric.
		    config.Expiration = long.Parse(_UserAccount.Properties["expires_in"]);
		    return config;
	    }
    }
}
