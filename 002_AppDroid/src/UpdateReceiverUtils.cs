/*
 * Enables AppUpdateReceiver, which is declared disabled, unless the "PushReceiversEnabled"
 * preference reads true.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Core;

namespace App.Droid
{
    public static class UpdateReceiverUtils
    {
        /// <summary>
        /// Enables the update receiver to handle app updates.
        /// </summary>
        public static void EnableReceivers()
        {
            var prefs = AppPreferences.Load();
            var set = prefs.Get<bool>("PushReceiversEnabled", false);

            if(!set)
            {
                var context = Application.Context;
                var packageManager = context.PackageManager;

                var componentName = new ComponentName(context, Java.Lang.Class.FromType(typeof(AppUpdateReceiver)));
                // DontKillApp changes the component's enabled state without stopping the running
                // app process.
                packageManager.SetComponentEnabledSetting(componentName, ComponentEnabledState.Enabled, ComponentEnableOption.DontKillApp);
            }
        }
    }
}
