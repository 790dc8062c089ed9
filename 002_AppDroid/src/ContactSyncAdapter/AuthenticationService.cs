using Android.Accounts;
using Android.App;
using Android.Content;
using Android.OS;

namespace App.Droid.ContactSyncAdapter {

    /// <summary>
    /// The app's contacts account, which the contact sync adapter writes under: the service that
    /// serves its account type to the system's account manager (res/xml/authenticator). Once the
    /// user has an identity, EnableAccountSync makes sure the account exists with contact sync
    /// turned on.
    /// </summary>
    [Service(Exported = true)]
    [IntentFilter(new[] { "android.accounts.AccountAuthenticator" })]
    [MetaData("android.accounts.AccountAuthenticator", Resource = "@xml/authenticator")]
    public class AuthenticationService : Service {
        Authenticator _Authenticator;

        public override void OnCreate()
        {
            base.OnCreate();
            _Authenticator = new Authenticator(this);
        }

        public override IBinder OnBind(Intent intent)
        {
            return _Authenticator.IBinder;
        }

        /// <summary>
        /// Adds the account when it is missing; only a newly added account gets contact sync
        /// turned on and a first sync asked for (AuthenticatorActivity.AddAccount), so calling it
        /// again leaves the user's sync settings alone.
        /// </summary>
        public static void EnableAccountSync(Context context)
        {
            AuthenticatorActivity.AddAccount();
        }

        /// <summary>
        /// The account has no password or tokens to check: adding one from the system's account
        /// settings goes to AuthenticatorActivity, and the other requests have no answer.
        /// </summary>
        class Authenticator : AbstractAccountAuthenticator {
            readonly Context _Context;

            public Authenticator(Context context) : base(context)
            {
                _Context = context;
            }

            public override Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options)
            {
                var intent = new Intent(_Context, typeof(AuthenticatorActivity));
                intent.PutExtra(AccountManager.KeyAccountAuthenticatorResponse, response);
                var result = new Bundle();
                result.PutParcelable(AccountManager.KeyIntent, intent);
                return result;
            }

            public override Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options) => null;

            public override Bundle EditProperties(AccountAuthenticatorResponse response, string accountType) => null;

            public override Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options) => null;

            public override string GetAuthTokenLabel(string authTokenType) => null;

            public override Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] features) => null;

            public override Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options) => null;
        }
    }
}
