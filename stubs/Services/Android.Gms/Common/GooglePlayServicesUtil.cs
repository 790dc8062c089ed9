// Stand-in for Google Play services' Android.Gms.Common: GooglePlayServicesUtil and
// ConnectionResult. This machine has no Google Play services and no store to install them
// from: every check answers SERVICE_MISSING; the error dialog says so, and no intent can fix it.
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
            return GetErrorDialog(errorCode, activity, requestCode, null);
        }

        // A dialog that tells the person what is wrong with the services (none when nothing is).
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode, IDialogInterfaceOnCancelListener cancelListener)
        {
            if (errorCode == ConnectionResult.Success)
                return null;
            var message = errorCode == ConnectionResult.ServiceMissing ? "Google Play services are missing from this device."
                : "Google Play services are not available (" + GetErrorString(errorCode) + ").";
            return new AlertDialog.Builder(activity).SetTitle("Google Play services").SetMessage(message)
                .SetPositiveButton("OK", (System.EventHandler<DialogClickEventArgs>)null).SetOnCancelListener(cancelListener).Create();
        }

        // The status code's name, as the services spell it.
        public static string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.Success: return "SUCCESS";
                case ConnectionResult.ServiceMissing: return "SERVICE_MISSING";
                case ConnectionResult.ServiceVersionUpdateRequired: return "SERVICE_VERSION_UPDATE_REQUIRED";
                case ConnectionResult.ServiceDisabled: return "SERVICE_DISABLED";
                default: return "UNKNOWN_ERROR_CODE";
            }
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

        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
    }
}
