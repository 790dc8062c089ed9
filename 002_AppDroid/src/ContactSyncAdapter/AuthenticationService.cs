using Android.Content;

namespace App.Droid.ContactSyncAdapter {

    /// <summary>
    /// The app's contacts account, which the contact sync adapter writes under: once the user has
    /// an identity, EnableAccountSync makes sure the account exists with contact sync turned on.
    /// </summary>
    public static class AuthenticationService {

        /// <summary>
        /// Adds the account when it is missing; only a newly added account gets contact sync
        /// turned on and a first sync asked for (AuthenticatorActivity.AddAccount), so calling it
        /// again leaves the user's sync settings alone.
        /// </summary>
        public static void EnableAccountSync(Context context)
        {
            AuthenticatorActivity.AddAccount();
        }
    }
}
