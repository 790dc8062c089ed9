// Stand-in for Android.Accounts.AbstractAccountAuthenticator and AccountAuthenticatorResponse: what
// an app answers the system's account manager with for an account type it serves (an authenticator
// service hands out its IBinder). In one process the binder is only the authenticator itself.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Accounts
{
    public abstract class AbstractAccountAuthenticator : Java.Lang.Object
    {
        protected AbstractAccountAuthenticator(Context context) { }

        protected AbstractAccountAuthenticator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IBinder IBinder => new AuthenticatorBinder { Authenticator = this };

        internal sealed class AuthenticatorBinder : Binder
        {
            internal AbstractAccountAuthenticator Authenticator;
        }

        public abstract Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options);

        public abstract Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options);

        public abstract Bundle EditProperties(AccountAuthenticatorResponse response, string accountType);

        public abstract Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);

        public abstract string GetAuthTokenLabel(string authTokenType);

        public abstract Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] features);

        public abstract Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);
    }

    // The account manager's side of one request, handed to the authenticator (and on to its activity).
    public class AccountAuthenticatorResponse : Java.Lang.Object, IParcelable
    {
        public AccountAuthenticatorResponse() { }

        protected AccountAuthenticatorResponse(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
