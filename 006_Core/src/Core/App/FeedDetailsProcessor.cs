using System;

using Gartevia;

using Core.Model;

namespace Core.App
{
	class FeedDetailsProcessor : ObjectProcessor
	{
		bool _FavoritesUpdated;

		public FeedDetailsProcessor()
		{
		}

		public override object ProcessObject (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			if (feed == null)
				throw new System.InvalidProgramException ("Feed must exist before processing its details");

			var feed_obj = (IFeedDetailsObj)obj;

			if (!String.IsNullOrEmpty(feed_obj.Name))
			{
				feed.SpecifiedName = feed.Name = feed_obj.Name;
			}
			else
			{
				feed.SpecifiedName = null;
				feed.Name = ActionUtility.GenerateNameForFeed (storage, feed, false);
			}

			if (feed_obj.ThumbnailLink != null)
			{
				var derived_hash = GarteviaBlobProcessor.HashForGarteviaUrl (feed_obj.ThumbnailLink);
				feed.SpecifiedThumbnail = feed.ThumbnailHash = feed_obj.DecryptedHash ?? derived_hash;

				storage.Blob.EnsurePermanentBlobSource (feed_obj.ThumbnailLink, feed_obj.DecryptedHash, "image/jpeg");
			}

			storage.UpdateObject (feed);
			AppPipelineProvider.Instance.EventCoordinator.QueueFeedChangedEvent (feed);

			// defer updates as much as possible, they fire off other things
			if (feed.Favorite)
				_FavoritesUpdated = true;

			return null;
		}

		public override void PostBatch ()
		{
			base.PostBatch ();

			if (_FavoritesUpdated) {
				AppPipelineProvider.Instance.EventCoordinator.NotifyFavoritesChanged ();
				_FavoritesUpdated = false;
			}
		}
	}
}
