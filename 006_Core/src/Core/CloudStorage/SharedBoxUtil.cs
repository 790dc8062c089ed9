/*
 * Drives Box sign-in through an OAuth2 authenticator and turns the signed-in account into a cloud
 * configuration. RefreshBoxAuthenticator must run, and its authentication must succeed, before
 * Configuration is called, because Configuration reads tokens from the account that the completion
 * handler stores in shared static state.
 */
using System;
using System.Text;
using Xamarin.Auth;
using Chaos.NaCl;
using Newtonsoft.Json;
using System.Net.Http;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using Gartevia;
using Vernacular;

namespace Core.CloudStorage
{
	public static class SharedBoxUtil
	{
		/// <summary>
		/// Set only when a Completed event reports success, and null until then; a later refresh
		/// keeps the last successful account.
		/// </summary>
		private static Account _UserAccount;

		private const string BoxClientId = "YOUR_BOX_CLIENT_ID";
		private const string BoxClientSecret = "YOUR_BOX_CLIENT_SECRET";

		public static OAuth2Authenticator BoxAuthenticator {
			get;
			private set;
		}

		public static void RefreshBoxAuthenticator(EventHandler<AuthenticatorCompletedEventArgs> completedEvents, EventHandler<AuthenticatorErrorEventArgs> errorEvents)
		{
			BoxAuthenticator = new OAuth2Authenticator(
				clientId: BoxClientId,
				clientSecret: BoxClientSecret,
				scope: string.Empty,
				authorizeUrl: new Uri("https://www.box.com/api/oauth2/authorize"),
				redirectUrl: new Uri("https://app.box.com/services/omlet"),
				accessTokenUrl: new Uri("https://www.box.com/api/oauth2/token")
			);
			BoxAuthenticator.Title = Catalog.GetString("Authenticate");
			// Subscribed before the caller's handler, so the account is already stored when
			// completedEvents runs and can call Configuration.
			BoxAuthenticator.Completed += (object sender, AuthenticatorCompletedEventArgs eventArgs) => {
				if (eventArgs.IsAuthenticated) _UserAccount = eventArgs.Account;
			};
			BoxAuthenticator.Completed += completedEvents;
			BoxAuthenticator.Error += errorEvents;
		}
		/// <summary>
		/// Throws if no authentication has succeeded yet, since _UserAccount is then null;
		/// expires_in is parsed as a whole number and copied without conversion.
		/// </summary>
		public static Gartevia.LDCloudConfig Configuration()
		{
			return new Gartevia.LDCloudConfig
			{
				Provider = CloudStorageItem.ServiceType.Box.ToString(),
				BlobsFolder = "files",
				AccessToken = _UserAccount.Properties["access_token"],
				AccessSecret = string.Empty,
				ConsumerToken = BoxClientId,
				ConsumerSecret = BoxClientSecret,
				Certificate = "omlet",
				RefreshToken = _UserAccount.Properties["refresh_token"],
				Expiration = long.Parse(_UserAccount.Properties["expires_in"])
			};
		}
	}
}
