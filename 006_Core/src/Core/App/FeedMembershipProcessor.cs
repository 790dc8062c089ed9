/*
 * Processes feed membership messages directly as a message processor. An add resolves the adder
 * and the added identities, inserts a member_added renderable and joins the added identity to the
 * feed; when that identity is owned, an expired or read-only feed is reopened and queued for
 * fetch. A delete inserts a member_removed renderable for feeds not owned by the device account,
 * removes the identity, and drops write access when it is owned. BeginBatch stores the commit task
 * used by identity updates and fetch continuations, and EndBatch clears it, so messages are
 * processed between the two.
 */
using System;
using System.Threading.Tasks;

namespace Core.App
{
	class FeedMembershipProcessor
		: Core.Messaging.IMessageProcessor<Core.AppModel.AppStorageContext>
	{
		private System.Threading.Tasks.Task _Commit;
		private bool _RenderablesUpdated;



		public FeedMembershipProcessor()
		{
		}



		public void BeginBatch(AppModel.AppStorageContext storage, System.Threading.Tasks.Task commit)
		{
			_RenderablesUpdated = false;
			_Commit = commit;
		}



		public void PostBatch()
		{
			if (_RenderablesUpdated)
			{
				App.AppPipelineProvider.Instance.EventCoordinator.NotifyNewRenderables();
			}

			_RenderablesUpdated = true;
		}



		public void EndBatch(AppModel.AppStorageContext storage)
		{
			_Commit = null;
		}



		public object ProcessMessage(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference)
		{
			Model.IMembershipObj obj;
			try
			{
				// A body that fails to parse is logged and ignored instead of failing the batch.
				obj = JsonUtils.DeserializeObject<Model.DbObj>(msg.Body);
			}
			catch (Exception e)
			{
				Logger.WriteLine("OBJ PARSE EXCEPTION {0}", e);
				return null;
			}

			if (obj.AdderAccount == null)
			{
				// ignore
				return null;
			}

			var addedAccountIdentity = RawIdentity.Create(System.Text.Encoding.UTF8.GetString(msg.Id.Id), RawIdentity.IdentityType.Gartevia);
			var adderIdentity = RawIdentity.Create(obj.AdderAccount, RawIdentity.IdentityType.Gartevia);
			// Both the adder and the added identities are created or updated; only the added one
			// is used further.
			Model.Identity addedAccount = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, adderIdentity);
			Model.Identity added = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, addedAccountIdentity);
			// Bit 0 of Flags is cleared on every processed add and remove.
			added.Flags &= ~1L;
			storage.UpdateObject(added);

			var dbObj = new Model.DbObj
			{
				Type = "member_added",
				FeedId = feed.Id,
				ServerTimestamp = msg.MilliTimestamp,
				SenderId = added.Id,
				Deleted = false
			};
			// The feed's renderable time only moves forward, and a null value counts as 0.
			feed.RenderableTime = Math.Max(feed.RenderableTime ?? 0, msg.MilliTimestamp);
			_RenderablesUpdated = true;

			dbObj.SenderId = added.Id;
			storage.InsertObject(dbObj);

			if (storage.App.AddIdentityToFeed(added, feed))
			{
				FeedUtils.UpdateFeedAutoProperties(storage, feed, added);
			}

			if (added.Owned)
			{
				// Only an expired or read-only feed is changed: bit 0 of FetchMask is set and a
				// fetch is queued after the commit task completes.
				if (feed.Expired || !feed.HasWriteAccess)
				{
					feed.Expired = false;
					feed.HasWriteAccess = true;
					feed.FetchMask |= 1L;
					storage.UpdateObject(feed);
					_Commit.ContinueWith(delegate(Task t) { Messaging.Pipeline.SharedInstance.Client.MessageConsumer.EnqueueFeedForFetch(feed); });
				}
			}
			return null;
		}



		public void ProcessDeleteMessage(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference)
		{
			var addedAccountIdentity = RawIdentity.Create(System.Text.Encoding.UTF8.GetString(msg.Id.Id), RawIdentity.IdentityType.Gartevia);
			var removed = storage.GetObjectByKey<Model.Identity>(addedAccountIdentity.ToString());

			if (removed == null)
			{
				return;
			}

			// No member_removed entry is written when the feed belongs to the device account.
			if (msg.Feed.Account != storage.Messaging.Device.Account)
			{
				var dbObj = new Model.DbObj
				{
					Type = "member_removed",
					FeedId = feed.Id,
					ServerTimestamp = msg.MilliTimestamp,
					SenderId = removed.Id,
					RemoverId = -1L,
					Deleted = false
				};
				_RenderablesUpdated = true;

				dbObj.SenderId = removed.Id;
				dbObj.RemoverId = -1L;
				storage.InsertObject(dbObj);
			}

			removed.Flags &= ~1L;
			storage.UpdateObject(removed);
			if (storage.App.RemoveIdentityFromFeed(removed, feed))
			{
				FeedUtils.UpdateFeedAutoProperties(storage, feed, removed);
			}
			if (removed.Owned)
			{
				feed.HasWriteAccess = false;
				storage.UpdateObject(feed);
			}
		}
	}
}
