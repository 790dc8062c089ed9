using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Core;
using Core.Model;

namespace App.Droid
{
	/// <summary>
	/// The app as a whole rather than one screen: its start in the process (OSMContentProvider,
	/// created before any activity, hands on the application's lifecycle here), the kind of device
	/// it lays itself out for, the deep links that wait for the home screen, and the unread badge
	/// on the launcher icon.
	/// </summary>
	public static class OmletApp
	{
		/// <summary>
		/// Sizes, in dip, of the small and the larger round profile pictures.
		/// </summary>
		public const int Profile_Picture_Size_Small = 60;
		public const int Profile_Picture_Size_Medium = 90;

		/// <summary>
		/// An "omlet://feed/join..." link the app was opened with, kept until the home screen
		/// opens it.
		/// </summary>
		public static string PendingIntentJoinFeed { get; set; }

		/// <summary>
		/// An "omlet://addMe..." link the app was opened with, kept until the home screen opens it.
		/// </summary>
		public static string PendingIntentAddContact { get; set; }

		/// <summary>
		/// True where the resources lay the app out for a tablet (the tablet_ui flag): one home
		/// screen holds the chat list and the open chat side by side.
		/// </summary>
		public static bool IsTablet
		{
			get { return Application.Context.Resources.GetBoolean(Resource.Boolean.tablet_ui); }
		}

		/// <summary>
		/// Whether the games (the arcade, challenges, leaderboards) are offered: this app offers
		/// them on every device.
		/// </summary>
		public static bool SupportsGames
		{
			get { return true; }
		}

		public static Type GetHomeActivityType(Context context)
		{
			return IsTablet ? typeof(HomeActivityTablet) : typeof(HomeActivityPhone);
		}

		/// <summary>
		/// The intent that opens a chat: its own screen on a phone, the home screen showing it on a
		/// tablet.
		/// </summary>
		public static Intent GetFeedIntent(Context context, long feedId)
		{
			var intent = new Intent(context, IsTablet ? GetHomeActivityType(context) : typeof(FeedActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
			return intent;
		}

		/// <summary>
		/// Puts the number of unread messages, over every chat still open, on the launcher icon. A
		/// launcher that takes no badge is left alone.
		/// </summary>
		public static void UpdateUnreadBadgeCount(Context context)
		{
			var unread = Core.App.Shared.Storage.Locked(sc => sc.App.ListAllFeeds<Core.AppModel.Feed>().Sum(feed => feed.NumUnread));
			try {
				ShortcutBadger.SetBadge(context, unread);
			} catch (ShortcutBadgeException e) {
				Logger.WriteLine("No unread badge: {0}", e.Message);
			}
		}

		/// <summary>
		/// The start of the app's process: messages that arrive while it runs are handed to the
		/// notification state, which decides what to show in the status bar.
		/// </summary>
		public static void OnCreate(Context context)
		{
			AppSupport.ObjNotificationHandler = (storage, obj, timestamp) =>
				NotificationState.InstanceTask.Result.SetObjNotificationForFeed(storage, obj, timestamp);
			AppSupport.RefNotificationHandler = (storage, msg, reference, timestamp) =>
				NotificationState.InstanceTask.Result.SetRefNotificationForFeed(storage, msg, reference, timestamp);
		}

		/// <summary>
		/// Once the app's screens are out of sight, the pooled database connections are let go.
		/// </summary>
		public static void OnTrimMemory(TrimMemory level)
		{
			if (level >= TrimMemory.UiHidden)
				ReleaseMemory();
		}

		public static void OnLowMemory()
		{
			ReleaseMemory();
		}

		/// <summary>
		/// The locale and region are read again when they are next asked for
		/// (PlatformUtils.OmletUILocale), so the app keeps nothing a new configuration makes stale.
		/// </summary>
		public static void OnConfigurationChanged(Configuration newConfig)
		{
		}

		static void ReleaseMemory()
		{
			DatabaseHelpers.PooledSQLiteConnection.EvacuatePool();
			GC.Collect();
		}
	}
}
