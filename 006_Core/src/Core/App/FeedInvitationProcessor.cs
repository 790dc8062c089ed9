/*
 * Handles a hashed-identity invitation to a feed: the invitee is resolved through a stored hashed
 * identity's principal when one exists; otherwise a hashed placeholder identity with a generic
 * name is created. It is then added to the feed. Deletion removes both the principal and the
 * hashed identity from the feed, and refreshes the feed's auto properties whenever membership
 * changed.
 */
namespace Core.App
{
	class FeedInvitationProcessor
		: ObjectProcessor
	{
		public FeedInvitationProcessor()
		{
		}



		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var addedObj = obj as Model.IMembershipObj;
			// Messages without an adder account are skipped before the base processing runs.
			if (addedObj.AdderAccount == null)
			{
				// ignore
				return null;
			}
			object retval = base.ProcessObject(storage, feed, msg, reference, obj, existing);

			// The same id bytes are read twice: as JSON for the hash lookup key and as UTF-8 text
			// for the hashed RawIdentity.
			var hashedIdentity = JsonUtils.DeserializeObject<Gartevia.LDIdentityHash>(msg.Id.Id);
			var existingIdentity = storage.GetObjectByKey<Model.HashedIdentity>(hashedIdentity.EncodedForDb);
			Model.Identity added;
			if ((existingIdentity != null) && (existingIdentity.Principal != null))
			{
				added = storage.GetObjectByKey<Model.Identity>(existingIdentity.Principal);
			}
			else
			{
				RawIdentity addedIdentity = RawIdentity.Create(System.Text.Encoding.UTF8.GetString(msg.Id.Id), RawIdentity.IdentityType.Hashed);
				added = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, addedIdentity, Vernacular.Catalog.GetString("Someone", "Generic name for a person you don't know who was invited to a chat room"));
			}
			// The stored object's sender becomes the invited identity, not the message owner.
			obj.SenderId = added.Id;

			if (storage.App.AddIdentityToFeed(added, feed))
			{
				FeedUtils.UpdateFeedAutoProperties(storage, feed, added);
			}

			return retval;
		}

		public override void ProcessDeleteObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj deleted)
		{
			base.ProcessDeleteObject(storage, feed, msg, reference, deleted);

			var hashedIdentity = JsonUtils.DeserializeObject<Gartevia.LDIdentityHash>(msg.Id.Id);
			var existingIdentity = storage.GetObjectByKey<Model.HashedIdentity>(hashedIdentity.EncodedForDb);
			Model.Identity existing = null;
			if ((existingIdentity != null) && (existingIdentity.Principal != null))
			{
				existing = storage.GetObjectByKey<Model.Identity>(existingIdentity.Principal);
			}
			if (existing != null)
			{
				if (storage.App.RemoveIdentityFromFeed(existing, feed))
				{
					FeedUtils.UpdateFeedAutoProperties(storage, feed, existing);
				}
			}

			// The hashed identity is removed as well, which covers an invitee added under the
			// placeholder.
			RawIdentity identity = RawIdentity.Create(System.Text.Encoding.UTF8.GetString(msg.Id.Id), RawIdentity.IdentityType.Hashed);
			existing = storage.GetObjectByKey<Model.Identity>(identity.ToString());
			if (existing != null)
			{
				if (storage.App.RemoveIdentityFromFeed(existing, feed))
				{
					FeedUtils.UpdateFeedAutoProperties(storage, feed, existing);
				}
			}
		}
	}
}
