using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Core;

namespace App.Droid
{
    /// <summary>
    /// The app as a whole, apart from any one screen: what the process does when the app's content
    /// provider starts it and on memory and configuration events, the home screen for this device,
    /// the links a launch holds until the home screen opens them, and the unread count on the
    /// launcher icon.
    /// </summary>
    public static class OmletApp
    {
        /// <summary>
        /// Profile picture sizes, in dips.
        /// </summary>
        public const int Profile_Picture_Size_Small = 48;
        public const int Profile_Picture_Size_Medium = 96;

        /// <summary>
        /// A chat link (omlet://feed/join…) or contact link (omlet://addMe…) the app was opened
        /// with, kept until the home screen acts on it.
        /// </summary>
        public static string PendingIntentJoinFeed;
        public static string PendingIntentAddContact;

        public static bool IsTablet
        {
            get { return Application.Context.Resources.GetBoolean(Resource.Boolean.tablet_ui); }
        }

        /// <summary>
        /// Games are offered on devices that have an app store to get them from.
        /// </summary>
        public static bool SupportsGames
        {
            get { return !PlatformUtils.IsKindleFire; }
        }

        /// <summary>
        /// The process starts: crashes are reported from here on.
        /// </summary>
        public static void OnCreate(Context context)
        {
            BaseActivityCore.RegisterCrashHandlerIfNecessary(context);
            AppSupport.ObjNotificationHandler = (storage, obj, timestamp) => NotificationState.InstanceTask.Result.SetObjNotificationForFeed(storage, obj, timestamp);
            // The notification state listens from then on for the challenges and joined contacts it posts.
            AppSupport.LazyStartupApplicationTask.ContinueWith(t => NotificationState.InstanceTask);
        }

        public static void OnTrimMemory(TrimMemory level)
        {
            OmletBitmapLoader.OnTrimMemory(level);
        }

        public static void OnLowMemory()
        {
            OmletBitmapLoader.OnTrimMemory(TrimMemory.Complete);
        }

        /// <summary>
        /// Screens read the configuration (tablet layout, language) from the resources when they
        /// need it; the app keeps no copy of it.
        /// </summary>
        public static void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public static Type GetHomeActivityType(Context context)
        {
            return IsTablet ? typeof(HomeActivityTablet) : typeof(HomeActivityPhone);
        }

        public static Intent GetFeedIntent(Context context, long feedId)
        {
            var intent = new Intent(context, typeof(FeedActivity));
            intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
            return intent;
        }

        public static async void UpdateUnreadBadgeCount(Context context)
        {
            if (!Core.Model.DatabaseHelpers.DatabaseExists)
                return;
            // Counted on the message processor's connection after its queued batches (a chat marked
            // read as its screen closes), not on the shared one while the processor writes the feeds.
            var unread = await Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.GetObject(sc => ((Core.AppModel.AppStorageContext)sc).App.ListAllFeeds<Core.Model.Feed>().Sum(f => f.NumUnread));
            try
            {
                ShortcutBadger.SetBadge(context, unread);
            }
            catch (ShortcutBadgeException e)
            {
                Logger.WriteLine("Unread badge not set: {0}", e.Message);
            }
        }
    }
}
