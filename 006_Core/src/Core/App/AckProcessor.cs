/*
 * Records a read acknowledgement: the sender's identity is looked up or created, and that member's
 * LastAck in the feed only moves forward, so a stale or missing ack timestamp leaves it as it is.
 */
namespace Core.App
{
	class AckProcessor
		: ObjectProcessor
	{
		public AckProcessor()
		{
		}



		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var ackObj = obj as Model.IAckObj;
			// A missing timestamp becomes 0, which never passes the greater-than test below.
			long ack = ackObj.AckTimestamp ?? 0;
			var identity = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, RawIdentity.Create(msg.Owner, RawIdentity.IdentityType.Gartevia));
			Model.FeedMember existingMember = new Model.FeedMember
			{
				FeedId = feed.Id,
				IdentityId = identity.Id
			};
			var member = storage.GetObjectByKey<Model.FeedMember>(existingMember.IdentityFeed);
			if ((member != null) && (ack > member.LastAck))
			{
				member.LastAck = ack;
				storage.UpdateObject(member);
			}
			return null;
		}
	}
}
