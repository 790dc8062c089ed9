/*
 * Sets the broadcast's result to Ok when a local database exists and the app has an identified
 * user, and to Canceled otherwise.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Core.Model;
using Core;

namespace App.Droid
{
    [BroadcastReceiver]
    [IntentFilter(new [] {"com.zaldaria.omlib.ssobroadcast", "zaldaria.omlib.ssobroadcast"})]
    public class SSOBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            bool isSignedIn = false;
            if (DatabaseHelpers.DatabaseExists)
            {
                // Blocks until database creation finishes, so the sign-in check reads a ready
                // database.
                DatabaseHelpers.DatabaseCreationTask.Wait();
                isSignedIn = AppSupport.Shared.HasIdentifiedUser;
            }

            SetResult(isSignedIn ? Result.Ok : Result.Canceled, null, null);
        }
    }
}
