// Part of the stand-in for Android.Content.Context: the system services Context.GetSystemService
// answers, one each a process, made on first ask; a layout inflater is made for the context that
// asks (an activity answers its own, see Activity.GetSystemService).
using System;
using System.Collections.Generic;

namespace Android.Content
{
    static class SystemServices
    {
        static readonly Dictionary<string, Java.Lang.Object> Made = new Dictionary<string, Java.Lang.Object>();

        public static Java.Lang.Object Get(Context context, string name)
        {
            if (name == null)
                return null;
            if (name == Context.LayoutInflaterService)
                return Android.Views.LayoutInflater.From(context);
            lock (Made)
            {
                if (Made.TryGetValue(name, out var s))
                    return s;
                s = Make(context, name);
                if (s != null)
                    Made[name] = s;
                return s;
            }
        }

        static Java.Lang.Object Make(Context context, string name)
        {
            switch (name)
            {
                case Context.WindowService: return new Android.Views.WindowManager(new Android.Views.Display(context.Resources.DisplayMetrics));
                case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case Context.ClipboardService: return new ClipboardManager();
                case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
                case Context.VibratorService: return new Android.OS.Vibrator();
                case Context.PowerService: return new Android.OS.PowerManager();
                case Context.AudioService: return new Android.Media.AudioManager();
                case Context.TelephonyService: return new Android.Telephony.TelephonyManager();
                case Context.LocationService: return new Android.Locations.LocationManager();
                case Context.NfcService: return new Android.Nfc.NfcManager();
                case Context.AccountService: return Android.Accounts.AccountManager.Get(context);
                // Any other name, such as Context.NotificationService or Context.AlarmService,
                // gives null here, while Android returns a service for each name it defines.
                default: return null;
            }
        }
    }
}
