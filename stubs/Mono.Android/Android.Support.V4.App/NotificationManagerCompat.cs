// Stand-in for the Android support library's Android.Support.V4.App.NotificationManagerCompat: posts
// and cancels the app's notifications. There is no status bar here: the posted notifications are
// kept by id (where the host looks for them), and each posting is told to the host, which prints it.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        internal static readonly NotificationManagerCompat Instance = new NotificationManagerCompat();

        internal readonly Dictionary<int, Notification> Posted = new Dictionary<int, Notification>();

        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => Instance;

        public void Notify(int id, Notification notification)
        {
            lock (Posted)
                Posted[id] = notification;
            AndroidHost.Show(notification);
        }

        public void Cancel(int id)
        {
            lock (Posted)
                Posted.Remove(id);
        }

        public void CancelAll()
        {
            lock (Posted)
                Posted.Clear();
        }
    }
}
