// Stand-in for Android.Media.RingtoneManager: the device's default sounds, named by the settings
// URIs Android uses for them.
using System;
using Android.Runtime;

namespace Android.Media
{
    public class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            switch (type)
            {
                case RingtoneType.Ringtone: return Android.Net.Uri.Parse("content://settings/system/ringtone");
                case RingtoneType.Alarm: return Android.Net.Uri.Parse("content://settings/system/alarm_alert");
                default: return Android.Net.Uri.Parse("content://settings/system/notification_sound");
            }
        }
    }

    [Flags]
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
        All = 7,
    }
}
