/*
 * Applies acceptance changes that this account sends about a feed: it stores the new acceptance
 * level or, when the level is Blocked, deletes the feed together with its like notifications.
 * BeginBatch must run first, because ProcessMessage chains work onto the commit task saved there,
 * and EndBatch drops that task.
 */
using System;
using System.Collections.Generic;
using Core.Model;
using Core.Messaging;
using Core.Util;
using Gartevia;

namespace Core.App
{
	class AcceptanceChangeProcessor : IMessageProcessor<AppModel.AppStorageContext>
	{
		System.Threading.Tasks.Task _Commit;

		public AcceptanceChangeProcessor()
		{

		}	

		public void BeginBatch(AppModel.AppStorageContext storage, System.Threading.Tasks.Task commit)
		{
			_Commit = commit;
		}

		public object ProcessMessage(AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			// Only accept acceptance changes owned by this account.
			if (msg.Owner != storage.Messaging.Device.Account)
				return null;

			var acceptanceChange = JsonUtils.DeserializeObject<LDAcceptanceChange>(msg.Body);

			var acceptance = Feed.AcceptanceFromString(acceptanceChange.Acceptance);
			// Only a move away from NotAccepted queues a fetch, and the fetch is chained onto the
			// commit so it runs after this batch is written.
			if (acceptance != (long)Acceptance.NotAccepted && feed.Acceptance == (long)Acceptance.NotAccepted)
			{
				_Commit.ContinueWith(t => Pipeline.SharedInstance.Client.MessageConsumer.EnqueueFeedForFetch(feed));
			}

			if (acceptance == (long)Acceptance.Blocked)
			{
				var notificationsForMoment = new List<Notification>();
				var notifications = storage.App.ListLatestNotifications<Notification>();
				// Only Like notifications whose referenced object still exists and belongs to this
				// feed are collected, so they are removed together with the feed.
				foreach (var notification in notifications)
				{
					if (notification.Type == NotificationType.Like)
					{
						var contentObject = storage.GetObjectById<DbObj>(notification.ReferenceId);
						if (contentObject != null && contentObject.FeedId == feed.Id)
						{
							notificationsForMoment.Add(notification);
						}
					}
				}
				storage.App.DeleteFeedAndContents(feed, notificationsForMoment);
			}
			else
			{
				feed.Acceptance = acceptance;
				storage.UpdateObject(feed);
			}
			
			return null;
		}

		public void ProcessDeleteMessage(AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			
		}

		public void EndBatch(AppModel.AppStorageContext storage)
		{
			_Commit = null;
		}

		public void PostBatch()
		{

		}

	}
}
