/*
 * Receives an access token through the launch intent and, on each resume, waits for identity
 * confirmation. When PlatformUtils.IsGalvorio holds, it also registers the token as a Galvorio
 * OAuth2 token. The owned-identity count is handed to IdentityConfirmedAsync, and the activity
 * finishes through CompletedSignup once that task completes. OnPause cancels the per-resume token
 * source, which drops that continuation while the activity is in the background. A registration
 * failure shows a toast and, if the activity is still resumed, finishes it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using Core;
using Android.Views;
using Android.Content;
using Core.Messaging;
using Android.Accounts;
using Android.Content.PM;
using Core.Model;
using Android.Runtime;
using Org.Json;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Android.Preferences;
using Vernacular;

namespace App.Droid
{
	[Activity (Label="@string/SignUp", Icon="@drawable/ic_launcher", Theme="@style/Theme.AppCompat.Light.Translucent.NoTitleBar", LaunchMode=LaunchMode.SingleTask)]
	[IntentFilter(new[] { ActionGalvorioAuthComplete }, Categories=new []{ Intent.CategoryDefault })]
	public class GalvorioAuthActivity : BaseActivity
	{
		public const string ActionGalvorioAuthComplete = "zaldaria.intent.action.GALVORIO_AUTH_COMPLETE";
		public const string ExtraAccessToken = "zaldaria.intent.extra.GALVORIO_ACCESS_TOKEN";
		private string _AccessToken;

		// A new source is created on every resume and cancelled in OnPause, so each resume has its
		// own wait for confirmation.
		private CancellationTokenSource _InstanceCancellationSource;


		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// A missing token extra becomes an empty string, which is still sent for registration
			// on Galvorio devices.
			_AccessToken = Intent.Extras.GetString (ExtraAccessToken, string.Empty);
		}


		protected async override void OnResume()
		{
			base.OnResume();

			// The identity count is read while the storage is locked and passed to
			// IdentityConfirmedAsync along with the cancellation token.
			int identCount = Core.App.Shared.Storage.Locked (sc => ((Core.Messaging.YeouijuStorageContext) sc).Messaging.Device.OwnedIdentities.Count);
			_InstanceCancellationSource = new CancellationTokenSource();
			// The continuation runs only if the task ran to completion and the token was not
			// cancelled first. It runs on the UI synchronization context because Finish acts on
			// the activity.
			ExceptionSupport.IgnoreExceptions(AppSupport.Shared.IdentityConfirmedAsync(_InstanceCancellationSource.Token, identCount).ContinueWith(t => CompletedSignup(), _InstanceCancellationSource.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()), true);
			if (PlatformUtils.IsGalvorio) {
				try{
					// Registration runs on a worker task and the UI thread awaits it, so any
					// exception it throws reaches the catch below.
					await Task.Run(async () => {
						await AppSupport.Shared.RegisterOauth2Token (AppSupport.Oauth2Service.Galvorio, _AccessToken);
					});
				}
				catch (Exception ex)
				{
					ApiException apiex = ex as ApiException;
					if (apiex != null && apiex.Reason == "TokenAuthBlocked")
					{
						Console.WriteLine(string.Format("Authentication failed for blockage: {0}", ex.Message));
						PlatformTasks.Toast (this, Catalog.GetString("This device or account has been blocked for too many failed attempts. Please contact us."), false);
					}
					else
					{
						Console.WriteLine(string.Format("Authentication complete, but failed to look up account name: {0}", ex.Message));
						PlatformTasks.Toast (this, Catalog.GetString("Failed to look up your account."), false);
					}
					// The await can finish after the user has left the activity, so Finish is
					// called only while it is still resumed.
					if (IsResumed) {
						Finish ();
					}
				}
			}
		}

		protected override void OnPause()
		{
			base.OnPause();

			// Cancelling here stops CompletedSignup from running after the pause, and the next
			// OnResume builds a fresh source.
			_InstanceCancellationSource.Cancel();
		}

		private void CompletedSignup()
		{
			Finish();
		}

		[DataContract ()]
		public class UserAuth
		{
			[DataMember (Name = "userID")]
			public string UserId { get; set; }

			[DataMember (Name = "userName")]
			public string UserName { get; set; }

			[DataMember (Name = "languageCode")]
			public string LanguageCode { get; set; }

			[DataMember (Name = "headPictureURL")]
			public string ProfielPictureUrl { get; set; }
		}
	}
}
