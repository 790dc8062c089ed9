using System.Linq;

namespace Core.App
{
	class LastReadProcessor
		: ObjectProcessor
	{
		public LastReadProcessor()
		{
		}



		/// <summary>
		/// Read receipts move a member's LastRead, and for the own account the feed's unread count
		/// too, forward only.
		/// </summary>
		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var lastReadObj = obj as Model.ILastReadObj;
			if (lastReadObj.LastReadTime == null)
			{
				return null;
			}

			long last = lastReadObj.LastReadTime.Value;
			var identity = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, RawIdentity.Create(msg.Owner, RawIdentity.IdentityType.Gartevia));
			Model.FeedMember existingMember = new Model.FeedMember
			{
				FeedId = feed.Id,
				IdentityId = identity.Id
			};
			var member = storage.GetObjectByKey<Model.FeedMember>(existingMember.IdentityFeed);
			if ((member != null) && (last > member.LastRead))
			{
				member.LastRead = last;
				storage.UpdateObject(member);
			}

			if (storage.Messaging.Device.Account == msg.Owner)
			{
				if (msg.Feed.IsSystemFeed)
				{
					// In a system feed, the message id names the feed the receipt refers to.
					var feedId = JsonUtils.DeserializeObject<Gartevia.LDFeed>(msg.Id.Id);
					string myFeedId = feedId.Encoded;
					feed = storage.GetObjectByKey<Model.Feed>(myFeedId);
				}
				if (last > (feed.LastReadTime ?? 0))
				{
					feed.LastReadTime = last;
					storage.UpdateObject(feed);

					// The stored count misses rows still pending in this batch, so pending inserts
					// after "last" are added and pending deletes are subtracted.
					int totalUnread = storage.App.TotalUnreadCountForFeed(feed.Id, last);
					totalUnread += storage.InsertedObjects<Model.DbObj>().Count(x => ((x.FeedId == feed.Id) && x.Renderable && (x.ServerTimestamp > last)));
					totalUnread -= storage.DeletedObjects<Model.DbObj>().Count(x => ((x.FeedId == feed.Id) && x.Renderable && (x.ServerTimestamp > last)));
					storage.App.SetUnreadCount(feed.Id, last, totalUnread);

					lock (App.AppPipelineProvider.Instance.EventCoordinator)
					{
						App.AppPipelineProvider.Instance.EventCoordinator.SetFeedListChanged();
					}

					_RenderablesUpdated = true;
				}
			}
			return null;
		}
	}
}
