// Stand-in for the Android support library's Android.Support.V4.App.NotificationManagerCompat: posts
// and cancels the app's notifications. There is no status bar here: the posted notifications are
// kept by id, and each posting is written to standard error.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        static readonly NotificationManagerCompat Instance = new NotificationManagerCompat();

        readonly Dictionary<int, Notification> _Posted = new Dictionary<int, Notification>();

        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => Instance;

        public void Notify(int id, Notification notification)
        {
            lock (_Posted)
                _Posted[id] = notification;
            Console.Error.WriteLine("Notification " + id + ": " + notification?.TickerText);
        }

        public void Cancel(int id)
        {
            lock (_Posted)
                _Posted.Remove(id);
        }

        public void CancelAll()
        {
            lock (_Posted)
                _Posted.Clear();
        }
    }
}
