/*
 * Creates, migrates and hands out connections to the app's SQLite database in the private app data
 * directory. DatabaseCreationTask starts CreateDatabase once on a background thread, and Connect
 * waits for that task before returning a connection, taking one from a shared queue when the queue
 * holds any. CreateDatabase reads the versions row and, in one transaction, either builds the
 * whole schema through EnsureV0 or runs EnsureV1 to EnsureV6 in order. Each step returns early
 * once the stored version reaches its constant, and the steps rebuild the API_ views that select
 * from the tables they change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using SQLite;

using System.Linq;
using System.Runtime;

namespace Core.Model
{
	public static class DatabaseHelpers
	{
		/// <summary>
		/// Besides naming the file, this string instance is the lock that guards creation of the
		/// database task.
		/// </summary>
		private static readonly string DatabaseFileName = "omlet.db3";

		private static Task _DatabaseCreationTask;

		/// <summary>
		/// Set to true only at the end of a successful CreateDatabase; Reset does not clear it.
		/// </summary>
		public static bool DatabaseInitialized
		{
			get;
			private set;
		}

		public static string DatabasePath
		{
			get
			{
				return Path.Combine(PlatformUtils.AppDataDirectoryPrivate,
					DatabaseFileName);
			}
		}

		public static bool DatabaseExists
		{
			get
			{
				// Once creation has succeeded, this stays true even if the file is deleted later.
				return DatabaseInitialized || File.Exists(DatabasePath);
			}
		}

		public static Task DatabaseCreationTask
		{
			get
			{
				// The check is repeated inside the lock, so only one creation task is ever
				// started. A faulted task is kept as well, so later callers see the same fault for
				// the rest of the process.
				if (_DatabaseCreationTask == null)
				{
					lock (DatabaseFileName)
					{
						if (_DatabaseCreationTask == null)
						{
							_DatabaseCreationTask = Task.Run(() =>
							{
								try
								{
									CreateDatabase();
								}
								catch (SQLiteException e)
								{
                                    // A corrupt file leads to the preferences and the database
                                    // file being deleted. The exception is still rethrown, so the
                                    // cached task stays faulted.
                                    if (e.Result == SQLite3.Result.Corrupt)
                                    {
                                        // Logging and tracking wait for app startup to finish;
                                        // IgnoreExceptions logs any failure of that continuation.
                                        AppSupport.StartupApplicationTask.ContinueWith(t => {
	                                        Logger.WriteLine("Database corrupt! Wiping user data.");

											GA.TrackEvent(GA.Category.Exception, GA.Action.DatabaseCorruption);
                                        }).IgnoreExceptions();

                                        AppPreferences.DeleteAllPreferences();
                                        Reset();
                                    }
                                    throw;
                                }
							});
						}
					}
				}

				return _DatabaseCreationTask;
			}
		}

		private static void CreateDatabase()
		{
			OmletStopwatch.DumpTime("CreateDatabase start");

			AppPreferences appPreferences = AppPreferences.Load();

			// Update
			bool setUpUsTheBomb = appPreferences.Get<bool>("setUpUsTheBomb", false);

			if (setUpUsTheBomb)
			{
				Logger.WriteLine("Clearing user data!");
				// Blocks this background thread until the blobs, database file and preferences are
				// gone, before any table is opened.
				ClearAllData().Wait();
			}

			string DatabaseDirectory = new FileInfo(DatabasePath).Directory.FullName;

			// Create the directory if its not there
			if(!Directory.Exists(DatabaseDirectory))
			{
				Directory.CreateDirectory(DatabaseDirectory);
			}

			// The using statement calls SQLiteConnection's IDisposable implementation, not the
			// Dispose that the subclass hides, so this connection is closed and not queued.
			using (var db = new PooledSQLiteConnection(DatabasePath)
			{
				BusyTimeout = TimeSpan.FromSeconds(10),
			})
			{
				try
				{
					// A failure to switch to WAL is only logged, and the connection keeps its
					// current journal mode.
					db.Execute("PRAGMA journal_mode=WAL;");
				}
				catch (Exception e)
				{
					Logger.WriteLine("No wal: {0}", e.Message);
				}

				Versions version = null;

				try
				{
					// A missing table throws here. An empty table makes Last throw, so both cases
					// leave version null and lead to a fresh build.
					var versionList = db.Query<Versions>("SELECT * FROM " + Versions.TABLE + " LIMIT 1");

					version = versionList.Last();
				}
				catch (Exception e)
				{
					//first time starting up omlet, the table doesn't exist. This will intentionally throw.
					Logger.WriteLine(
						"Versions Table probably not found, need to create a new database version table.  Rest of the thrown exception:\n{0}",
						e);
				}

				// Example: a stored ModelVersion of 21 (Maka3) makes EnsureV1 to EnsureV3 return
				// at once, runs V4, V5 and V6, and then stores 28.
				if (version == null || version.ModelVersion != Versions.CurrentVersion)
				{
					try
					{
						//create transaction
						db.BeginTransaction();

						// A new database runs only EnsureV0, which builds every table from the
						// current class mappings, so the later steps have nothing to add.
						if (version == null)
						{
							db.CreateTable<Versions>();

							// A new Versions row starts at ModelVersion 0, below Maka0, so
							// EnsureV0 does not skip itself. The insert assigns the Id that the
							// later Update uses.
							version = new Versions();

							EnsureV0(db, version);

							db.Insert(version);
						}
						else
						{
							EnsureV1(db, version);
							EnsureV2(db, version);
							EnsureV3(db, version);
							EnsureV4(db, version);
							EnsureV5(db, version);
							EnsureV6(db, version);
						}

						version.ModelVersion = Versions.CurrentVersion;

						db.Update(version);

						//successfully completed.  save!
						db.Commit();
					}
					catch (Exception e)
					{
						Logger.WriteLine("CRITICAL: Failed to create the database!{0}", e);

						//update failed.  rollback.
						if (db.IsInTransaction)
						{
							db.Rollback();
						}

						// Rethrowing faults the creation task and leaves DatabaseInitialized
						// false, so Connect's Wait throws as well.
						throw;
					}
				}

				// This runs on every start, even when the version already matches, and it runs
				// outside the migration transaction.
				AppModel.AppStorageContext.CreateTables(db);
			}

			DatabaseInitialized = true;

			OmletStopwatch.DumpTime("CreateDatabase end");
		}

		/// <summary>
		/// Deletes only blobs; the database file and preferences stay in place.
		/// </summary>
		public static async Task ClearMostData()
		{
			await Task.Run(() => {
				GarteviaBlobProcessor.DeleteAllBlobs();
			});
		}

		private static async Task ClearAllData()
		{
			var stopwatch = new Stopwatch();
			Console.WriteLine("Deleting all user data...");
			stopwatch.Start();

			await ClearMostData();

			// Runs after the blob deletion has finished; the elapsed time printed below covers
			// both stages.
			await Task.Run(() => {
				Reset();
				AppPreferences.DeleteAllPreferences();
				ContactManager.DeleteSeenIdentities();
			});

			Console.WriteLine("Cleared all data in {0}ms.", stopwatch.ElapsedMilliseconds);
		}

		private static void EnsureV0(SQLiteConnection db, Versions version)
		{
			// Every Ensure step uses this guard, so only the order of the Maka constants matters
			// and not their gaps.
			if (version.ModelVersion >= Versions.Maka0)
			{
				return;
			}

			// sqlite-net's CreateTable creates a missing table, and on an existing table it adds
			// the mapped columns the table lacks. The later steps change the schema this way.
			db.CreateTable<MDevice>();

			db.CreateTable<Feed>();
			db.CreateTable<MHistoryChunk>();
			db.CreateTable<MMessage>();
			db.CreateTable<MOutgoing>();
			db.CreateTable<MBlob>();
			db.CreateTable<MBlobSource>();

			db.CreateTable<DbObj>();
			db.CreateTable<DelayedObj>();

			db.CreateTable<Identity>();
			db.CreateTable<HashedIdentity>();
			db.CreateTable<FeedMember>();
			db.CreateTable<LocationCache>();
			db.CreateTable<FavoriteFeed>();
			db.CreateTable<FavoriteAccount>();

			db.CreateTable<Notification>();

			db.CreateTable<MAccount>();

			db.CreateTable<ContactDataVersionCache>();

			db.CreateTable<GameChallenge>();

			db.CreateTable<Setting>();

			db.CreateTable<StickerItem>();

			db.CreateTable<AppItem>();

			db.CreateTable<CloudSyncFeed>();
			db.CreateTable<CloudSyncMessageBundle>();

			db.CreateTable<CachedDirectFeed>();

			// The views are built last because each one expands the column lists of tables created
			// above.
			CreateApiViewForAccounts(db);
			CreateApiViewForDbObj(db);

			CreateApiViewForIdentity(db);
			CreateApiViewForFeedMember(db);
		}

		private static void EnsureV1(SQLiteConnection db, Versions version)
		{
			if (version.ModelVersion >= Versions.Maka1)
			{
				return;
			}

			db.CreateTable<Feed>();

			db.CreateTable<Identity>();

			db.CreateTable<CachedDirectFeed>();

			db.CreateTable<DbObj>();

			db.CreateTable<Setting>();

			db.CreateTable<StoreItem>();

			db.CreateTable<GameChallenge>();

			db.CreateTable<MBlobSource>();

			CreateApiViewForDbObj(db);

			CreateApiViewForAccounts(db);

			CreateApiViewForFeedMember(db);

			// Copies a non-empty language from the separate languagesPreference store into the
			// default preferences, and leaves the old store unchanged.
			var oldPrefs = AppPreferences.Load("languagesPreference");

			var lang = oldPrefs.Get("language", string.Empty);

			if (!string.IsNullOrEmpty(lang))
			{
				AppPreferences.Load()
					.Edit()
					.Set("language", lang)
					.Save();
			}
		}

		private static void EnsureV2(SQLiteConnection db, Versions version)
		{
			if (version.ModelVersion >= Versions.Maka2)
			{
				return;
			}

			//notifications don't save to DbObj
			db.CreateTable<Notification>();

			CreateApiViewForDbObj(db);
		}

		private static void EnsureV3(SQLiteConnection db, Versions version)
		{
			if (version.ModelVersion >= Versions.Maka3)
			{
				return;
			}

			db.CreateTable<StoreItem>();
			db.CreateTable<AppItem>();
			db.CreateTable<StickerItem>();

			//change identity, and notification db schema
			db.CreateTable<Notification>();

			// Every stored notification is removed after its schema change.
			db.DeleteAll<Notification>();

			CreateApiViewForIdentity(db);
		}

		private static void EnsureV4(SQLiteConnection db, Versions version)
		{
			if (version.ModelVersion >= Versions.Maka4)
			{
				return;
			}

			db.CreateTable<GameChallenge>();

			CreateApiViewForDbObj(db);

			// Existing objects of type "!member" are renamed to "member_added", which is the name
			// ObjTypes treats as renderable.
			db.Execute("UPDATE Obj SET Type=? WHERE Type=?", "member_added", "!member");
		}

		private static void EnsureV5(SQLiteConnection db, Versions version)
		{
			if (version.ModelVersion >= Versions.Maka5)
			{
				return;
			}

			//need a new column in feedmember
			db.CreateTable<FeedMember>();

			// Caches identity-to-account lookups, so an identity that belongs to several feeds is
			// queried once. Example: identity 7 in feeds 1 and 2 leads to a single ExecuteScalar.
			var identityMap = new Dictionary<long, long>();

			// Only the id column is selected, so each Feed has just its Id filled.
			var feeds = db.Query<Feed>("SELECT id FROM MFeed");

			foreach (var feed in feeds)
			{
				var members = db.Query<FeedMember>("SELECT * FROM FeedMember WHERE feedId = ?", feed.Id);

				foreach (var member in members)
				{
					long accountId;
					if (!identityMap.TryGetValue(member.IdentityId, out accountId))
					{
						accountId = db.ExecuteScalar<long>("SELECT accountId FROM Identity where id = ?", member.IdentityId);

						member.AccountId = accountId;

						identityMap.Add(member.IdentityId, accountId);
					}
					else
					{
						member.AccountId = accountId;
					}

					// An account id of 0 is logged but still written to the member row.
					if (member.AccountId == 0)
					{
						Logger.WriteLine("WARNING, no account found for identity!");
					}

					db.Update(member);
				}
			}
		}

		private static void EnsureV6(SQLiteConnection db, Versions version)
		{
			if (version.ModelVersion >= Versions.Maka6)
			{
				return;
			}

			// Even though Joined\MemberAdded objects don't use the 'Html5' column, it is present in the table
			// We need to add the column for API view (since it selects from all the columns).
			db.CreateTable<DbObj>(); // Add Html5 column

			CreateApiViewForDbObj(db);
		}

		/// <summary>
		/// These Identity columns are kept out of both the account view and the identity view.
		/// </summary>
		private static HashSet<string> SkipColsForIdentities()
		{
			var skipCols = new HashSet<string>();

			skipCols.Add("HasPendingInvite");
			skipCols.Add("ShortHash");
			skipCols.Add("NotifiedJoined");

			return skipCols;
		}

		private static void CreateApiViewForAccounts(SQLiteConnection db)
		{
			db.CreateTable<Identity>();
			db.CreateTable<MAccount>();

			var sb = new StringBuilder();

			var mapping = db.GetMapping(typeof(Identity));
			var skipCols = SkipColsForIdentities();

			// Leaving out Identity's Id and AccountId means the view's Id and AccountId come from
			// the account row.
			skipCols.Add("AccountId");
			skipCols.Add("Id");

			foreach (var col in mapping.Columns)
			{
				if (!skipCols.Contains(col.Name))
				{
					// Each column adds a string like ",i.Name as Name". The leading comma is
					// removed later by ToString(1, Length - 1), which throws if every column was
					// skipped.
					sb.Append(",").Append(string.Format("i.{0} as {0}", col.Name));
				}
			}

			mapping = db.GetMapping(typeof(MAccount));

			skipCols.Clear();

			skipCols.Add("MasterIdentity");
			skipCols.Add("ShortHash");
			skipCols.Add("UptoDate");
			skipCols.Add("Real");
			skipCols.Add("EncodedLinkedIdentities");

			foreach (var col in mapping.Columns)
			{
				if (!skipCols.Contains(col.Name))
				{
					sb.Append(",").Append(string.Format("acc.{0} as {0}", col.Name));
				}
			}

			// The view is dropped and recreated because CREATE VIEW fails on an existing view, and
			// this view's column list is fixed when it is created.
			db.Execute(string.Format("DROP VIEW IF EXISTS {0}", "API_MAccount"));

			string fromClause = string.Format("{0} acc, {1} i", "MAccount", "Identity");
			// This is an inner join, so accounts whose MasterIdentity matches no identity row are
			// missing from the view.
			string whereClause = string.Format("acc.{0} = i.{1}", "MasterIdentity", "Id");

			string sql = string.Format("CREATE VIEW {0} AS SELECT {1} FROM {2} WHERE {3}", "API_MAccount", sb.ToString(1, sb.Length - 1),
				fromClause, whereClause);

			db.Execute(sql);
		}

		private static void CreateApiViewForDbObj(SQLiteConnection db)
		{
			db.CreateTable<DbObj>();
			db.CreateTable<Identity>();
			db.CreateTable<MMessage>();

			var mapping = db.GetMapping(typeof(DbObj));

			var sb = new StringBuilder();

			var skipCols = new HashSet<string>();
			skipCols.Add("MessageId");
			skipCols.Add("OutgoingId");
			skipCols.Add("RequiredBlobShortHash");

			foreach (var col in mapping.Columns)
			{
				if (!skipCols.Contains(col.Name))
				{
					sb.Append(",").Append("obj.").Append(col.Name);
				}
			}

			// Maps OutgoingId 0 to 'REC' and -1 to 'SENT'; any other value gives null.
			string serverId = string.Format(
				"CASE obj.{0} WHEN 0 THEN 'REC' WHEN -1 THEN 'SENT' ELSE null END",
				"OutgoingId");

			sb.Append(",").Append(serverId).Append(" AS ServerIdentifier");

			// Maps OutgoingId 0 to 0, -1 to 2 and -2 to -1; any other value, such as 5, gives 1.
			string messageStatus = string.Format(
				"CASE obj.{0} WHEN 0 THEN 0 WHEN -1 THEN 2 WHEN -2 THEN -1 ELSE 1 END",
				"OutgoingId");

			sb.Append(",").Append(messageStatus).Append(" AS MessageStatus");

			sb.Append(string.Format(",msg.{0} As IdHash", "ShortHash"));
			sb.Append(string.Format(",msg.{0} As UniversalId", "FeedIdTypedId"));

			string fromClause = string.Format("{0} obj, {1} msg, {2} ident", "Obj", "MMessage", "Identity");
			// Objects from blocked senders, and objects without a matching message or identity
			// row, are left out of the view.
			string whereClause = string.Format("obj.MessageId = msg.Id AND obj.SenderId = ident.Id AND ident.Blocked = {0}", 0);

			db.Execute(string.Format("DROP VIEW IF EXISTS {0}", "API_Obj"));

			string sql = string.Format(
				"CREATE VIEW {0} AS SELECT {1} FROM {2} WHERE {3}",
				"API_Obj",
				sb.ToString(1, sb.Length - 1),
				fromClause,
				whereClause);

			db.Execute(sql);
		}

		private static void CreateApiViewForIdentity(SQLiteConnection db)
		{
			db.CreateTable<Identity>();

			var sb = new StringBuilder();

			var mapping = db.GetMapping(typeof(Identity));
			var skipCols = SkipColsForIdentities();

			foreach (var col in mapping.Columns)
			{
				if (!skipCols.Contains(col.Name))
				{
					sb.Append(",").Append(col.Name);
				}
			}

			// AccountId is also exposed as LinkingTokenId, and HasApp is 1 when HasAppDate is set
			// and 0 when it is null.
			sb.Append(",").Append("AccountId").Append(" AS LinkingTokenId");
			sb.Append(",").Append("HasAppDate").Append(" IS NOT NULL AS HasApp");

			db.Execute(string.Format("DROP VIEW IF EXISTS {0}", "API_Identity"));

			var sql = string.Format("CREATE VIEW {0} AS SELECT {1} FROM {2}",
				"API_Identity", sb.ToString(1, sb.Length - 1), "Identity");

			db.Execute(sql);
		}

		private static void CreateApiViewForFeedMember(SQLiteConnection db)
		{
			db.CreateTable<FeedMember>();

			db.CreateTable<Identity>();

			var sb = new StringBuilder();

			var mapping = db.GetMapping(typeof(FeedMember));
			var skipCols = new HashSet<string>();

			skipCols.Add("Id");
			skipCols.Add("IdentityFeed");
			skipCols.Add("IdentityIdFeedHash");
			skipCols.Add("AccountId");

			foreach (var col in mapping.Columns)
			{
				if (!skipCols.Contains(col.Name))
				{
					sb.Append(",").Append(string.Format("fm.{0} as {0}", col.Name));
				}
			}

			mapping = db.GetMapping(typeof(Identity));
			skipCols.Clear();

			skipCols.Add("HasPendingInvite");
			skipCols.Add("ShortHash");
			skipCols.Add("NotifiedJoined");
			// Same as SkipColsForIdentities plus ModifiedTimestamp, so the view's Id is the
			// identity's id.
			skipCols.Add("ModifiedTimestamp");

			foreach (var col in mapping.Columns)
			{
				if (!skipCols.Contains(col.Name))
				{
					sb.Append(",").Append(string.Format("i.{0} as {0}", col.Name));
				}
			}

			sb.Append(",i.").Append("AccountId").Append(" AS LinkingTokenId");
			// The member's own Id, skipped above, reappears as _rowid.
			sb.Append(",").Append(string.Format("fm.{0} as _rowid", "Id"));

			string fromClause = string.Format("{0} fm, {1} i", "FeedMember", "Identity");
			string whereClause = string.Format("fm.{0} = i.{1}", "IdentityId", "Id");

			db.Execute(string.Format("DROP VIEW IF EXISTS {0}", "API_FeedMember"));

			var sql = string.Format("CREATE VIEW {0} AS SELECT {1} FROM {2} WHERE {3}",
				"API_FeedMember", sb.ToString(1, sb.Length - 1), fromClause, whereClause);

			db.Execute(sql);
		}

		public static void Reset()
		{
			// Deletes only the main database file. It neither closes pooled connections nor clears
			// DatabaseInitialized.
			if (File.Exists(DatabasePath))
			{
				File.Delete(DatabasePath);
			}
		}

		public static SQLiteConnection Connect()
		{
			if (!DatabaseInitialized)
			{
				Logger.WriteLine("Database not yet created!! {0}", Environment.StackTrace);

				// Blocks the caller until creation finishes; a faulted creation task makes Wait
				// throw an AggregateException.
				DatabaseCreationTask.Wait();
			}

			SQLiteConnection db;

			lock (_ConnectionPool)
			{
				if (_ConnectionPool.Count > 0)
				{
					db = _ConnectionPool.Dequeue();
					return db;
				}
			}

			// NoMutex leaves the connection unserialized by SQLite, so one connection must not be
			// used by two threads at once.
			db = new PooledSQLiteConnection(DatabasePath)
			{
				BusyTimeout = TimeSpan.FromSeconds(10),
			};

			return db;
		}

		public class PooledSQLiteConnection : SQLiteConnection
		{
			public PooledSQLiteConnection(string path)
				: base(path,
					SQLiteOpenFlags.ReadWrite |
					SQLiteOpenFlags.Create |
					SQLiteOpenFlags.NoMutex)
			{
			}

			/// <summary>
			/// This hides the base Dispose, so it runs only when the call is made through a
			/// PooledSQLiteConnection reference. A call through SQLiteConnection or IDisposable
			/// goes straight to the base method.
			/// </summary>
			public new void Dispose()
			{
				var mustDispose = false;

				lock (_ConnectionPool)
				{
					if (_ConnectionPool.Count >= 0 || _Evacuating)
					{
						mustDispose = true;
					}
					else
					{
						_ConnectionPool.Enqueue(this);
					}
				}

				if (mustDispose)
				{
					base.Dispose();
				}
			}

			static bool _Evacuating;

			/// <summary>
			/// Dequeue returns a SQLiteConnection, so each Dispose here is the base method and
			/// cannot requeue the connection while the pool is being emptied.
			/// </summary>
			public static void EvacuatePool()
			{
				lock (_ConnectionPool)
				{
					_Evacuating = true;

					while (_ConnectionPool.Count > 0)
					{
						_ConnectionPool.Dequeue().Dispose();
					}

					_Evacuating = false;
				}
			}
		}

		/// <summary>
		/// Shared by Connect and PooledSQLiteConnection; every access locks on the queue itself.
		/// </summary>
		private static Queue<SQLiteConnection> _ConnectionPool = new Queue<SQLiteConnection>();
	}

	public class BasicDatabaseType
	{
		public long Id { get; set; }
	}

	[Table(TABLE)]
	public class Versions
	{
		public const string TABLE = "versions";

		/// <summary>
		/// The creation code stores this after migrating, so a new schema step needs a new
		/// constant, a new EnsureV call and this value updated.
		/// </summary>
		public const long CurrentVersion = Maka6;

		public const long Maka0 = 1;

		public const long Maka1 = 13;

		public const long Maka2 = 15;

		public const long Maka3 = 21;

		public const long Maka4 = 25;

		public const long Maka5 = 26;

		public const long Maka6 = 28;

		[AutoIncrement]
		[PrimaryKey]
		public long Id { get; set; }

		public long ModelVersion { get; set; }
	}

	public static class ObjTypes
	{
		/// <summary>
		/// The set uses the default case-sensitive comparer, so "Text" does not match and a null
		/// type returns false.
		/// </summary>
		private static readonly HashSet<string> _RenderableTypes = new HashSet<string>
		{
			"text",
			"picture",
			"sticker",
			"custom_pack",
			"file",
            "ilbc",
            "audio",
            "location",
			"canvas",
			"animated_gif",
			"member_added",
			"member_removed",
			"!broadcastsettings",
			"app",
			"rdl",
			"web_app_notification",
			"comment",
			"video",
			"!invitation",
			"highScore"
		};

        /// <summary>
        /// Is the given obj type something that we should render in the chat view
        /// </summary>
        public static bool IsRenderable(string type)
		{
			return _RenderableTypes.Contains(type);
		}
	}

	[Table(TABLE)]
	public class DelayedObj
	{
		public const string TABLE = "DelayedObj";

		[PrimaryKey]
		[AutoIncrement]
		public long Id { get; set; }

		public byte[] Dependency { get; set; }

		[Indexed]
		public long ShortDependency { get; set; }

		public long DateAdded { get; set; }

		public byte[] Message { get; set; }
	}
}
