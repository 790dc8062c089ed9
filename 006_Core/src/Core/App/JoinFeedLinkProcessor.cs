/*
 * Stores a join URL on the feed when the link object carries one and the message owner parses as a
 * server identity; other messages are ignored.
 */
namespace Core.App
{
	class JoinFeedLinkProcessor
		: ObjectProcessor
	{
		public JoinFeedLinkProcessor()
		{
		}



		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var joinObj = obj as Model.IJoinFeedLinkObj;

			if (joinObj.Url == null)
			{
				return null;
			}

			var owner = RawIdentity.Create(msg.Owner, RawIdentity.IdentityType.Gartevia);
			if (owner.Type != RawIdentity.IdentityType.Server)
			{
				// only process server-published links
				return null;
			}

			feed.JoinFeedUrl = joinObj.Url;
			storage.UpdateObject(feed);

			return null;
		}
	}
}
