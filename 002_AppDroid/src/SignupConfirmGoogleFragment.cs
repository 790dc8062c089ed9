/*
 * Chooses a Google account on the device and starts connecting it as an identity during signup.
 * OnCreate lists the device accounts and discards a requested account that is not among them. It
 * then uses the only account, shows an alert and goes back when there are none, or asks the user
 * to pick one. An account that is already owned ends signup with a toast. Results from the
 * auth-recovery and Play services activities pass through HandleAuthorizeResult, which either
 * calls Connect again or goes back. OnResume reconnects unless a result was just handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Views;
using Core;
using Core.Messaging;
using Vernacular;

namespace App.Droid
{
    [Activity (Label = "SignupConfirmGoogleFragment")]
    public partial class SignupConfirmGoogleFragment : SignupFragment
    {
        /// <summary>
        /// Name of the chosen account; it stays empty until one is selected.
        /// </summary>
        private string _Account;
        private int _ConnectAttempts;
        private ProgressDialog _LoadingAccountDialog;

        public const string ExtraAccount = "account";
        public const string ExtraFromSignupUsingEmail = "ExtraFromSignupUsingEmail";
        private bool _SignupUsingEmail;
        private const int RequestRecoverFromAuthError = 1001;
        private const int RequestRecoverFromPlayService = 1002;
        /// <summary>
        /// While true, OnResume and HandleAuthorizeResult do not call Connect.
        /// </summary>
        private bool _Connected;

        /// <summary>
        /// Android delivers the activity result before OnResume, so this flag stops that OnResume
        /// from calling Connect a second time. OnResume then clears it.
        /// </summary>
        private bool _HandlingResult;

        public override async void OnCreate (Android.OS.Bundle bundle)
        {
            base.OnCreate (bundle);

            List<string> names = GetGoogleAccountNames (Activity);

            if (names == null) {
                Logger.WriteLine ("Names is null!");
                throw new NullReferenceException ("names is null!");
            }

            // Arguments may be null; the email flag then defaults to false and the account to an
            // empty string.
            _SignupUsingEmail = Arguments != null && Arguments.GetBoolean (ExtraFromSignupUsingEmail, false);

            _Account = Arguments != null ? (Arguments.GetString (ExtraAccount) ?? string.Empty) : string.Empty;

            // A requested account that is not on the device is dropped, so the picker is shown
            // instead.
            if (!string.IsNullOrEmpty (_Account) && !names.Contains (_Account)) {
                _Account = string.Empty;
            }

            // With exactly one account it is used without asking.
            if (names.Count == 1) {
                _Account = names [0];
            } else if (names.Count == 0) {
                try {
                    await PlatformTasks.AlertDialog (this, null, Catalog.GetString ("You do not have a connected Google account", "An error message that appears if the user cannot connect to google"));
                } catch {
                }
                Back ();
                return;
            }

            // The fragment may have been detached during the awaits, so it stops here before
            // touching Activity or Signup.
            if (!IsAdded) {
                Logger.WriteLine ("Signup fragment has been removed.");
                return;
            }

            if (string.IsNullOrEmpty (_Account)) {
                try {
                    // OptionsSelection returns an index into names. Cancelling throws
                    // OperationCanceledException, which leads to Back.
                    int accountNumber = await PlatformTasks.OptionsSelection (this, Catalog.GetString ("Pick Account", "Choose from a list of google accounts"), names.ToArray ());
                    _Account = names [accountNumber];
                } catch (OperationCanceledException) {
                    Back ();
                    return;
                }
            }

            if (!IsAdded || Signup == null) {
                Logger.WriteLine ("Signup fragment was removed.");
                return;
            }

            var name = _Account;
            if (!string.IsNullOrEmpty (name)) {
                var raw = RawIdentity.Create(_Account,RawIdentity.IdentityType.Google);
                // Owned identities are compared by the string form of the raw Google identity.
                if (AppSupport.Shared.OwnedIdentitiesUncached.Contains (raw.ToString ())) {
                    PlatformTasks.Toast (this, Signup.ViewModel.LocalizedAccountAlreadyConnected);
                    Signup.Finish ();
                    return;
                }

                Connect ();
            } else {
                Logger.WriteLine ("No google account to connect.");
                Back ();
            }

        }

        public static void StartAddGoogleAccountIntent (Activity context, int? requestCode = null)
        {
            // Opens the system add-account screen restricted to Google accounts. With a request
            // code, the result goes back to the caller.
            var intent = new Intent ("android.settings.ADD_ACCOUNT_SETTINGS");
            intent.PutExtra ("account_types", new string[]{ "com.google" });
            if (requestCode == null)
                context.StartActivity (intent);
            else {
                context.StartActivityForResult (intent, requestCode.Value);
            }
        }

        public static List<string> GetGoogleAccountNames(Android.Content.Context context){
            var manager = AccountManager.Get (context);
            var accounts = manager.GetAccountsByType ("com.google");
            // Returns an empty list when the device has no Google accounts.
            return accounts.Select (x => x.Name).ToList ();
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {

            var view = (ViewGroup)inflater.Inflate (Resource.Layout.SignupConfirm, null);
          
            return view; 
        }




        public override void OnResume ()
        {
            base.OnResume ();
            // Reconnects only when an account is chosen, it is not connected, no result was just
            // handled, and the account is not already owned.
            if (!string.IsNullOrEmpty (_Account) && !_Connected && !_HandlingResult && AppSupport.Shared.OwnedIdentitiesUncached.Contains (RawIdentity.Create(_Account,RawIdentity.IdentityType.Google).ToString ()) == false) {
                Connect ();
            }
            _HandlingResult = false;
        }

        private void HandleAuthorizeResult (int resultCode, Intent data)
        {
            if (_Connected) {
                Console.WriteLine ("Account already connected.");
                return;
            }
            _HandlingResult = true;
            // Outcomes: null data with a non-cancel code retries; Ok retries; Canceled, even with
            // null data, goes back; any other code retries.
            if (data == null && resultCode != (int)Result.Canceled) {
                Logger.WriteLine ("Unknown error while connecting to Google.. Try to connect again.");
                Connect ();
                return;
            }
            if (resultCode == (int)Result.Ok) {
                Logger.WriteLine ("Retrying");
                Connect ();
                return;
            } else if (resultCode == (int)Result.Canceled) {
                Logger.WriteLine ("User rejected authorization.");
                Back ();
                return;
            }  
            Logger.WriteLine ("Unknown error while connecting to Google.. Try to connect again.");
            Connect ();
        }

        private void ShowErrorDialog (int code)
        {
            // The recovery activity that this dialog starts reports back with
            // RequestRecoverFromPlayService, so its result reaches HandleAuthorizeResult.
            var dialog = GooglePlayServicesUtil.GetErrorDialog (code, Activity, RequestRecoverFromPlayService);
            dialog.Show ();
        }

        private void DismissDialog ()
        {
            // The field is cleared before Dismiss, so a repeated call does nothing.
            var loadingAccountDialog = _LoadingAccountDialog;
            _LoadingAccountDialog = null;
            if (loadingAccountDialog != null) {
                loadingAccountDialog.Dismiss ();
            }
        }

        public override void OnPause ()
        {
            base.OnPause ();
            DismissDialog ();
        }

        public override void OnActivityResult (int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestRecoverFromAuthError || requestCode == RequestRecoverFromPlayService) {
                HandleAuthorizeResult ((int)resultCode, data);
            } else {
                base.OnActivityResult (requestCode, resultCode, data);
            }
        }

        public void Back ()
        {
            // Back is ignored unless the fragment is resumed.
            if (!IsResumed) {
                return;
            }
            DismissDialog ();
            Activity.OnBackPressed ();

            // After going back, the host is cast to SignupActivity and switched to email signup
            // with the chosen account.
            if (_SignupUsingEmail) {
                ((SignupActivity)Activity).SignupUsingEmail (_Account, true);
            }
        }
    }
}
