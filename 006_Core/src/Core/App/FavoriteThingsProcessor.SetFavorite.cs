using System.Threading.Tasks;

namespace Core.App
{
	public partial class FavoriteThingsProcessor
	{
		/// <summary>
		/// Marks the stored feed with the given key a favorite, or no longer one, as a favorite
		/// message from the "me" feed does, for a change made on this device (ActionUtility
		/// sends it to the service in the same action). The favorites' observers are told once
		/// the action is stored.
		/// </summary>
		internal void SetFavoriteFeedFromProcessor(Core.AppModel.AppStorageContext storage, Task commit, string feedKey, bool favorite)
		{
			Model.Feed feed = storage.GetObjectByKey<Model.Feed>(feedKey);
			if (feed == null)
			{
				return;
			}
			feed.Favorite = favorite;
			storage.UpdateObject(feed);
			AppPipelineProvider.Instance.EventCoordinator.QueueFeedChangedEvent(feed);

			Model.FavoriteFeed favoriteFeed = storage.GetObjectByKey<Model.FavoriteFeed>(feed.Id);
			if (favorite && favoriteFeed == null)
			{
				storage.InsertObject(new Core.Model.FavoriteFeed() { FeedId = feed.Id });
			}
			else if (!favorite && favoriteFeed != null)
			{
				storage.DeleteObject(favoriteFeed);
			}

			commit.ContinueWith(t => App.AppPipelineProvider.Instance.EventCoordinator.NotifyFavoritesChanged(), TaskContinuationOptions.OnlyOnRanToCompletion);
		}
	}
}
