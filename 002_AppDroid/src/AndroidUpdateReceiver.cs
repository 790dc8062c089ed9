/*
 * Logs and re-registers for push notifications when the device finishes booting. The receiver is
 * declared disabled, so it gets no broadcast until the component is enabled at runtime.
 */
using Android.Content;
using Android.App;
using Gartevia;
using System.Threading.Tasks;
using Core;

namespace App.Droid
{
    /// <summary>
    /// Handles completion of device boot.
    /// </summary>
    [BroadcastReceiver(Enabled = false, Permission = "android.permission.RECEIVE_BOOT_COMPLETED", Exported = true), 
     IntentFilter(new [] { "android.intent.action.BOOT_COMPLETED" })]
    public class AndroidUpdateReceiver : BroadcastReceiver
    {

        #region Public Operations

        public override void OnReceive(Context context, Intent intent)
        {
            Core.Logger.WriteLine("android updated");
            // NotOnRanToCompletion runs the continuation only when registration faults or is
            // canceled. Only a fixed message is logged; the task's exception is not written out.
            PushUtils.RegisterForPush()
                .ContinueWith(t => Core.Logger.WriteLine("Failed to register for push notification after android was upgraded"), TaskContinuationOptions.NotOnRanToCompletion);
        }

        #endregion
    }
}
