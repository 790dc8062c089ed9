// Stand-in for Android.App.PendingIntent: an intent handed to someone else to send later on the
// app's behalf; Send hands it to the host's queue as the app itself would.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public sealed class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Service, Broadcast }

        readonly Kind _Kind;
        readonly Context _Context;

        PendingIntent(Kind kind, Context context, int requestCode, Intent intent)
        {
            _Kind = kind;
            _Context = context;
            RequestCode = requestCode;
            Intent = intent;
        }

        public int RequestCode { get; }

        public Intent Intent { get; }

        public string CreatorPackage => _Context?.PackageName;

        /// <summary>
        /// Flags are ignored here, unlike Android, where NoCreate can give null and UpdateCurrent
        /// or OneShot change the result.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, context, requestCode, intent);

        public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags) =>
            new PendingIntent(Kind.Activity, context, requestCode, intents == null || intents.Length == 0 ? null : intents[intents.Length - 1]);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Service, context, requestCode, intent);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, context, requestCode, intent);

        public void Send()
        {
            var context = _Context ?? Application.Context;
            switch (_Kind)
            {
                case Kind.Activity: context.StartActivity(Intent); break;
                case Kind.Service: context.StartService(Intent); break;
                default: context.SendBroadcast(Intent); break;
            }
        }

        public void Cancel() { }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }
}
