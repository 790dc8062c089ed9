/*
 * Turns a realtime presence message from another member into a feed activity event, with an
 * expiration time derived from the message timestamp plus a duration.
 */
using System;

namespace Core.App
{
	public class FeedActivityProcessor :
		Messaging.IRealtimeMessageProcessor
	{
		[System.Runtime.Serialization.DataContract]
		class FeedPresence
		{
			[System.Runtime.Serialization.DataMember(Name = "a")]
			public string Activity;
			[System.Runtime.Serialization.DataMember(Name = "d")]
			public int? Duration;
		}


		public FeedActivityProcessor()
		{

		}


		public void ProcessMessage(Gartevia.LDRealtimeMessage msg)
		{
			Model.Feed feed;
			Model.Identity sender;
			// Both lookups run under the storage lock, and a message from an owned sender is
			// dropped while the lock is still held.
			lock (Shared.Storage)
			{
				feed = Shared.Storage.GetObjectByKey<Model.Feed>(msg.Feed.Encoded);
				sender = Shared.Storage.GetObjectByKey<Model.Identity>(RawIdentity.Create(msg.Sender, RawIdentity.IdentityType.Gartevia).ToString());
				if ((sender != null) && sender.Owned)
				{
					return;
				}
			}
			if ((feed == null) || (sender == null))
			{
				return;
			}

			var activity = JsonUtils.DeserializeObject<FeedPresence>(msg.Body);
			// With no duration in the body, 15 seconds is used.
			int duration = activity.Duration ?? 15;
			var timestamp = CommonUtils.JavaTimestampToDateTime(msg.Timestamp / 1000);
			var offlineTimestamp = timestamp.AddSeconds(duration);
			var args = new App.EventCoordinator.UserActivityEventArgs
			{
				Feed = feed.Id,
				SenderPrincipal = msg.Sender,
				SenderName = sender.Name,
				State = activity.Activity,
				Expiration = offlineTimestamp
			};
			// Example: a message stamped 5 seconds ago with duration 15 gives the notifier 10
			// seconds; an expiration already past is clamped to 0.
			App.AppPipelineProvider.Instance.EventCoordinator.FeedActivity.NotifyFeedActivity(args, (int)Math.Max((offlineTimestamp - DateTime.UtcNow).TotalSeconds, 0));
		}
	}
}
