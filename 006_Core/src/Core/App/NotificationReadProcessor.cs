/*
 * Marks notifications as seen before the object's last read time, only when that time is present
 * and the message owner is the device account.
 */
namespace Core.App
{
	class NotificationReadProcessor
		: ObjectProcessor
	{
		public NotificationReadProcessor()
		{
		}



		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var lastReadObj = obj as Model.INotificationReadObj;
			if (lastReadObj.LastReadTime == null)
			{
				return null;
			}

			long last = lastReadObj.LastReadTime.Value;

			if (storage.Messaging.Device.Account != msg.Owner)
			{
				return null;
			}

			storage.App.MarkNotificationsSeenBefore(last);

			return null;
		}
	}
}
