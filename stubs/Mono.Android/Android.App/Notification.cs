// Stand-in for Android.App.Notification: a status-bar notification, kept as data.
using System;
using Android.Runtime;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public const string ExtraTitleBig = "android.title.big";
        public const string ExtraBigText = "android.bigText";

        /// <summary>
        /// When stays 0 here, whereas Android's Notification() sets it to the current time.
        /// </summary>
        public Notification() { }

        public Notification(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public long When { get; set; }

        public int Icon { get; set; }

        public Java.Lang.ICharSequence TickerText { get; set; }

        public PendingIntent ContentIntent { get; set; }

        public PendingIntent DeleteIntent { get; set; }

        public NotificationFlags Flags { get; set; }

        public NotificationDefaults Defaults { get; set; }

        public int Number { get; set; }

        // What the notification shows (its title and text, under ExtraTitle and ExtraText; expanded,
        // under ExtraTitleBig and ExtraBigText).
        public Android.OS.Bundle Extras { get; set; } = new Android.OS.Bundle();

        // The buttons under the notification.
        public Action[] Actions { get; set; }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }
    }

    [Flags]
    public enum NotificationFlags
    {
        ShowLights = 1,
        OngoingEvent = 2,
        Insistent = 4,
        OnlyAlertOnce = 8,
        AutoCancel = 16,
        NoClear = 32,
        ForegroundService = 64,
        /// <summary>
        /// The flags stop at 128 in this stub, so Android's LocalOnly (256) and GroupSummary (512)
        /// have no member here.
        /// </summary>
        HighPriority = 128,
    }

    [Flags]
    public enum NotificationDefaults
    {
        All = -1,
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
    }
}
