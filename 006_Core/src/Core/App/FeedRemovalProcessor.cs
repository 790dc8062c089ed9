using Core.Model;
using Gartevia;
using Core.Messaging;

namespace Core.App
{
	class FeedRemovalProcessor : ObjectProcessor
	{
		public FeedRemovalProcessor ()
		{
		}

		public override object ProcessObject (AppModel.AppStorageContext storage, Feed control_feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			var removal_obj = (IFeedRemovalObj)obj;

			var removed_feed = storage.GetObjectByKey<Feed> (removal_obj.RemovedFromFeed);
			if (removed_feed == null)
				return null;

            if (removed_feed.MembershipTime != null && removed_feed.MembershipTime > obj.ServerTimestamp)
            {
                return null;
            }

            if (storage.GetObjectByKey<Identity>(msg.Owner).Owned)
            {
                removed_feed.Expired = true;
                removed_feed.FetchMask |= 1;
                storage.UpdateObject(removed_feed);
            
                ExceptionSupport.IgnoreExceptions(_Commit.ContinueWith(t =>
                {
                    Pipeline.SharedInstance.Client.MessageConsumer.EnqueueFeedForFetch(removed_feed);
                    AppPipelineProvider.Instance.EventCoordinator.NotifyFavoritesChanged();
                }), true);
            }
            
			return null;
		}
	}
}
