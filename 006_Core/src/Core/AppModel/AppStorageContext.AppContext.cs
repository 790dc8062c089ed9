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

		/// <summary>
		/// Makes the tables of the AppModel and Quadelia classes this context reads, in the
		/// database Core.Model's DatabaseHelpers makes (the pipeline's and the screens' one). A
		/// table both generations name (Obj, Identity, FeedMember, Notification, DelayedObj, ...)
		/// is one table holding the columns of both classes: sqlite-net adds the ones missing.
		/// </summary>
		public static void CreateTables(SQLiteConnection db)
		{
			// The first version's tables, made whatever this database's version says.
			DatabaseHelpers.EnsureV0(db, new Versions());
		}

		/// <summary>
		/// Forgets on this device an identity removed from the account: it is no longer one of
		/// this device's own (the device record's owned identities, its identity state, its Owned
		/// mark), and the storage contexts and the account screen are told.
		/// </summary>
		public void DiscardState(Model.Identity identity)
		{
			var principal = identity.Principal;
			var device = Messaging.Device;
			var owned = new List<string>(device.OwnedIdentities);
			if (owned.Remove(principal))
			{
				device.OwnedIdentities = owned;
				UpdateObject(device);
			}
			Messaging.RemoveOwnedIdentities(new List<string> { principal });
			var stored = GetObjectByKey<Model.Identity>(principal);
			if (stored != null && stored.Owned)
			{
				stored.Owned = false;
				UpdateObject(stored);
			}
			MessagingContext.BroadcastIdentityChange(new List<string>(), new List<string> { principal });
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
			/// <summary>
			/// The feed's acceptance (Core.Model.Feed's), which tells whether it pushes; the
			/// AppModel list query does not select it.
			/// </summary>
			public long Acceptance { get; set; }
			public long LatestSenderId { get; set; }
			public byte[] LatestSenderThumbnail { get; set; }
			public string LatestSenderName { get; set; }
			public string LatestSenderPrincipal { get; set; }
			public long LatestObjId { get; set; }
			public string LatestObjType { get; set; }
			public long LatestObjTime { get; set; }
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
			public long Picture1Id { get; set; }
			public byte[] Picture1Thumbnail { get; set; }
		}

		/// <summary>
		/// One contact of the contact lists: the identity's row and, from its IdentityLink, the
		/// principals linked to it. The contact lists' view models read it as Core.Model's
		/// identity (its display kind, its parsed principal).
		/// </summary>
		public class ContactItemParameters : Model.Identity
		{
			[Column("LinkedIdentities")]
			public string EncodedLinkedIdentities { get; set; }

			/// <summary>
			/// The Identity table's HasApp column (the contact uses the app), which the lists
			/// filter on.
			/// </summary>
			public bool HasApp { get; set; }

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

			/// <summary>
			/// The linked principals parsed, each as its kind and value.
			/// </summary>
			[Ignore]
			public List<RawIdentity> ParsedLinkedIdentities
			{
				get { return LinkedIdentities.Select(RawIdentity.Parse).ToList(); }
			}

			[Ignore]
			public string ContactName
			{
				get { return Name ?? ParsedPrincipal.FakeName; }
			}

			[Ignore]
			public string ContactPrincipal
			{
				get { return Principal; }
			}

			public RawIdentity ParsePrincipal()
			{
				return ParsedPrincipal;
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
			public Model.Identity DefaultIdentity
			{
				get
				{
					var principal = _Context.Messaging.OwnedIdentities.FirstOrDefault();
					return principal == null ? null : _Context.GetObjectByKey<Model.Identity>(principal);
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
				return OwnedIdentitiesForFeed(feed.Id).FirstOrDefault() ?? (DefaultIdentity == null ? null : _Context.GetObjectById<Identity>(DefaultIdentity.Id));
			}

			public List<Identity> OwnedIdentitiesForFeed(long feedId)
			{
				return Db.Query<Identity>(_SqlGetOwnedIdentitiesForFeed, feedId);
			}

			public List<Identity> IdentitiesForFeed(Feed feed)
			{
				return Db.Query<Identity>(_SqlGetIdentitiesForFeed, feed.Id);
			}

			/// <summary>
			/// The current members of a feed the Gartevia pipeline stores (FeedMember rows name
			/// the feed by its Core.Model id).
			/// </summary>
			public List<Model.Identity> IdentitiesForFeed(Model.Feed feed)
			{
				return Db.Query<Model.Identity>(_SqlGetIdentitiesForFeed, feed.Id);
			}

			public List<Model.Identity> BlockedIdentitiesInFeed(Model.Feed feed)
			{
				return IdentitiesForFeed(feed).Where(x => x.Blocked).ToList();
			}

			public List<FeedMember> MembersForFeed(Feed feed)
			{
				return Db.Query<FeedMember>(_SqlGetMembersForFeed, feed.Id);
			}

			/// <summary>
			/// The messages kept until the object with the given id arrived; they are kept no longer.
			/// </summary>
			public List<DelayedObj> TakeDelayedObjects(byte[] dependency)
			{
				var delayed = Db.Query<DelayedObj>(_SqlGetObjectDependencies, CommonUtils.SafeHashCode(dependency), dependency);
				Db.Execute(_SqlDeleteDelayedByDependency, CommonUtils.SafeHashCode(dependency), dependency);
				return delayed;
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
			public List<T> MasterIdentitiesForFeed<T>(Model.Feed feed) where T : new()
			{
				return MasterIdentitiesForFeed<T>(feed.Id);
			}

			public List<T> MasterIdentitiesForFeed<T>(Feed feed) where T : new()
			{
				return MasterIdentitiesForFeed<T>(feed.Id);
			}

			private List<T> MasterIdentitiesForFeed<T>(long feedId) where T : new()
			{
				var sql = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
					" FROM Identity" +
					" JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
					" JOIN FeedMember ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<FeedMember>.QualifiedOf(x => x.IdentityId) +
					" WHERE " + ColumnName<FeedMember>.QualifiedOf(x => x.FeedId) + "=? AND " + ColumnName<FeedMember>.QualifiedOf(x => x.Expired) + "=0" +
					" ORDER BY " + ColumnName<Identity>.QualifiedOf(x => x.Name) + " COLLATE NOCASE";
				return Db.Query<T>(sql, feedId);
			}

			/// <summary>
			/// Ids of the unexpired AppModel feeds (not lazily created) the identity is a current
			/// member of.
			/// </summary>
			public List<long> GetFeedsWithIdentity(Identity identity)
			{
				return Db.QueryScalars<long>(_SqlGetFeedsWithIdentity, identity.Id);
			}

			/// <summary>
			/// Ids of the unexpired feeds of the Gartevia pipeline the identity is a current
			/// member of.
			/// </summary>
			public List<long> ListFeedIdsForContact(long identityId)
			{
				return Db.QueryScalars<long>(_SqlGetModelFeedsWithIdentity, identityId);
			}

			public List<Model.Feed> ListFeedsForContact(long identityId)
			{
				return ListFeedIdsForContact(identityId).Select(id => _Context.GetObjectById<Model.Feed>(id)).Where(f => f != null).ToList();
			}

			/// <summary>
			/// The chats without a name of their own that have the identity as a member.
			/// </summary>
			public List<Model.Feed> GetUnnamedFeedsWithMember(Identity identity)
			{
				return ListFeedsForContact(identity.Id).Where(f => string.IsNullOrEmpty(f.SpecifiedName)).ToList();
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

			/// <summary>
			/// Takes the identity out of the address book's people (the say-hi list), as once it
			/// has been greeted; the next address book import marks it again.
			/// </summary>
			public void RemoveAddressBookEntryByIdentityId(long identityId)
			{
				var identity = _Context.GetObjectById<Model.Identity>(identityId);
				if (identity == null)
					return;
				identity.InAddressBook = false;
				_Context.UpdateObject(identity);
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

			/// <summary>
			/// The feed lists read the table of the generation T belongs to: the Gartevia
			/// pipeline's feeds (Core.Model.Feed, MFeed) for a Core.Model row type, else the
			/// AppModel feeds the given queries read.
			/// </summary>
			private static bool IsModelFeed<T>()
			{
				return typeof(Model.Feed).IsAssignableFrom(typeof(T));
			}

			public List<T> ListAllFeeds<T>() where T : new()
			{
				return Db.Query<T>(IsModelFeed<T>() ? _SqlListAllModelFeeds : _SqlListAllFeeds);
			}

			public List<T> ListLatestFeeds<T>(int limit) where T : new()
			{
				return Db.Query<T>(IsModelFeed<T>() ? _SqlListLatestModelFeeds : _SqlListLatestFeeds, limit);
			}

			public List<T> ListFavoriteFeeds<T>() where T : new()
			{
				return Db.Query<T>(IsModelFeed<T>() ? _SqlFavoriteModelFeeds : _SqlFavoriteFeeds);
			}

			/// <summary>
			/// The conversation list: the Gartevia pipeline's feeds with their latest renderable,
			/// its sender and their first picture, newest first.
			/// </summary>
			public List<T> ListFeedsWithPictures<T>(int limit) where T : new()
			{
				return Db.Query<T>(_SqlListModelFeedsWithPicture, limit);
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
				return ListFeedsForContact(person.Id).Select(ActionUtility.AsReadFeed)
					.Where(feed => IsDirectChatWith(feed.Id, person.Id))
					.OrderByDescending(feed => feed.RenderableTime ?? 0)
					.FirstOrDefault();
			}

			/// <summary>
			/// The chat the say-hi screen greets the person in: the direct chat with them, made
			/// when there is none (ActionUtility.CreateDirectFeedAsync).
			/// </summary>
			public System.Threading.Tasks.Task<Model.Feed> GetSayHiFeed(Model.Identity person)
			{
				return ActionUtility.CreateDirectFeedAsync(person);
			}

			/// <summary>
			/// Whether the store holds a high score of the game (its encoded id) that one of this
			/// device's own identities posted.
			/// </summary>
			public bool HasOwnHighScore(byte[] encodedGameId)
			{
				return Db.ExecuteScalar<int>(_SqlCountOwnHighScores, "highScore", encodedGameId) > 0;
			}

			static readonly string _SqlCountOwnHighScores = " SELECT COUNT(*) FROM Obj o, Identity i WHERE o." + ColumnName<Model.DbObj>.Of(x => x.Type) + "=?"
				+ " AND o." + ColumnName<Model.DbObj>.Of(x => x.EncodedGameId) + "=?"
				+ " AND o." + ColumnName<Model.DbObj>.Of(x => x.SenderId) + "=i." + ColumnName<Identity>.Of(x => x.Id)
				+ " AND i." + ColumnName<Identity>.Of(x => x.Owned) + "=1";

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
				return Db.Query<Model.Feed>(_SqlGetEmptyModelFeeds)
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
				var feed = _Context.GetObjectById<Model.Feed>(feedId);
				if (feed == null)
					return;
				feed.LastReadTime = lastRead;
				feed.NumUnread = count;
				_Context.UpdateObject(feed);
			}

			/// <summary>
			/// Moves the feed's last read time up to lastRead and recounts its unread objects from
			/// the store, less the given number of objects being removed in this batch (still
			/// stored until it is saved). Returns whether the feed's unread state changed.
			/// </summary>
			public bool ResetUnreadCount(long feedId, long lastRead, int removed = 0)
			{
				var feed = _Context.GetObjectById<Model.Feed>(feedId);
				if (feed == null)
					return false;
				var readTime = Math.Max(lastRead, feed.LastReadTime ?? lastRead);
				var count = Math.Max(0, TotalUnreadCountForFeed(feedId, readTime) - removed);
				if (feed.LastReadTime == readTime && feed.NumUnread == count)
					return false;
				feed.LastReadTime = readTime;
				feed.NumUnread = count;
				_Context.UpdateObject(feed);
				return true;
			}

			public void ResetUnreadPictureCount(long feedId, int removed)
			{
				var feed = _Context.GetObjectById<Model.Feed>(feedId);
				if (feed == null)
					return;
				feed.NumUnreadPictures = Math.Max(0, feed.NumUnreadPictures - removed);
				_Context.UpdateObject(feed);
			}

			public void ResetUnreadGifCount(long feedId, int removed)
			{
				var feed = _Context.GetObjectById<Model.Feed>(feedId);
				if (feed == null)
					return;
				feed.NumUnreadGifs = Math.Max(0, feed.NumUnreadGifs - removed);
				_Context.UpdateObject(feed);
			}

			public void ResetUnreadVideoCount(long feedId, int removed)
			{
				var feed = _Context.GetObjectById<Model.Feed>(feedId);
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

			public Model.DbObj GetLatestObjInFeed(Model.Feed feed, string type)
			{
				return Db.Query<Model.DbObj>(_SqlGetLatestObjInFeed, feed.Id, type).FirstOrDefault();
			}

			/// <summary>
			/// The newest renderable object of the feed, with only its Id and ServerTimestamp read;
			/// null when the feed has none.
			/// </summary>
			public DbObj GetLatestRenderable(Feed feed)
			{
				return Db.Query<DbObj>(_SqlLatestRenderable, feed.Id).FirstOrDefault();
			}

			public Model.DbObj GetLatestRenderable(Model.Feed feed)
			{
				return Db.Query<Model.DbObj>(_SqlLatestRenderable, feed.Id).FirstOrDefault();
			}

			/// <summary>
			/// The feed's newest pictures, newest first, at most two, with only Id and
			/// ServerTimestamp read.
			/// </summary>
			public List<DbObj> GetTwoLatestPictures(Feed feed)
			{
				return Db.Query<DbObj>(_SqlLatestPictures, feed.Id);
			}

			public List<Model.DbObj> GetLatestPicture(Model.Feed feed)
			{
				return Db.Query<Model.DbObj>(_SqlLatestPictures, feed.Id).Take(1).ToList();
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
			public List<Model.DbObj> GetObjWithBadBlob(byte[] blobHash)
			{
				return Db.Query<Model.DbObj>(_SqlGetObjWithBadBlob, CommonUtils.SafeHashCode(blobHash), blobHash);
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

			public int TotalUnseenNotification
			{
				get { return Db.ExecuteScalar<int>(_SqlTotalUnseenNotification); }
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

			/// <summary>
			/// Marks seen the notifications about the feed: the likes of its objects.
			/// </summary>
			public void MarkFeedNotificationsSeen(long feedId)
			{
				Db.Execute(_SqlMarkFeedNotificationsSeen, (int)NotificationType.Like, feedId);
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

			#region the Gartevia pipeline's feeds (Core.Model.Feed, table MFeed)

			static readonly string _SqlGetModelFeedsWithIdentity = " SELECT fm." + ColumnName<FeedMember>.Of(x => x.FeedId) + " FROM FeedMember fm, " + Model.Feed.TABLE + " f WHERE f." + ColumnName<Model.Feed>.Of(x => x.Id) + " = fm." + ColumnName<FeedMember>.Of(x => x.FeedId)
				+ " AND fm." + ColumnName<FeedMember>.Of(x => x.IdentityId) + "=? AND fm." + ColumnName<FeedMember>.Of(x => x.Expired) + "=0 AND f." + ColumnName<Model.Feed>.Of(x => x.Expired) + "=0";
			static readonly string _SqlListAllModelFeeds = " SELECT * FROM " + Model.Feed.TABLE + " WHERE " + ColumnName<Model.Feed>.Of(x => x.Expired) + "=0"
				+ " ORDER BY " + ColumnName<Model.Feed>.Of(x => x.RenderableTime) + " DESC";
			static readonly string _SqlListLatestModelFeeds = " SELECT * FROM " + Model.Feed.TABLE + " WHERE " + ColumnName<Model.Feed>.Of(x => x.Expired) + "=0"
				+ " AND " + ColumnName<Model.Feed>.Of(x => x.MemberCount) + ">0"
				+ " ORDER BY " + ColumnName<Model.Feed>.Of(x => x.RenderableTime) + " DESC LIMIT ?";
			static readonly string _SqlFavoriteModelFeeds = " SELECT * FROM " + Model.Feed.TABLE
				+ " WHERE " + ColumnName<Model.Feed>.Of(x => x.Id) + " IN (SELECT " + ColumnName<Model.FavoriteFeed>.Of(x => x.FeedId) + " FROM FavoriteFeed)"
				+ " AND " + ColumnName<Model.Feed>.Of(x => x.Name) + " IS NOT NULL"
				+ " AND " + ColumnName<Model.Feed>.Of(x => x.Expired) + "=0"
				+ " ORDER BY " + ColumnName<Model.Feed>.Of(x => x.Name) + " COLLATE NOCASE";
			static readonly string _SqlGetEmptyModelFeeds = " SELECT * FROM " + Model.Feed.TABLE + " WHERE " + ColumnName<Model.Feed>.Of(x => x.Expired) + "=0"
				+ " AND " + ColumnName<Model.Feed>.Of(x => x.RenderableObjId) + "=0";
			static readonly string _SqlMarkFeedNotificationsSeen = " UPDATE Notification SET " + ColumnName<Notification>.Of(x => x.Unseen) + "=0"
				+ " WHERE " + ColumnName<Notification>.Of(x => x.Type) + "=? AND " + ColumnName<Notification>.Of(x => x.ReferenceId)
				+ " IN (SELECT " + ColumnName<DbObj>.Of(x => x.Id) + " FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.FeedId) + "=?)";

			/// <summary>
			/// _SqlListFeedsWithPicture over the pipeline's feeds: one row a visible feed, with its
			/// latest renderable object, that object's sender and its first picture (null when
			/// the feed has none), newest first; the parameter is the row limit.
			/// </summary>
			static readonly string _SqlListModelFeedsWithPicture = " SELECT "
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.Id, x => x.FeedId) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.ThumbnailHash, x => x.FeedThumbnail) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.Name, x => x.FeedName) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.NumUnread, x => x.UnreadCount) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.MemberCount, x => x.MemberCount) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.Favorite, x => x.Favorite) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.RenderableTime, x => x.RenderableTime) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.Identifier, x => x.Identifier) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.NearbyExpiration, x => x.NearbyExpiration) + ","
				+ ColumnNameAs<Model.Feed, FeedWithPictures>.For("feed", f => f.Acceptance, x => x.Acceptance) + ","
				+ ColumnNameAs<Model.Identity, FeedWithPictures>.For("sender", f => f.Id, x => x.LatestSenderId) + ","
				+ ColumnNameAs<Model.Identity, FeedWithPictures>.For("sender", f => f.ThumbnailHash, x => x.LatestSenderThumbnail) + ","
				+ ColumnNameAs<Model.Identity, FeedWithPictures>.For("sender", f => f.Name, x => x.LatestSenderName) + ","
				+ ColumnNameAs<Model.Identity, FeedWithPictures>.For("sender", f => f.Principal, x => x.LatestSenderPrincipal) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.Id, x => x.LatestObjId) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.Type, x => x.LatestObjType) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.ServerTimestamp, x => x.LatestObjTime) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.Text, x => x.LatestObjText) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.Noun, x => x.LatestObjAppNoun) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.LocalizedNoun, x => x.LatestObjAppLocalizedNoun) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.Deleted, x => x.LatestObjDeleted) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("obj", f => f.AdderAccount, x => x.LatestObjAdderAccount) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("pic1", f => f.Id, x => x.Picture1Id) + ","
				+ ColumnNameAs<Model.DbObj, FeedWithPictures>.For("pic1", f => f.ThumbnailHash, x => x.Picture1Thumbnail)
				+ " FROM " + Model.Feed.TABLE + " AS feed"
				+ " LEFT JOIN Obj AS obj ON " + ColumnName<Model.Feed>.QualifiedOf("feed", f => f.RenderableObjId) + "=" + ColumnName<Model.DbObj>.QualifiedOf("obj", f => f.Id)
				+ " LEFT JOIN Identity AS sender ON " + ColumnName<Model.DbObj>.QualifiedOf("obj", f => f.SenderId) + "=" + ColumnName<Model.Identity>.QualifiedOf("sender", f => f.Id)
				+ " LEFT JOIN Obj AS pic1 ON " + ColumnName<Model.Feed>.QualifiedOf("feed", f => f.Picture1Id) + "=" + ColumnName<Model.DbObj>.QualifiedOf("pic1", f => f.Id)
				+ " WHERE " + ColumnName<Model.Feed>.QualifiedOf("feed", f => f.Expired) + "=0"
				+ " ORDER BY " + ColumnName<Model.Feed>.QualifiedOf("feed", f => f.RenderableTime) + " DESC LIMIT ?";

			#endregion
		}
	}
}
