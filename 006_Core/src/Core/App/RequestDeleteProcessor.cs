using System;
using Core.Model;
using Gartevia;

namespace Core.App
{
	class RequestDeleteProcessor : ObjectProcessor
	{
		public RequestDeleteProcessor ()
		{
		}
		public override object ProcessObject (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			var delete_obj = (IRequestDeleteObj)obj;

			if (delete_obj.ReferenceId == null)
				return null;

			LDTypedId target_id;
			try {
				target_id = LDTypedId.Decode (delete_obj.ReferenceId);
			} catch (Exception) {
				Logger.WriteLine ("Invalid target for delete");
				return null;
			}

			var feed_id = LDMessage.EncodeFeedIdTypedId (feed.DecodedFeed, target_id);

			var mmsg = storage.GetObjectByKey<MMessage> (feed_id);
			if (mmsg == null) {
				DelayProcessingForDependency (msg, delete_obj.ReferenceId);
				return null; // we'll deal with it later.
			}

			var target = storage.GetObjectByKey<DbObj> (mmsg.Id);
			if (target == null)
				return null;

			var sender = storage.GetObjectById<Identity> (target.SenderId);

			var device = storage.Messaging.Device.Account;
			if (device == sender.ParsedPrincipal.Value && msg.Owner != device) {
				target.Deleted = true;
				storage.UpdateObject (target, typeof(DbObj));
			} else {
				_RenderablesUpdated = true;
				PerformDelete (storage, feed, target);
			}

			return null;
		}

		public static void PerformDelete(AppModel.AppStorageContext storage, Feed feed, DbObj deleted)
		{
			if (deleted.Type == "comment") {
				var parent = storage.GetObjectById<DbObj> (deleted.ParentId ?? -1);
				if (parent != null) {
					if (parent.CommentCount > 0) {
						parent.CommentCount -= 1;
						storage.UpdateObject (parent);
					} else {
						Logger.WriteLine ("The comment count was too low!!");
					}
				} else {
					Console.WriteLine ("The comment's parent is missing! Was it deleted?");
				}
			}

			storage.DeleteObject (deleted, typeof(DbObj));

			if (feed.RenderableObjId == deleted.Id || feed.Picture1Id == deleted.Id) {
				UpdateFeedRenderables (storage, feed);
			}

			if (deleted.CombinedLikes != null && deleted.CombinedLikes.Count > 0) {
				DeleteNotificationsForDeletedObj (storage, deleted);
			}

			DecrementFeedUnreadTimes (storage, feed, deleted);
		}

		static void DeleteNotificationsForDeletedObj (AppModel.AppStorageContext storage, DbObj inFlightObj)
		{
			var key = string.Format ("{0}-{1}", NotificationType.Like, inFlightObj.Id);
			var existing = storage.Locked(sc => sc.GetObjectByKey<Notification> (key));
			if (existing != null) {
				storage.DeleteObject (existing);
			}
		}

		public static void DecrementFeedUnreadTimes(AppModel.AppStorageContext storage, Feed feed, DbObj obj)
		{
			// Reset unread counts
			if (feed.LastReadTime != null && feed.LastReadTime <= obj.ServerTimestamp) {
				if (obj.Type == "picture") {
					storage.App.ResetUnreadPictureCount (feed.Id, 1);
				} else if (obj.Type == "animated_gif") {
					storage.App.ResetUnreadGifCount (feed.Id, 1);
				} else if (obj.Type == "video") {
					storage.App.ResetUnreadVideoCount (feed.Id, 1);
				} else {
					storage.App.ResetUnreadCount (feed.Id, feed.LastReadTime ?? CommonUtils.CurrentTimeMillis(), 1);
				}
			}
		}

		public static void UpdateFeedRenderables(AppModel.AppStorageContext storage, Feed feed)
		{
			storage.FlushChanges ();

			feed.RenderableTime = null;
			feed.RenderableObjId = 0;
			feed.Picture1Id = null;
			feed.Picture1Time = null;

			var obj = storage.App.GetLatestRenderable (feed);
			if (obj == null) {
				feed.RenderableTime = null;
				feed.RenderableObjId = 0;
			} else {
				feed.RenderableTime = obj.ServerTimestamp;
				feed.RenderableObjId = obj.Id;
			}

			var objs = storage.App.GetLatestPicture (feed);
			if (objs.Count > 0) {
				feed.Picture1Id = objs [0].Id;
				feed.Picture1Time = objs [0].ServerTimestamp;
			}

			storage.UpdateObject (feed);
		}
	}
}
