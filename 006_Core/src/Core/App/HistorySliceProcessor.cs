/*
 * Records the hash of each history slice for each feed. It makes sure a CloudSyncFeed row exists
 * for the feed's short id, then inserts or updates the bundle row matched by that feed and the
 * slice label.
 */
using System.Linq;
using Core.Model;
using Core.Messaging;
using Core.Util;
using Gartevia;

namespace Core.App
{
	class HistorySliceProcessor : ObjectProcessor
	{
		public HistorySliceProcessor ()
		{

		}

		public override object ProcessObject (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			var historySlice = obj as IHistorySliceObj;

			var shortFeedId = CloudProvider.ShortFeedId (feed.Identifier);
			// The label is built from the slice bounds, so start 100 and end 200 give t_100_200,
			// and it is combined with the feed id to find the bundle.
			var sliceLabel = string.Format ("t_{0}_{1}", historySlice.StartTime, historySlice.EndTime);

			var cloudSyncFeed = storage.GetObjectByKey<CloudSyncFeed> (shortFeedId);
			if (cloudSyncFeed == null) {
				cloudSyncFeed = new CloudSyncFeed () { ShortFeedId = shortFeedId };
				storage.InsertObject (cloudSyncFeed);
			}

			var bundleQuery = string.Format ("SELECT * FROM {0} WHERE {1}=? AND {2}=?",
				                  "CloudSyncMessageBundle", "CloudSyncFeedId", "Label");
			// If more than one row matches, only the first one is updated.
			var cloudSyncMessageBundle = storage.DatabaseConnection.Query<CloudSyncMessageBundle> (bundleQuery, cloudSyncFeed.Id, sliceLabel).FirstOrDefault ();
			if (cloudSyncMessageBundle == null) {
				cloudSyncMessageBundle = new CloudSyncMessageBundle () { CloudSyncFeedId = cloudSyncFeed.Id, SliceHash = historySlice.SliceHash, Label = sliceLabel };
				storage.InsertObject (cloudSyncMessageBundle);
			} else {
				// The new hash is set on the object and then saved with UpdateObject.
				cloudSyncMessageBundle.SliceHash = historySlice.SliceHash;
				storage.UpdateObject (cloudSyncMessageBundle);
			}

			return null;
		}
	}
}
