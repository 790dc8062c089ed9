/*
 * Logs and re-registers for push when the PACKAGE_REPLACED broadcast arrives for the package named
 * in its filter. It starts disabled, and UpdateReceiverUtils.EnableReceivers turns it on.
 */
using Android.Content;
using Android.App;
using Gartevia;
using System.Threading.Tasks;
using Core;

namespace App.Droid
{
    /// <summary>
    /// Handles update of our app.
    /// </summary>
    [BroadcastReceiver(Enabled = false), IntentFilter(new [] { "android.intent.action.PACKAGE_REPLACED" }, DataScheme = "package", DataPath = "zaldaria.omlet")]
    public class AppUpdateReceiver : BroadcastReceiver
    {

        #region Public Operations

        public override void OnReceive(Context context, Intent intent)
        {
            Core.Logger.WriteLine("app updated");
            // The continuation fires only on fault or cancel, and it logs a fixed message.
            PushUtils.RegisterForPush()
                .ContinueWith(t => Core.Logger.WriteLine("Failed to register for push notification after app was upgraded"), TaskContinuationOptions.NotOnRanToCompletion);
        }

        #endregion
    }
}
