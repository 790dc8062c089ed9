// Stand-in for the Android support library's Android.Support.V4.App.TaskStackBuilder: a stack of
// activity intents to start together (the back stack of a notification's target).
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public sealed class TaskStackBuilder : Java.Lang.Object
    {
        readonly Context _Context;
        readonly List<Intent> _Intents = new List<Intent>();

        TaskStackBuilder(Context context)
        {
            _Context = context;
        }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            _Intents.Add(nextIntent);
            return this;
        }

        public PendingIntent GetPendingIntent(int requestCode, int flags)
        {
            return _Intents.Count == 0 ? null : PendingIntent.GetActivities(_Context, requestCode, _Intents.ToArray(), (PendingIntentFlags)flags);
        }
    }
}
