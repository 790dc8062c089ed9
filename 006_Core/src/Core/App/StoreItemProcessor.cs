/*
 * Handles system messages about store items keyed by an item id in the message id. When the body
 * marks the item as user removed, the stored app or sticker pack is unpinned (apps also lose
 * integration) and the matching notify flag is set; otherwise a StoreItemHandler that sets it
 * pinned is scheduled through the message sender. PostBatch raises app and sticker notifications
 * from those flags, which BeginBatch resets.
 */
using System.Threading.Tasks;

namespace Core.App
{
	class StoreItemProcessor
		: ObjectProcessor
	{
		private bool _NotifyStickersUpdated;
		private bool _NotifyAppsUpdated;
		/// <summary>
		/// Holds the item last looked up and keeps it across calls; PostBatch passes it to the
		/// sticker notification.
		/// </summary>
		private Core.Model.StoreItem UpdateItem;

		public StoreItemProcessor()
		{
		}

		public override void BeginBatch(AppModel.AppStorageContext storage, Task commit)
		{
			base.BeginBatch(storage, commit);
			_NotifyAppsUpdated = false;
			_NotifyStickersUpdated = false;
		}

		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			// The raw id bytes serve as the storage key, while their JSON form gives the item
			// type.
			byte[] referencedId = msg.Id.Id;
			var storeItemId = JsonUtils.DeserializeObject<Gartevia.LDItemId>(msg.Id.Id);
			if (storeItemId == null)
			{
				return null;
			}
			// Only messages owned by system are applied.
			if (msg.Owner != "system")
			{
				// ignore non-system messages
				return null;
			}

			var subobj = JsonUtils.DeserializeObject<_ItemIdObj>(msg.Body);

			if (subobj.userRemoved)
			{
				if (storeItemId.ItemType == Gartevia.LDItemId.ITEM_TYPE_APP)
				{
					UpdateItem = storage.GetObjectByKey<Model.AppItem>(referencedId);
					_NotifyAppsUpdated = true;
				}
				else if (storeItemId.ItemType == Gartevia.LDItemId.ITEM_TYPE_STICKER_PACK)
				{
					UpdateItem = storage.GetObjectByKey<Model.StickerItem>(referencedId);
					_NotifyStickersUpdated = true;
				}
				if (UpdateItem != null)
				{
					UpdateItem.Pinned = false;
					if (storeItemId.ItemType == Gartevia.LDItemId.ITEM_TYPE_APP)
					{
						((Model.AppItem)UpdateItem).IsIntegrated = false;
					}
					storage.UpdateObject(UpdateItem);
				}
			}
			else
			{
				Messaging.Pipeline.SharedInstance.Client.MessageSender.ScheduleMessageFromProcessorThread(storage, _Commit, new Messaging.StoreItemHandler
				{
					ItemId = storeItemId,
					SetPinned = !subobj.userRemoved
				});
			}

			return null;
		}


		public override void PostBatch()
		{
			base.PostBatch();
			if (_NotifyAppsUpdated)
			{
				App.AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();
			}
			if (_NotifyStickersUpdated)
			{
				App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(UpdateItem as Model.StickerItem);
			}
		}

		class _ItemIdObj
		{
			public bool userRemoved { set; get; }
		}
	}
}
