/*
 * Applies favorite add and remove messages for feeds and people, takes only those from the user's
 * own feed, and branches on the message id type. A feed favorite sets Feed.Favorite and keeps a
 * FavoriteFeed row; a person favorite flags every linked identity of the account and keeps a
 * FavoriteAccount row. Each accepted message sets _FavoritesUpdated, and PostBatch sends one
 * favorites-changed notification per batch and clears the flag. The constructor stores the new
 * instance in the static Instance.
 */
using System.Threading.Tasks;

namespace Core.App
{
	public partial class FavoriteThingsProcessor
		: ObjectProcessor
	{
		/// <summary>
		/// Set by any accepted add or delete, even for id types that match neither branch; only
		/// PostBatch clears it.
		/// </summary>
		private bool _FavoritesUpdated;
		internal static FavoriteThingsProcessor Instance { set; get; }



		public FavoriteThingsProcessor()
		{
			Instance = this;
		}



		public override object ProcessObject(Core.AppModel.AppStorageContext storage, Core.Model.Feed feed, Gartevia.LDMessage msg, Core.Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			// Favorites from any feed but the device account's own are logged and skipped, so no
			// flag is set.
			if (!FeedUtils.IsMeFeed(storage.Messaging.Device.Account, msg.Feed))
			{
				Logger.WriteLine("Ignoring favorite from alternate user {0}", msg.Owner);
				return null;
			}

			if (msg.Id.Type == "!ffeed")
			{
				ProcessFavoriteFeed(storage, msg);
			}
			else if (msg.Id.Type == "!fperson")
			{
				ProcessFavoritePerson(storage, msg);
			}

			_FavoritesUpdated = true;
			return null;
		}


		public override void ProcessDeleteObject(Core.AppModel.AppStorageContext storage, Core.Model.Feed feed, Gartevia.LDMessage msg, Core.Model.MMessage reference, Model.DbObj existing)
		{
			if (!FeedUtils.IsMeFeed(storage.Messaging.Device.Account, msg.Feed))
			{
				Logger.WriteLine("Ignoring favorite from alternate user {0}", msg.Owner);
				return;
			}

			if (msg.Id.Type == "!ffeed")
			{
				ProcessDeleteFavoriteFeed(storage, msg);
			}
			else if (msg.Id.Type == "!fperson")
			{
				ProcessDeleteFavoritePerson(storage, msg);
			}
			_FavoritesUpdated = true;
		}



		private void ProcessFavoriteFeed(Core.AppModel.AppStorageContext storage, Gartevia.LDMessage msg)
		{
			// The message id bytes hold the feed as UTF-8 text, and its re-encoded form is the
			// storage key.
			Gartevia.LDFeed favorite = Gartevia.LDFeed.Decode(System.Text.Encoding.UTF8.GetString(msg.Id.Id));
			string feedId = favorite.Encoded;
			Model.Feed feed = storage.GetObjectByKey<Model.Feed>(feedId);
			if (feed == null)
			{
				// An unknown feed is created as expired and queued for fetch in a continuation of
				// the commit task, so the fetch is requested after the batch commit.
				feed = new Core.Model.Feed
				{
					Identifier = feedId,
					Kind = favorite.Kind,
					Favorite = true,
					Expired = true
				};
				storage.InsertObject(feed);
				_Commit.ContinueWith(delegate(Task t) { Messaging.Pipeline.SharedInstance.Client.MessageConsumer.EnqueueFeedForFetch(feed); });
			}
			else
			{
				feed.Favorite = true;
				storage.UpdateObject(feed);
			}

			// The FavoriteFeed row is added in either branch unless one already exists for the
			// feed.
			if (storage.GetObjectByKey<Model.FavoriteFeed>(feed.Id) == null)
			{
				storage.InsertObject(new Core.Model.FavoriteFeed() { FeedId = feed.Id });
			}
		}


		private void ProcessDeleteFavoriteFeed(Core.AppModel.AppStorageContext storage, Gartevia.LDMessage msg)
		{
			string feedId = Gartevia.LDFeed.Decode(System.Text.Encoding.UTF8.GetString(msg.Id.Id)).Encoded;
			Model.Feed feed = storage.GetObjectByKey<Model.Feed>(feedId);
			// Removing a favorite for an unknown feed does nothing; no Feed row is created.
			if (feed == null)
			{
				return;
			}
			feed.Favorite = false;
			storage.UpdateObject(feed);
			Model.FavoriteFeed favoriteFeed = storage.GetObjectByKey<Model.FavoriteFeed>(feed.Id);
			if (favoriteFeed != null)
			{
				storage.DeleteObject(favoriteFeed);
			}
		}


		private void ProcessFavoritePerson(Core.AppModel.AppStorageContext storage, Gartevia.LDMessage msg)
		{
			string identityId = System.Text.Encoding.UTF8.GetString(msg.Id.Id);
			RawIdentity favorite = RawIdentity.Create(identityId, RawIdentity.IdentityType.Gartevia);
			// The identity is created if missing, and its AccountId leads to the account whose
			// linked identities are all flagged.
			Model.Identity linkedIdentity = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, favorite);

			var account = storage.GetObjectById<Model.MAccount>(linkedIdentity.AccountId);
			foreach (string id in account.LinkedIdentities)
			{
				var i = storage.GetObjectByKey<Model.Identity>(id);
				i.Favorite = true;
				storage.UpdateObject(i);
			}

			if (storage.GetObjectByKey<Model.FavoriteAccount>(linkedIdentity.AccountId) == null)
			{
				storage.InsertObject(new Core.Model.FavoriteAccount { AccountId = linkedIdentity.AccountId });
			}
		}


		private void ProcessDeleteFavoritePerson(Core.AppModel.AppStorageContext storage, Gartevia.LDMessage msg)
		{
			string identityId = System.Text.Encoding.UTF8.GetString(msg.Id.Id);
			// Here the id text is the account key directly; an unknown account ends the removal.
			var account = storage.GetObjectByKey<Model.MAccount>(identityId);
			if (account == null)
			{
				return;
			}

			foreach (string id in account.LinkedIdentities)
			{
				var i = storage.GetObjectByKey<Model.Identity>(id);
				i.Favorite = false;
				storage.UpdateObject(i);
			}
			// The master identity is cleared separately, in addition to the linked identities.
			var masterIdentity = storage.GetObjectById<Model.Identity>(account.MasterIdentity);
			masterIdentity.Favorite = false;
			storage.UpdateObject(masterIdentity);

			var favoriteAccount = storage.GetObjectByKey<Model.FavoriteAccount>(account.Id);
			if (favoriteAccount != null)
			{
				storage.DeleteObject(favoriteAccount);
			}
		}


		public override void PostBatch()
		{
			base.PostBatch();

			// Notifying once after the batch, not per message, gives listeners a single event
			// however many favorites changed.
			if (_FavoritesUpdated)
			{
				App.AppPipelineProvider.Instance.EventCoordinator.NotifyFavoritesChanged();
				_FavoritesUpdated = false;
			}
		}
	}
}
