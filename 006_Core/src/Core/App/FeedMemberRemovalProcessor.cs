using System;
using Core.Model;
using Gartevia;

namespace Core.App
{
	class FeedMemberRemovalProcessor : ObjectProcessor
	{
		public FeedMemberRemovalProcessor ()
		{
		}

		public override object ProcessObject (AppModel.AppStorageContext storage, Feed control_feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			if (msg.Feed.Account != storage.Messaging.Device.Account)
				return null;

			IRemovalNoticeObj notice_obj = JsonUtils.DeserializeObject<DbObj> (msg.Body);

			var remover_id = RawIdentity.Create (notice_obj.RemoverAccount).ToString ();
			var remover = storage.GetObjectByKey<Identity> (remover_id);
			
			var removed_id = RawIdentity.Create (notice_obj.RemovedAccount).ToString ();
			var removed = storage.GetObjectByKey<Identity> (removed_id);
			if (removed == null || remover == null || removed.Owned)
				return null;

			var notice_obj_with_dynamicfields = new DbObj()
			{
				Type = "member_removed",
				FeedId = control_feed.Id,
				ServerTimestamp = msg.MilliTimestamp,
				SenderId = removed.Id,
				RemoverId = remover.Id,
				Deleted = false,
			};

			_RenderablesUpdated = true;
			notice_obj_with_dynamicfields.SenderId = removed.Id;
			notice_obj_with_dynamicfields.RemoverId = remover.Id;

			storage.InsertObject (notice_obj_with_dynamicfields);
			AppPipelineProvider.Instance.EventCoordinator.QueueObjInFeedEvent (new IObj[] { notice_obj_with_dynamicfields }, NoObjs, NoObjs);
			return null;
		}
	}
}
