using Gartevia;
using Core.Model;

namespace Core.App
{
	/// <summary>
	/// The processor of "video" objects: stores them as ObjectProcessor does and counts a new one
	/// among the feed's unread ones (NumUnreadVideos) as PictureProcessor counts pictures.
	/// </summary>
	class VideoProcessor : ObjectProcessor
	{
		public VideoProcessor()
		{
		}

		public override object ProcessObject(AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			var return_value = base.ProcessObject(storage, feed, msg, reference, obj, existing);

			bool authored_by_device = (storage.Messaging.Device.Account == msg.Owner);
			if (existing == null && !authored_by_device && feed.Id != AppSupport.CurrentFeedId && obj.ServerTimestamp > (feed.LastReadTime ?? AppSupport.InitialInstall)
				&& IsInterestingUpdate(obj))
			{
				var sender = storage.GetObjectById<Identity>(obj.SenderId);
				if (sender != null && !sender.Blocked)
				{
					feed.NumUnreadVideos++;
					storage.UpdateObject(feed);
				}
			}

			return return_value;
		}
	}
}
