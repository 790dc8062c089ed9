using Gartevia;
using Core.Model;
using Core.Messaging;

namespace Core.App
{
	class PictureProcessor : ObjectProcessor
	{
		public PictureProcessor()
		{
		}

		public override object ProcessObject(AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			if (obj.FullSizeHash == null || obj.ThumbnailHash == null || obj.NullableFullSizeHeight == null || obj.NullableFullSizeWidth == null)
				return null;

			var return_value = base.ProcessObject(storage, feed, msg, reference, obj, existing);

			var picture = (IPictureObj)obj;

			if (feed.Picture1Id == null || (feed.Picture1Time != null && feed.Picture1Time < picture.ServerTimestamp))
			{
				feed.Picture1Id = picture.Id;
				feed.Picture1Time = picture.ServerTimestamp;
			}

			if (IsRecent(picture))
			{
				var hash = picture.ThumbnailHash;

				// background preload thumbnail blob.
				_Commit.ContinueWith(t => ExceptionSupport.IgnoreExceptions(AppSupport.Shared.GetBlobPath (feed.Identifier, hash, false),
					true));
			}

			bool authored_by_device = (storage.Messaging.Device.Account == msg.Owner);
			if (!authored_by_device && feed.Id != AppSupport.CurrentFeedId && obj.ServerTimestamp > (feed.LastReadTime ?? AppSupport.InitialInstall)
				&& IsInterestingUpdate(obj))
			{
				var sender = storage.GetObjectById<Identity>(obj.SenderId);

				if (sender != null && !sender.Blocked)
				{
					feed.NumUnreadPictures++;

				    storage.UpdateObject(feed, null);
				}
			}

			return return_value;
		}
	}
}
