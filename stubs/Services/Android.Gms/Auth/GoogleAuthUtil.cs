// Stand-in for Google Play services' Android.Gms.Auth: GoogleAuthUtil and its exceptions. This
// machine has no Google Play services: asking for an account's token fails as the services
// would when they are missing (GooglePlayServicesAvailabilityException, SERVICE_MISSING).
using Android.Content;
using Android.Gms.Common;

namespace Android.Gms.Auth
{
    public static class GoogleAuthUtil
    {
        public static string GetToken(Context context, string accountName, string scope)
        {
            throw new GooglePlayServicesAvailabilityException(ConnectionResult.ServiceMissing, "Google Play services are missing", null);
        }
    }

    public class GoogleAuthException : System.Exception
    {
        public GoogleAuthException(string message) : base(message)
        {
        }
    }

    public class UserRecoverableAuthException : GoogleAuthException
    {
        public UserRecoverableAuthException(string message, Intent intent) : base(message)
        {
            Intent = intent;
        }

        public Intent Intent { get; private set; }
    }

    public class GooglePlayServicesAvailabilityException : UserRecoverableAuthException
    {
        public GooglePlayServicesAvailabilityException(int connectionStatusCode, string message, Intent intent) : base(message, intent)
        {
            ConnectionStatusCode = connectionStatusCode;
        }

        public int ConnectionStatusCode { get; private set; }
    }
}
