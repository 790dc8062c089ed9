/*
 * Contract for the host of the sign-up flow. It exposes the sign-up variant, source, feature, view
 * model and preferences, and tracks the active screen name. It offers one entry point per sign-up
 * route, plus the intro and alternative screens, PIN abort, privacy and EULA pages, completion
 * checks and finishing.
 */
using Core;

namespace App.Droid
{
    public interface ISignup
    {
        SignupViewModel.SignupVariant Variant { get; }
        SignupViewModel.SignupSource Source { get; }
        string Feature { get; }

        SignupViewModel ViewModel { get; }
        AppPreferences Prefs { get; }

        string ActiveScreen { get; set; }

        void SignupUsingFacebook();
        void SignupUsingGoogle(string account = null, bool fromSignupUsingEmail = false);
		void SignupUsingEmail(string email, bool failToSignupUsingGoogle = false);
        void SignupUsingGalvorio();
        void SignUpMain(string linkAccount, bool clearLast);
        void SignupUsingPhone(string regionName, string phoneNumber);
        bool SignupComplete { get; }
        void CheckForAuthenticatedUser();
        void ShowBrandIntro(bool animated = true);
        void AlternativeSignup(bool animated = true);
        void AbortPinEntry();
        void ShowPrivacy();
        void ShowEula();
        void Finish();
    }
}
