/*
 * Links a comment to the object it references in the same feed, copies that object's thumbnail and
 * size fields onto the comment, and keeps the parent's comment count.
 */
namespace Core.App
{
	class CommentProcessor
		: ObjectProcessor
	{
		public CommentProcessor()
		{
		}



		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var comment = obj as Model.ICommentObj;

			if (comment.ReferenceId == null)
			{
				return null;
			}
			byte[] referencedId = Gartevia.LDMessage.EncodeFeedIdTypedId(feed.DecodedFeed, Gartevia.LDTypedId.Decode(comment.ReferenceId));
			var referencedMessage = storage.GetObjectByKey<Model.MMessage>(referencedId);
			if (referencedMessage == null)
			{
				// When the referenced message is not stored yet, the message goes to
				// DelayProcessingForDependency with the reference id and nothing is stored now.
				DelayProcessingForDependency(msg, comment.ReferenceId);
				return null;
			}

			var referencedObj = storage.GetObjectByKey<Model.DbObj>(referencedMessage.Id);
			if (referencedObj == null)
			{
				return null;
			}

			var retval = base.ProcessObject(storage, feed, msg, reference, obj, existing);

			obj.ParentId = referencedObj.Id;

			obj.DisplayThumbnailHash = referencedObj.ThumbnailHash;
			obj.ThumbnailWidth = referencedObj.ThumbnailWidth;
			obj.ThumbnailHeight = referencedObj.ThumbnailHeight;
			obj.FullSizeWidth = referencedObj.FullSizeWidth;
			obj.FullSizeHeight = referencedObj.FullSizeHeight;

			storage.UpdateObject(obj, typeof(Model.DbObj));

			// Only a first-time comment raises the count; an edit of an existing comment leaves it
			// as it is, though the parent is still saved.
			if (existing == null)
			{
				++referencedObj.CommentCount;
			}
			storage.UpdateObject(referencedObj, typeof(Model.DbObj));
			return retval;
		}
	}
}
