using System;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Auth;
using Core;
using Vernacular;

namespace App.Droid
{
    public partial class SignupConfirmGoogleFragment
    {
        private const string GoogleTokenScope = "oauth2:email profile";

        /// <summary>
        /// Connects the picked Google account: asks Google Play services for the account's access
        /// token and registers it with the identity provider, then lets sign-up look for the
        /// confirmed user. A step the person can take (a consent screen, installing the services)
        /// is started and its result comes back through OnActivityResult; after three failed
        /// attempts the screen goes back.
        /// </summary>
        private async void Connect ()
        {
            _ConnectAttempts++;
            if (_ConnectAttempts > 3) {
                Logger.WriteLine ("Giving up connecting to Google after {0} attempts.", _ConnectAttempts - 1);
                Back ();
                return;
            }
            if (_LoadingAccountDialog == null) {
                _LoadingAccountDialog = ProgressDialog.Show (Activity, null, Catalog.GetString ("Connecting..."), true);
            }
            try {
                var activity = Activity;
                var account = _Account;
                var token = await Task.Run (() => GoogleAuthUtil.GetToken (activity, account, GoogleTokenScope));
                await AppSupport.Shared.RegisterOauth2Token (AppSupport.Oauth2Service.Google, token);
                _Connected = true;
                DismissDialog ();
                if (IsAdded && Signup != null) {
                    Signup.CheckForAuthenticatedUser ();
                }
            } catch (GooglePlayServicesAvailabilityException x) {
                DismissDialog ();
                ShowErrorDialog (x.ConnectionStatusCode);
            } catch (UserRecoverableAuthException x) {
                DismissDialog ();
                StartActivityForResult (x.Intent, RequestRecoverFromAuthError);
            } catch (Exception x) {
                Logger.WriteLine ("Unable to connect the Google account: {0}", x);
                DismissDialog ();
                Back ();
            }
        }
    }
}
