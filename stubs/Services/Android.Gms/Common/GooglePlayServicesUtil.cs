// Stand-in for Google Play services' Android.Gms.Common: GooglePlayServicesUtil and
// ConnectionResult. This machine has no Google Play services and no store to install them
// from: every check answers SERVICE_MISSING, with no dialog or intent that could fix it.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public static class GooglePlayServicesUtil
    {
        public static int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.ServiceMissing;
        }

        // What would send the person to install or update the services: nothing here can.
        public static PendingIntent GetErrorPendingIntent(int errorCode, Context context, int requestCode)
        {
            return null;
        }

        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
        {
            return null;
        }

        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode, IDialogInterfaceOnCancelListener cancelListener)
        {
            return null;
        }
    }

    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;

        public ConnectionResult(int statusCode, PendingIntent pendingIntent)
        {
            ErrorCode = statusCode;
            Resolution = pendingIntent;
        }

        public int ErrorCode { get; private set; }

        public PendingIntent Resolution { get; private set; }

        public bool HasResolution
        {
            get { return Resolution != null; }
        }

        public bool IsSuccess
        {
            get { return ErrorCode == Success; }
        }
    }
}
