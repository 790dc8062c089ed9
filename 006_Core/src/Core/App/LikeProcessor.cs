using System;
using System.Linq;
using System.Net;
using System.Text;
using Core.Model;
using Gartevia;

namespace Core.App
{
	public class LikeProcessor : ObjectProcessor
	{
		static LikeProcessor _Instance;
		public static LikeProcessor Instance
		{
			get { return _Instance ?? (_Instance = new LikeProcessor ()); }
		}

		public LikeProcessor ()
		{
		}
		public override object ProcessObject (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			var like_obj = (ILikeObj)obj;

			var target_id = JsonUtils.DeserializeObject<LDMessage> (msg.Id.Id).Id;
			var feed_id = LDMessage.EncodeFeedIdTypedId (feed.DecodedFeed, target_id);

			var mmsg = storage.GetObjectByKey<MMessage> (feed_id);
			if (mmsg == null) {
				DelayProcessingForDependency (msg, target_id.Encoded);
				return null; // we'll deal with it later.
			}

			var target = storage.GetObjectByKey<DbObj>(mmsg.Id);
			if (target == null)
				return null; // we don't know what this is for, ignore it

			like_obj.SenderId = ContactProcessor.AddOrUpdateIdentity (storage, _Commit, RawIdentity.Create (msg.Owner, RawIdentity.IdentityType.Gartevia), null, null, null, null, false, null, DisplayIdentityType.NotSet, true, null, null).Id;

			var my_likes = target.Likes;

			my_likes [like_obj.SenderId] = like_obj.Tally ?? 0;
			if (my_likes [like_obj.SenderId] == 0)
				my_likes.Remove (like_obj.SenderId);

			long tally = 0;
			foreach (var kvp in my_likes)
			{
				tally += kvp.Value;
			}

			target.LikeCount = tally;

			var my_aggregate_likes = target.AggregateLikes;

			my_aggregate_likes[like_obj.SenderId] = like_obj.Aggregate ?? 0;
			if (my_aggregate_likes [like_obj.SenderId] == 0)
				my_aggregate_likes.Remove (like_obj.SenderId);

			long agregate_tally = 0;
			foreach (var kvp in my_aggregate_likes)
			{
				agregate_tally += kvp.Value;
			}

			target.AggregateLikeCount = agregate_tally;
			target.InvalidateCombinedLikes ();

			storage.UpdateObject (target, typeof(DbObj));
			AppPipelineProvider.Instance.EventCoordinator.QueueObjInFeedEvent (NoObjs, new IObj[] { target }, NoObjs);

			var target_identity = storage.GetObjectById<Identity> (target.SenderId);
			if (target_identity.Owned)
			{
				if ((like_obj.ServerTimestamp > (AppPipelineProvider.LastNotificationDate ?? 0))) {
					BuildNotification (storage, target, like_obj.ServerTimestamp);
				}
			}

			return null; // we don't have a real object to show for this
		}

		public override void ProcessDeleteObject (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj deleted)
		{
			var like_msg = JsonUtils.DeserializeObject<LDMessage> (msg.Id.Id);
			var target_id = like_msg.Id;
			var feed_id = LDMessage.EncodeFeedIdTypedId (feed.DecodedFeed, target_id);

			var mmsg = storage.GetObjectByKey<MMessage> (feed_id);
			if (mmsg == null) {
				DelayProcessingForDependency (msg, target_id.Encoded);
				return; // we'll deal with it later.
			}

			var target = storage.GetObjectByKey<DbObj>(mmsg.Id);
			if (target == null)
				return; // we don't know what this is for, ignore it

			var sender = ContactProcessor.AddOrUpdateIdentity (storage, _Commit, RawIdentity.Create (like_msg.Owner, RawIdentity.IdentityType.Gartevia), null, null, null, null, false, null, DisplayIdentityType.NotSet, true, null, null);
			var my_likes = target.Likes;

			my_likes.Remove (sender.Id);

			long tally = 0;
			foreach (var kvp in my_likes)
			{
				tally += kvp.Value;
			}

			target.LikeCount = tally;

			var my_aggregate_likes = target.AggregateLikes;
			my_aggregate_likes.Remove (sender.Id);

			long agregate_tally = 0;
			foreach (var kvp in my_aggregate_likes)
			{
				agregate_tally += kvp.Value;
			}

			target.AggregateLikeCount = agregate_tally;

			target.InvalidateCombinedLikes ();
			storage.UpdateObject (target, typeof(DbObj));
			AppPipelineProvider.Instance.EventCoordinator.QueueObjInFeedEvent (NoObjs, new IObj[] { target }, NoObjs);

			var target_identity = storage.GetObjectById<Identity> (target.SenderId);
			if (target_identity.Owned)
			{
				if ((msg.MilliTimestamp > (AppPipelineProvider.LastNotificationDate ?? 0))) {
					BuildNotification (storage, target, msg.MilliTimestamp);
				}
			}
		}

		void BuildNotification(AppModel.AppStorageContext storage, DbObj parent, long serverTimestamp)
		{
			var combined_likes = parent.CombinedLikes;
			var key = string.Format ("{0}-{1}", NotificationType.Like, parent.Id);
			var existing = storage.GetObjectByKey<Notification> (key);
			var has_new = false;
			var self = storage.App.DefaultIdentity;

			foreach (var kvp in combined_likes) {
				if (kvp.Value > 0 && self.Id != kvp.Key) {
					has_new = true;
					break;
				}
			}
			if (!has_new) {
				if (existing != null) {
					storage.DeleteObject (existing);
				}
				return;
			}


			// find the most recent person
			byte[] thumbhash = null;
			foreach (var person_id in combined_likes.Keys.Reverse()) {
				var i = storage.GetObjectById<Identity> (person_id);
				if (i != null && person_id != parent.SenderId && i.ThumbnailHash != null) {
					thumbhash = i.ThumbnailHash;
					break;
				}
			}

			var purePeopleName = GetPurePeopleString (storage, parent);
			if (purePeopleName.Length == 0) {
				return;
			}
			var peopleName = string.Format ("<b>{0}</b>", WebUtility.HtmlEncode (purePeopleName));

			string verb;

			var allLikesCount = parent.LikeCount + parent.AggregateLikeCount;

			if (combined_likes.Keys.Contains (parent.SenderId)) {
				allLikesCount -= combined_likes [parent.SenderId];
			}

			if (allLikesCount > 1) {
				verb = string.Format("<div class='heart'></div>x{0}", allLikesCount);
			} else {
				verb = "<div class='heart'></div>";
			}

			var pure = GetLikeString (parent, purePeopleName, verb);
			var text = GetLikeString (parent, peopleName, verb, true);

			if (existing == null) {
				existing = new Notification () {
					Key = key,
					ReferenceId = parent.Id,
					UpdatedTime = serverTimestamp,
					Type = NotificationType.Like,
					DisplayText = text,
					DisplayPureName = purePeopleName,
					DisplayPureText = pure,
					IconHash = thumbhash,
					TotalCount = 1,
					UnreadCount = 1,
					Unseen = serverTimestamp > AppSupport.InitialInstall
				};
				storage.InsertObject (existing);
			} else {
				existing.UpdatedTime = serverTimestamp;
				existing.DisplayText = text;
				existing.DisplayPureName = purePeopleName;
				existing.DisplayPureText = pure;
				existing.IconHash = thumbhash;
				existing.TotalCount += 1;
				existing.UnreadCount += 1;
				existing.Unseen = serverTimestamp > AppSupport.InitialInstall;
				storage.UpdateObject (existing);
			}
		}

		public string GetPurePeopleString(AppModel.AppStorageContext storage, DbObj parent)
		{
			var combined_likes = parent.CombinedLikes;
			var num_likers = combined_likes.Keys.Count;
			if (combined_likes.Keys.Contains (parent.SenderId)) {
				num_likers -= 1; // don't count the parent's sender
			}

			var added = 0;
			var sb = new StringBuilder ();
			foreach (var person_id in combined_likes.Keys.Reverse()) {
				if (added >= 2) {
					break;
				}

                if (person_id == parent.SenderId)
                {
                    continue; // don't print the owner of the thing as someone that liked it
                }

				var i = storage.GetObjectById<Identity> (person_id);
				if (i != null && i.Name != null) {
					if (added == 0) {
						sb.Append (i.Name);
					} else if (num_likers == 2) {
						sb.Append (" & ").Append (i.Name);
					} else {
						sb.Append (", ").Append (i.Name);
					}
					added++;
				}
			}

			if (sb.Length == 0) {
				return "";
			}

			var moreLikes = num_likers - added;
			string peopleString;
			if (moreLikes == 1) {
				peopleString = Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} & 1 other", " {0} is a list of named people, and there is one additional person. ; https://translations.example/translation/2014_June_V1/AppPipeline_1464.jpg"), sb.ToString());
			} else if (moreLikes > 1) {
				peopleString = Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} & {1} others", " {0} is a list of named people, and there are {1} additional people. ; https://translations.example/translation/2014_June_V1/AppPipeline_1466.jpg"), sb.ToString(), moreLikes);
			} else {
				peopleString = sb.ToString();
			}

			return peopleString;
		}

		public string GetLikeString(DbObj parent, string people, string verb)
		{
			return GetLikeString (parent, people, verb, false);
		}

		string GetLikeString(DbObj parent, string people, string verb, bool html)
		{
			Func<string, string> field = s => html ? WebUtility.HtmlEncode (s) : s;
			switch (parent.Type) {
			case "animated_gif":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your animated picture.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your animated picture."), people, verb);
			case "picture":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your picture.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your picture."), people, verb);
			case "location":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your location.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your location."), people, verb);
			case "sticker":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your sticker.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your sticker."), people, verb);
			case "app":
			case "rdl":
				if (parent.Noun != null) {
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your {2}.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes', {2} is a type of thing. ex: Ben & TJ [like] your 'movie review'."), people, verb, field (parent.Noun));
				} else {
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your app.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your app."), people, verb);
				}
			case "video":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your video.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your video."), people, verb);
			case "text":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your text: {2}.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your text: hi there! ; https://translations.example/translation/2014_June_V1/AppPipeline_1479.jpg"), people, verb, field (parent.Text));
			case "comment":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your comment: {2}.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your comment: hi there!"), people, verb, field (parent.Text));
			case "file":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your file.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your file."), people, verb);
			case "canvas":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your pic remix.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your pic remix. pic remix is short for edited picture"), people, verb);
			case "ilbc":
			case "audio":
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your voice note.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes'. ex: Ben & TJ [like] your voice note."), people, verb);
			default:
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} {1} your {2}.", "{0} is a person or list of people, {1} is a picture of a heart meaning 'likes', {2} is a type of thing. ex: Ben & TJ [like] your 'movie review'."), people, verb, field (parent.Type));
			}
		}
	}
}
