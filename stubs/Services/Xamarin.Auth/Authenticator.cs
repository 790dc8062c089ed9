// Stand-in for Xamarin.Auth's Authenticator and its event arguments: a sign-in with an
// outside service through a web page that a person fills in. No one signs in here: the
// sign-in page ends as if the person closed it, raising Completed with no account.
using System;
using Android.Content;

namespace Xamarin.Auth
{
    public abstract class Authenticator
    {
        public string Title { get; set; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        bool _HasCompleted;

        // The sign-in page, as an intent for StartActivity.
        public Intent GetUI(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            var intent = new Intent(context, typeof(WebAuthenticatorActivity));
            intent.PutExtra(WebAuthenticatorActivity.ExtraStateKey, WebAuthenticatorActivity.Keep(this));
            return intent;
        }

        // The sign-in page was closed without signing in.
        internal void OnCancelled()
        {
            if (_HasCompleted)
                return;
            _HasCompleted = true;
            var completed = Completed;
            if (completed != null)
                completed(this, new AuthenticatorCompletedEventArgs(null));
        }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated
        {
            get { return Account != null; }
        }

        public Account Account { get; private set; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
