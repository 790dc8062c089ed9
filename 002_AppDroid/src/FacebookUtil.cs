/*
 * Wraps the Facebook SDK Session for an Android activity: restoring a cached login, starting a
 * fresh email login, clearing tokens, and asking an open session for more permissions. State is
 * shared through Session.ActiveSession and SharedFacebookUtil.AccessToken and Permission. A login
 * runs LinkFacebook, then DidHandleFacebookConnectResult with the activity result to store the
 * token, then FinishConnectingAccountAsync to register it through AppSupport.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.Http;
using Xamarin.Facebook;
using Android.Preferences;
using Android.Text.Util;
using System.Net.Http;
using System.Threading;

using File = System.IO.File;
using Core;

namespace App.Droid
{
	public static class FacebookUtil
	{
		/// <summary>
		/// When the cache yields no session, ActiveSession is left as it was, so an existing
		/// session survives.
		/// </summary>
		public static void CheckAndUseCachedSession(Activity context)
		{
			Session sess = Session.OpenActiveSessionFromCache(context);
			if (sess != null)
			{
				Session.ActiveSession = sess;
			}
		}

		public static void NukeFacebookToken(Activity context) 
		{
			// A session is built here only so that there is an object to clear stored token
			// information from.
			if (Session.ActiveSession == null) 
			{
				Session.ActiveSession = new Session.Builder(context).SetApplicationId("YOUR_FACEBOOK_APP_ID").Build();
			}
			
			// Clearing errors are logged and swallowed so the local reset below still runs.
			try 
			{
				Session.ActiveSession.CloseAndClearTokenInformation();   
			}
			catch (Exception ex) 
			{
				Core.Logger.WriteLine("Facebook session clear error: {0}", ex);
			}
			
			Session.ActiveSession = null;
			SharedFacebookUtil.AccessToken = null;
			SharedFacebookUtil.Permission = null;
		}

		public static bool DidHandleFacebookConnectResult(Activity context, int requestCode, Result resultCode, Intent data)
		{
			// A null session gives false, and so does a result that OnActivityResult does not
			// claim, which lets the caller route that result elsewhere.
			if (Session.ActiveSession != null && Session.ActiveSession.OnActivityResult(context, requestCode, (int)resultCode, data)) 
			{
				// A result that leaves the session closed, such as a cancelled login, resets all
				// Facebook state instead of keeping a half-open session.
				if (!Session.ActiveSession.IsOpened) 
				{
					NukeFacebookToken (context);
				} 
				else 
				{
					SharedFacebookUtil.AccessToken = Session.ActiveSession.AccessToken;
				}
				
				return true;
			}
			
			return false;
		}

		public static bool LinkFacebook(Activity context, int? requestCode = null)
		{
			// Starts from a clean slate: the old session and token are cleared before a new
			// session becomes active.
			NukeFacebookToken(context);
			Session session = new Session.Builder(context).SetApplicationId("YOUR_FACEBOOK_APP_ID").Build();
			Session.ActiveSession = session;
			string[] permissions = new string[]{ "email" };
			SharedFacebookUtil.Permission = SharedFacebookUtil.Permission.Union(permissions).ToList();
			Session.OpenRequest openRequest = new Session.OpenRequest(context);
			openRequest.SetPermissions(permissions);
			openRequest.SetLoginBehavior(SessionLoginBehavior.SsoWithFallback);
			if (requestCode != null) {
				openRequest.SetRequestCode(requestCode.Value);
			}
			
			session.OpenForRead(openRequest);
			
			// True only if the session is already open when OpenForRead returns; otherwise the
			// outcome arrives later through DidHandleFacebookConnectResult.
			if (session.IsOpened)
			{
				return true;
			}
			
			return false;
		}

		public async static Task FinishConnectingAccountAsync(CancellationToken ct)
		{
			// Sends the token stored by DidHandleFacebookConnectResult, so this must run after
			// that call has succeeded.
			await AppSupport.Shared.RegisterOauth2Token(AppSupport.Oauth2Service.Facebook, SharedFacebookUtil.AccessToken);
			GA.TrackEvent(GA.Category.Login, GA.Action.FacebookLogin);
		}

		public static bool RequestPublish (Activity context, int requestCode)
		{
			Session session = Session.ActiveSession;
			
			// Returns false without asking when no session is open, so the caller must log in
			// first.
			if (session != null && session.IsOpened) 
			{
				var requestedPermissions = new string[]{ "publish_actions", "user_photos" };
				SharedFacebookUtil.Permission = SharedFacebookUtil.Permission.Union (requestedPermissions).ToList ();
				Session.NewPermissionsRequest permissionsRequest = new Session.NewPermissionsRequest (context, requestedPermissions);
				permissionsRequest.SetDefaultAudience (SessionDefaultAudience.Friends);
				permissionsRequest.SetLoginBehavior (SessionLoginBehavior.SsoWithFallback);
				permissionsRequest.SetRequestCode (requestCode);
				session.RequestNewPublishPermissions (permissionsRequest);

				return true;
			}
			return false;
		}
		
		public static bool RequestUserFriends(Activity context, int requestCode)
		{
			Session session = Session.ActiveSession;
			if (session != null && session.IsOpened) 
			{
				var requestedPermissions = new string[]{ "user_friends" };
				Session.NewPermissionsRequest permissionsRequest = new Session.NewPermissionsRequest(context, requestedPermissions);
				permissionsRequest.SetDefaultAudience(SessionDefaultAudience.Friends);
				permissionsRequest.SetLoginBehavior(SessionLoginBehavior.SsoWithFallback);
				permissionsRequest.SetRequestCode (requestCode);
				session.RequestNewReadPermissions(permissionsRequest);
				return true;
			}
			return false;
		}
	}
}
