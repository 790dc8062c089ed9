/*
 * Turns a like tapped on a notification into a like message. It reads the object and feed ids from
 * the intent and loads the object under the storage lock. Only when that object exists and has a
 * MessageId does it start NetworkService and schedule a LikeSender for the loaded feed.
 */
using Android.Content;
using Core;
using Core.App;
using Core.Model;
using Core.Messaging;


namespace App.Droid
{
	[BroadcastReceiver(
            Enabled = true,
            Exported = false
	)]
	class NotificationLikeReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			// Absent extras give 0, which is then looked up like any other id.
			long objId = intent.GetLongExtra("zaldaria.intent.extra.OBJECT_ID", 0);
			long feedId = intent.GetLongExtra("zaldaria.intent.extra.FEED_ID", 0);

			var obj = Core.App.Shared.Storage.Locked((sc) => sc.GetObjectById<DbObj>(objId));
			if(obj == null)
				return;

			if(obj.MessageId == null) {
				Logger.WriteLine("message doesnt have a unique id");
				return;
			}

			var startService = new Intent(context, typeof(NetworkService));
			context.StartService(startService);

			var feed = Core.App.Shared.Storage.Locked((sc)=>sc.GetObjectById<Feed>(feedId));
			Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new LikeSender(feed, obj, false));
		}
	}
}
