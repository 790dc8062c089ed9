using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Messaging;
using Core.QuadeliaModel;
using SQLite;

namespace Core.AppModel
{
	/// <summary>
	/// The app's storage context: the messaging and blob contexts of YeouijuStorageContext plus App,
	/// the queries over the app's own tables (feeds, identities, members, objects, notifications).
	/// </summary>
	public partial class AppStorageContext : YeouijuStorageContext
	{
		private AppContext _App;

		protected AppStorageContext(SQLiteConnection conn, bool ownsConnection)
			: base(conn, ownsConnection)
		{
		}

		public AppContext App
		{
			get { return _App ?? (_App = new AppContext(this)); }
		}

		public static new AppStorageContext Create(SQLiteConnection conn, bool ownsConnection)
		{
			return new AppStorageContext(conn, ownsConnection);
		}

		public override void Dispose()
		{
			if (_App != null)
				_App.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// One row of the conversation list (_SqlListFeedsWithPicture): the feed, its latest
		/// renderable object and that object's sender, and its first picture. The object, sender
		/// and picture columns are null when the feed has none.
		/// </summary>
		public class FeedWithPictures
		{
			public long FeedId { get; set; }
			public byte[] FeedThumbnail { get; set; }
			public string FeedName { get; set; }
			public int UnreadCount { get; set; }
			public int MemberCount { get; set; }
			public bool Favorite { get; set; }
			public long? RenderableTime { get; set; }
			public string Identifier { get; set; }
			public bool Muted { get; set; }
			public long? NearbyExpiration { get; set; }
			public long? LatestSenderId { get; set; }
			public byte[] LatestSenderThumbnail { get; set; }
			public string LatestSenderName { get; set; }
			public string LatestSenderPrincipal { get; set; }
			public long? LatestObjId { get; set; }
			public string LatestObjType { get; set; }
			public long? LatestObjTime { get; set; }
			public string LatestObjText { get; set; }
			public string LatestObjAppNoun { get; set; }
			/// <summary>
			/// The latest object's app noun in the user's language, and whether that object was
			/// deleted; the list query does not select them, so they stay unset for rows read from it.
			/// </summary>
			public string LatestObjAppLocalizedNoun { get; set; }
			public bool LatestObjDeleted { get; set; }
			public string LatestObjPrincipal { get; set; }
			public string LatestObjEncodedAddedPermissions { get; set; }
			/// <summary>
			/// The account that added members in the latest object; the list query does not
			/// select it, so it stays null for rows read from it.
			/// </summary>
			public string LatestObjAdderAccount { get; set; }
			public long? Picture1Id { get; set; }
			public byte[] Picture1Thumbnail { get; set; }
		}

		/// <summary>
		/// One contact of the contact lists: the identity's row and, from its IdentityLink, the
		/// principals linked to it.
		/// </summary>
		public class ContactItemParameters : Identity
		{
			[Column("LinkedIdentities")]
			public string EncodedLinkedIdentities { get; set; }

			[Ignore]
			public List<string> LinkedIdentities
			{
				get
				{
					return EncodedLinkedIdentities != null
						? JsonUtils.DeserializeObject<List<string>>(EncodedLinkedIdentities)
						: new List<string>();
				}
			}

			[Ignore]
			public string ContactName
			{
				get { return Name; }
			}

			[Ignore]
			public string ContactPrincipal
			{
				get { return Principal; }
			}

			[Ignore]
			public RawIdentity ParsedPrincipal
			{
				get { return ParsePrincipal(); }
			}

			public RawIdentity ParsePrincipal()
			{
				return IdentityApp.Parse(Principal).Identity;
			}
		}

		public partial class AppContext : IDisposable
		{
			private readonly AppStorageContext _Context;

			internal AppContext(AppStorageContext context)
			{
				_Context = context;
			}

			public void Dispose()
			{
			}

			private SQLiteConnection Db
			{
				get { return _Context.DatabaseConnection; }
			}

			#region identities and members

			/// <summary>
			/// The owned identity listed first by Messaging.OwnedIdentities (the default one), or
			/// null when the device owns none.
			/// </summary>
			public Identity DefaultIdentity
			{
				get
				{
					var principal = _Context.Messaging.OwnedIdentities.FirstOrDefault();
					return principal == null ? null : _Context.GetObjectByKey<Identity>(principal);
				}
			}

			/// <summary>
			/// The feed state's default identity when it names one, else the first owned identity
			/// that is a member of the feed, else the device's default identity.
			/// </summary>
			public Identity DefaultOwnedIdentityForFeed(Feed feed)
			{
				var state = feed.Identifier == null ? null : _Context.GetObjectByKey<MFeedState>(feed.Identifier);
				if (state != null && state.DefaultIdentity != null)
				{
					var identity = _Context.GetObjectByKey<Identity>(state.DefaultIdentity);
					if (identity != null)
						return identity;
				}
				return OwnedIdentitiesForFeed(feed.Id).FirstOrDefault() ?? DefaultIdentity;
			}

			public List<Identity> OwnedIdentitiesForFeed(long feedId)
			{
				return Db.Query<Identity>(_SqlGetOwnedIdentitiesForFeed, feedId);
			}

			public List<Identity> IdentitiesForFeed(Feed feed)
			{
				return Db.Query<Identity>(_SqlGetIdentitiesForFeed, feed.Id);
			}

			public List<Identity> BlockedIdentitiesInFeed(Feed feed)
			{
				return IdentitiesForFeed(feed).Where(x => x.Blocked).ToList();
			}

			public List<FeedMember> MembersForFeed(Feed feed)
			{
				return Db.Query<FeedMember>(_SqlGetMembersForFeed, feed.Id);
			}

			public List<FeedMember> MembersForFeedIncludingExpired(Feed feed)
			{
				return Db.Query<FeedMember>(_SqlGetMembersForFeedIncludingExpired, feed.Id);
			}

			/// <summary>
			/// Makes the identity a current member of the feed: a new membership is stored, an
			/// expired one is renewed. Returns false when it already was a current member.
			/// </summary>
			public bool AddIdentityToFeed(Identity identity, Feed feed, long addedAt = 0L)
			{
				return AddIdentityToFeed(identity.Id, feed.Id, addedAt);
			}

			public bool AddIdentityToFeed(Model.Identity identity, Model.Feed feed, long addedAt = 0L)
			{
				return AddIdentityToFeed(identity.Id, feed.Id, addedAt);
			}

			private bool AddIdentityToFeed(long identityId, long feedId, long addedAt)
			{
				var key = IdentityFeedKey(identityId, feedId);
				var member = _Context.GetObjectByKey<FeedMember>(key);
				if (member == null)
				{
					member = new FeedMember
					{
						FeedId = feedId,
						IdentityId = identityId,
						IdentityFeedHash = CommonUtils.SafeHashCode(key),
						AddedAt = addedAt,
					};
					_Context.InsertObject(member);
					return true;
				}
				if (!member.Expired)
					return false;
				member.Expired = false;
				member.AddedAt = addedAt;
				_Context.UpdateObject(member);
				return true;
			}

			/// <summary>
			/// Expires the identity's membership of the feed. Returns false when it was not a
			/// current member.
			/// </summary>
			public bool RemoveIdentityFromFeed(Identity identity, Feed feed)
			{
				return RemoveIdentityFromFeed(identity.Id, feed.Id);
			}

			public bool RemoveIdentityFromFeed(Model.Identity identity, Model.Feed feed)
			{
				return RemoveIdentityFromFeed(identity.Id, feed.Id);
			}

			private bool RemoveIdentityFromFeed(long identityId, long feedId)
			{
				var member = _Context.GetObjectByKey<FeedMember>(IdentityFeedKey(identityId, feedId));
				if (member == null || member.Expired)
					return false;
				member.Expired = true;
				_Context.UpdateObject(member);
				return true;
			}

			/// <summary>
			/// FeedMember's secondary key: the identity id then the feed id, each as a
			/// little-endian Int64, as FeedMember.IdentityFeed builds it.
			/// </summary>
			private static byte[] IdentityFeedKey(long identityId, long feedId)
			{
				return new FeedMember { IdentityId = identityId, FeedId = feedId }.IdentityFeed;
			}

			/// <summary>
			/// The members of the feed that are the master identity of their link, with the
			/// principals linked to them.
			/// </summary>
			public List<T> MasterIdentitiesForFeed<T>(Feed feed) where T : new()
			{
				var sql = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
					" FROM Identity" +
					" JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
					" JOIN FeedMember ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<FeedMember>.QualifiedOf(x => x.IdentityId) +
					" WHERE " + ColumnName<FeedMember>.QualifiedOf(x => x.FeedId) + "=? AND " + ColumnName<FeedMember>.QualifiedOf(x => x.Expired) + "=0" +
					" ORDER BY " + ColumnName<Identity>.QualifiedOf(x => x.Name) + " COLLATE NOCASE";
				return Db.Query<T>(sql, feed.Id);
			}

			public List<long> GetFeedsWithIdentity(Identity identity)
			{
				return ListFeedIdsForContact(identity.Id);
			}

			/// <summary>
			/// Ids of the unexpired feeds the identity is a current member of.
			/// </summary>
			public List<long> ListFeedIdsForContact(long identityId)
			{
				return Db.QueryScalars<long>(_SqlGetFeedsWithIdentity, identityId);
			}

			public List<Feed> ListFeedsForContact(long identityId)
			{
				return ListFeedIdsForContact(identityId).Select(id => _Context.GetObjectById<Feed>(id)).Where(f => f != null).ToList();
			}

			/// <summary>
			/// The feeds without a name of their own that have the identity as a member; only each
			/// feed's Id is read.
			/// </summary>
			public List<Feed> GetUnnamedFeedsWithMember(Identity identity)
			{
				return Db.Query<Feed>(_SqlGetUnnamedFeedsWithIdentity, identity.Id);
			}

			#endregion

			#region contact lists

			public List<T> ListOwnedIdentities<T>() where T : new()
			{
				return Db.Query<T>(_SqlListOwnedIdentities);
			}

			public List<T> ListUnblockedContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListUnblockedContacts);
			}

			public List<T> GetUnblockedContacts<T>() where T : new()
			{
				return ListUnblockedContacts<T>();
			}

			public List<T> ListHasAppContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListHasAppContacts);
			}

			public List<T> ListHasAppAddressBookContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListHasAppAddressBookContacts);
			}

			public List<T> GetVisibleContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListVisibleContacts);
			}

			public List<T> GetAllAddressBookContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListAllAddressBookContacts);
			}

			public List<T> GetUnfriendedContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListUnfriendedContacts);
			}

			public List<T> ListNoAppNoJoinContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListNoAppNoJoinContacts);
			}

			public List<T> ListBlockedContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListBlockedContacts);
			}

			public List<T> ListPinContacts<T>() where T : new()
			{
				return Db.Query<T>(_SqlListPinContacts);
			}

			public List<T> ListPendingInvites<T>() where T : new()
			{
				return Db.Query<T>(_SqlListPendingInvites);
			}

			public List<T> ListFavoritePeople<T>() where T : new()
			{
				return Db.Query<T>(_SqlFavoritePeople);
			}

			/// <summary>
			/// Contacts with the app changed after the given LastModifiedDate.
			/// </summary>
			public List<T> ListContactsToSync<T>(long modifiedAfter) where T : new()
			{
				return Db.Query<T>(_SqlListContactsToSync, modifiedAfter);
			}

			#endregion

			#region feeds

			public List<T> ListAllFeeds<T>() where T : new()
			{
				return Db.Query<T>(_SqlListAllFeeds);
			}

			public List<T> ListLatestFeeds<T>(int limit) where T : new()
			{
				return Db.Query<T>(_SqlListLatestFeeds, limit);
			}

			public List<T> ListFavoriteFeeds<T>() where T : new()
			{
				return Db.Query<T>(_SqlFavoriteFeeds);
			}

			public List<T> ListFeedsWithPictures<T>(int limit) where T : new()
			{
				return Db.Query<T>(_SqlListFeedsWithPicture, limit);
			}

			public List<Feed> FeedsNeedingFetch()
			{
				return Db.Query<Feed>(_SqlFeedsNeedingFetch);
			}

			public List<MFeedState> FeedsNeedingPageSync()
			{
				return Db.Query<MFeedState>(_SqlFeedsNeedingPageSync);
			}

			/// <summary>
			/// Marks the feed expired at once, so the lists leave it out; its rows stay.
			/// </summary>
			public void QuickHideFeed(long feedId)
			{
				Db.Execute(_SqlHideFeed, feedId);
			}

			/// <summary>
			/// Removes the feed from this device: its objects, its memberships, the given
			/// notifications about it and the feed itself.
			/// </summary>
			public void DeleteFeedAndContents(Feed feed, List<Notification> notifications)
			{
				DeleteFeedAndContents(feed.Id, notifications);
				_Context.DeleteObject(feed);
			}

			public void DeleteFeedAndContents(Model.Feed feed, List<Model.Notification> notifications)
			{
				DeleteFeedAndContents(feed.Id, notifications);
				_Context.DeleteObject(feed);
			}

			private void DeleteFeedAndContents<TNotification>(long feedId, List<TNotification> notifications)
			{
				Db.Execute(_SqlDeleteObjectsInFeed, feedId);
				Db.Execute(_SqlDeleteAllFeedIdentities, feedId);
				foreach (var notification in notifications)
					_Context.DeleteObject(notification);
			}

			/// <summary>
			/// Deletes the feed's objects from this device's store only.
			/// </summary>
			public void DeleteFeedContentsLocal(Feed feed)
			{
				Db.Execute(_SqlDeleteObjectsInFeed, feed.Id);
			}

			/// <summary>
			/// The chat with just the person and this device's own identity, the most recently
			/// active one when there are several; null when there is none.
			/// </summary>
			public Feed LatestChatWithIdentity(Identity person)
			{
				return ListFeedsForContact(person.Id)
					.Where(feed => IsDirectChatWith(feed.Id, person.Id))
					.OrderByDescending(feed => feed.RenderableTime ?? 0)
					.FirstOrDefault();
			}

			private bool IsDirectChatWith(long feedId, long personId)
			{
				var members = Db.Query<Identity>(_SqlGetIdentitiesForFeed, feedId);
				return members.Count == 2 && members.Any(m => m.Id == personId) && members.Any(m => m.Owned);
			}

			/// <summary>
			/// A chat that nothing has been said in yet and that has no members but this device's
			/// own identities, to be used before making a new one; null when there is none.
			/// </summary>
			public Model.Feed GetEmptyChat()
			{
				var sql = "SELECT * FROM Feed WHERE " + ColumnName<Feed>.Of(x => x.Expired) + "=0 AND " + ColumnName<Feed>.Of(x => x.LazyCreate) + "=0 AND "
					+ ColumnName<Feed>.Of(x => x.RenderableObjId) + "=0";
				return Db.Query<Model.Feed>(sql)
					.FirstOrDefault(feed => Db.Query<Identity>(_SqlGetIdentitiesForFeed, feed.Id).All(m => m.Owned));
			}

			#endregion

			#region unread counts

			/// <summary>
			/// Renderable objects of the feed newer than the given time.
			/// </summary>
			public int TotalUnreadCountForFeed(long feedId, long since)
			{
				return Db.ExecuteScalar<int>(_SqlTotalUnreadForFeed, feedId, since);
			}

			public void SetUnreadCount(long feedId, long lastRead, int count)
			{
				var feed = _Context.GetObjectById<Feed>(feedId);
				if (feed == null)
					return;
				feed.LastReadTime = lastRead;
				feed.NumUnread = count;
				_Context.UpdateObject(feed);
			}

			/// <summary>
			/// Recounts the feed's unread objects from the store, less the given number of objects
			/// being removed in this batch (still stored until it is saved).
			/// </summary>
			public void ResetUnreadCount(long feedId, long lastRead, int removed)
			{
				var feed = _Context.GetObjectById<Feed>(feedId);
				if (feed == null)
					return;
				feed.NumUnread = Math.Max(0, TotalUnreadCountForFeed(feedId, lastRead) - removed);
				_Context.UpdateObject(feed);
			}

			public void ResetUnreadPictureCount(long feedId, int removed)
			{
				var feed = _Context.GetObjectById<Feed>(feedId);
				if (feed == null)
					return;
				feed.NumUnreadPictures = Math.Max(0, feed.NumUnreadPictures - removed);
				_Context.UpdateObject(feed);
			}

			public void ResetUnreadGifCount(long feedId, int removed)
			{
				var feed = _Context.GetObjectById<Feed>(feedId);
				if (feed == null)
					return;
				feed.NumUnreadGifs = Math.Max(0, feed.NumUnreadGifs - removed);
				_Context.UpdateObject(feed);
			}

			public void ResetUnreadVideoCount(long feedId, int removed)
			{
				var feed = _Context.GetObjectById<Feed>(feedId);
				if (feed == null)
					return;
				feed.NumUnreadVideos = Math.Max(0, feed.NumUnreadVideos - removed);
				_Context.UpdateObject(feed);
			}

			#endregion

			#region objects

			public T GetObjAsType<T>(long objId) where T : new()
			{
				return Db.Query<T>("SELECT * FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.Id) + "=?", objId).FirstOrDefault();
			}

			/// <summary>
			/// The comments on an object, oldest first.
			/// </summary>
			public List<T> GetCommentsForParent<T>(long parentId) where T : new()
			{
				return Db.Query<T>("SELECT * FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.ParentId) + "=? AND " + ColumnName<DbObj>.Of(x => x.Type) + "=?" +
					" ORDER BY " + ColumnName<DbObj>.Of(x => x.ServerTimestamp) + " ASC", parentId, "comment");
			}

			public DbObj GetLatestObjInFeed(Feed feed, string type)
			{
				return Db.Query<DbObj>(_SqlGetLatestObjInFeed, feed.Id, type).FirstOrDefault();
			}

			/// <summary>
			/// The newest renderable object of the feed, with only its Id and ServerTimestamp read;
			/// null when the feed has none.
			/// </summary>
			public DbObj GetLatestRenderable(Feed feed)
			{
				return Db.Query<DbObj>(_SqlLatestRenderable, feed.Id).FirstOrDefault();
			}

			public DbObj GetLatestRenderable(Model.Feed feed)
			{
				return Db.Query<DbObj>(_SqlLatestRenderable, feed.Id).FirstOrDefault();
			}

			/// <summary>
			/// The feed's newest pictures, newest first, at most two, with only Id and
			/// ServerTimestamp read.
			/// </summary>
			public List<DbObj> GetTwoLatestPictures(Feed feed)
			{
				return Db.Query<DbObj>(_SqlLatestPictures, feed.Id);
			}

			public List<DbObj> GetLatestPicture(Model.Feed feed)
			{
				return Db.Query<DbObj>(_SqlLatestPictures, feed.Id).Take(1).ToList();
			}

			public List<T> PicturesForFeed<T>(long feedId) where T : new()
			{
				return Db.Query<T>(_SqlGetPicturesForFeed, feedId);
			}

			/// <summary>
			/// Renderable objects of the feed from oldest (included) up to before (excluded),
			/// oldest first.
			/// </summary>
			public List<T> ListObjBefore<T>(long feedId, long before, long oldest) where T : new()
			{
				return Db.Query<T>(_SqlListRenderableInFeedBeforeUntilIncluding, feedId, oldest, before);
			}

			/// <summary>
			/// The timestamp of the nth renderable object of the feed counting back from before,
			/// or of the oldest one when there are fewer; null when there is none.
			/// </summary>
			public long? TimestampOfNthRenderableBefore(long feedId, long before, int n)
			{
				return Db.ExecuteScalar<long?>(_SqlTimeOfNthRenderableInFeedSince, feedId, before, n);
			}

			/// <summary>
			/// Objects that need the given blob (whole hash and its short hash both match).
			/// </summary>
			public List<DbObj> GetObjWithBadBlob(byte[] blobHash)
			{
				return Db.Query<DbObj>(_SqlGetObjWithBadBlob, CommonUtils.SafeHashCode(blobHash), blobHash);
			}

			#endregion

			#region game challenges

			/// <summary>
			/// Challenges still waiting for an answer, the latest updated first.
			/// </summary>
			public List<T> ListPendingChallenges<T>() where T : new()
			{
				return Db.Query<T>("SELECT * FROM GameChallenge WHERE " + ColumnName<Model.GameChallenge>.Of(x => x.State) + "=?" +
					" ORDER BY " + ColumnName<Model.GameChallenge>.Of(x => x.UpdatedTimestamp) + " DESC", Model.MatchState.Pending);
			}

			public List<T> ListCompletedAndRejectedChallenges<T>() where T : new()
			{
				return Db.Query<T>("SELECT * FROM GameChallenge WHERE " + ColumnName<Model.GameChallenge>.Of(x => x.State) + " IN (?,?)" +
					" ORDER BY " + ColumnName<Model.GameChallenge>.Of(x => x.UpdatedTimestamp) + " DESC", Model.MatchState.Completed, Model.MatchState.Rejected);
			}

			/// <summary>
			/// Finished challenges the account sent or received.
			/// </summary>
			public List<T> ListCompletedChallengesWithUser<T>(string account) where T : new()
			{
				return ChallengesWithUser<T>(account, Model.MatchState.Completed);
			}

			/// <summary>
			/// Challenges the account sent or received that wait for an answer.
			/// </summary>
			public List<T> ListUncompletedChallengesWithUser<T>(string account) where T : new()
			{
				return ChallengesWithUser<T>(account, Model.MatchState.Pending);
			}

			private List<T> ChallengesWithUser<T>(string account, Model.MatchState state) where T : new()
			{
				return Db.Query<T>("SELECT * FROM GameChallenge WHERE " + ColumnName<Model.GameChallenge>.Of(x => x.State) + "=? AND (" +
					ColumnName<Model.GameChallenge>.Of(x => x.SenderId) + "=? OR " + ColumnName<Model.GameChallenge>.Of(x => x.ReceiverId) + "=?)" +
					" ORDER BY " + ColumnName<Model.GameChallenge>.Of(x => x.UpdatedTimestamp) + " DESC", state, account, account);
			}

			#endregion

			#region notifications

			public List<T> ListLatestNotifications<T>() where T : new()
			{
				return Db.Query<T>(_SqlLatestNotifications);
			}

			public int CountLatestNotifications()
			{
				return Db.ExecuteScalar<int>(_SqlLatestNotificationsCount);
			}

			public int TotalUnseenNotification()
			{
				return Db.ExecuteScalar<int>(_SqlTotalUnseenNotification);
			}

			/// <summary>
			/// Deletes the notifications updated at or before the given time.
			/// </summary>
			public void PruneNotifications(long updatedBefore)
			{
				Db.Execute(_SqlPruneNotifications, updatedBefore);
			}

			public void MarkAllNotificationsSeen()
			{
				Db.Execute(_SqlMarkAllNotificationsSeen);
			}

			public void MarkNotificationsSeenBefore(long updatedBefore)
			{
				Db.Execute(_SqlMarkNotificationsSeenBefore, updatedBefore);
			}

			public void ClearNotifications()
			{
				Db.Execute("DELETE FROM Notification");
			}

			/// <summary>
			/// Writes the stored notifications' text again in the current language. A friend's
			/// joining is worded as ContactJoinedProcessor words it; other kinds keep their text.
			/// </summary>
			public void TranslateNotifications()
			{
				foreach (var notification in ListLatestNotifications<Notification>().Where(n => n.Type == NotificationType.Friend))
				{
					var friend = _Context.GetObjectById<Identity>(notification.ReferenceId);
					if (friend == null)
						continue;
					var text = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} just joined Omlet. Send them a message!", "{0} is the name of a friend. This shows up in the notifications tab."), friend.Name);
					notification.DisplayText = "<b>{0}</b>".F(text);
					_Context.UpdateObject(notification);
				}
			}

			#endregion
		}
	}
}
