// Stand-in for the Facebook SDK's login screen (Xamarin.Facebook.LoginActivity), which a
// person fills in to sign in. No one signs in here: it finishes at once with Result.Canceled
// and no token.
using Android.App;
using Android.OS;

namespace Xamarin.Facebook
{
    [Activity]
    public class LoginActivity : Activity
    {
        internal const string ExtraApplicationId = "com.facebook.sdk.ApplicationId";
        // Set on a result that carries a signed-in session: its access token.
        internal const string ExtraAccessToken = "com.facebook.sdk.AccessToken";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetResult(Result.Canceled);
            Finish();
        }
    }
}
