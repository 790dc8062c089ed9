/*
 * Creates or upgrades the app's SQLite database once on a background task, then hands out
 * connections to it. DatabaseCreationTask starts CreateDatabase only once. CreateDatabase may
 * first wipe user data, then opens a connection and switches it to WAL. It reads the stored
 * version row and runs either the full table creation or the chain of EnsureV* steps, all in one
 * transaction. Only after a successful commit does it set DatabaseInitialized, which Connect
 * checks before taking a connection from _ConnectionPool or opening a new one;
 * PooledSQLiteConnection.Dispose, EvacuatePool and Connect all lock that same queue.
 */
namespace Core.AppModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using global::Core.Messaging;
    using global::Core.QuadeliaModel;
    using Newtonsoft.Json;
    using SQLite;

    public static class DatabaseHelpers
    {
        /// <summary>
        /// Opens the file read-write and creates it if missing; NoMutex turns off SQLite's own
        /// per-connection serialization, and the false argument is sqlite-net's
        /// storeDateTimeAsTicks.
        /// </summary>
        public class PooledSQLiteConnection : SQLiteConnection
        {
            /// <summary>
            /// Static, so one flag is shared by every instance; it is true only while EvacuatePool
            /// holds the pool lock.
            /// </summary>
            static bool _Evacuating = false;
			public PooledSQLiteConnection(string path) : base(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.NoMutex, false)
            {

            }

            /// <summary>
            /// Because this hides rather than overrides, only calls made through a
            /// PooledSQLiteConnection-typed reference reach it; calls through a SQLiteConnection or
            /// IDisposable reference go straight to the base Dispose.
            /// </summary>
            public new void Dispose()
            {
                bool disposeReal = false;
                // The choice is made under the pool lock, but the real close happens after the
                // lock is released, so closing a handle never holds up Connect.
                lock (_ConnectionPool)
                {
                    if(_ConnectionPool.Count >= 0 || _Evacuating)
                    {
                        disposeReal = true;
                    }
                    else
                    {
                        _ConnectionPool.Enqueue(this);
                    }
                }

                if (disposeReal)
                {
                    base.Dispose();
                }
            }

            /// <summary>
            /// Drains and closes every queued connection while holding the pool lock, so Connect
            /// cannot hand one out partway through.
            /// </summary>
            public static void EvacuatePool()
            {
                lock (_ConnectionPool)
                {
                    _Evacuating = true;
                    while (_ConnectionPool.Count > 0)
                    {
                        // Dequeue returns a SQLiteConnection-typed reference, so this reaches the
                        // base Dispose and closes the connection without going back through the
                        // pooling logic.
                        _ConnectionPool.Dequeue().Dispose();
                    }
                    _Evacuating = false;
                }
            }
        }

		/// <summary>
		/// Set only at the end of a CreateDatabase run that committed; Connect refuses to work
		/// while it is false.
		/// </summary>
		public static bool DatabaseInitialized { get; private set; }

		static Task _DatabaseCreationTask;
		/// <summary>
		/// Recomputed on every access from the platform's private app data directory.
		/// </summary>
		public static string DatabasePath { get => Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "yeouiju.db3"); }
		/// <summary>
		/// Also true for a file left on disk that has not yet been migrated in this process.
		/// </summary>
		public static bool DatabaseExists { get => DatabaseInitialized || File.Exists(DatabasePath); }
		public static Task DatabaseCreationTask {
			get {
				// Double-checked creation: the outer test skips the lock once the task exists, and
				// the inner test stops two first callers from both starting CreateDatabase.
				if (_DatabaseCreationTask is null)
				{
					// String literals are interned, so this locks the same object as any other
					// lock on this literal.
					lock ("yeouiju.db3")
					{
						if (_DatabaseCreationTask is null)
						{
							_DatabaseCreationTask = Task.Run(() => { CreateDatabase(); });
						}
					}
				}
				// Every caller gets the same Task; if CreateDatabase threw, this faulted task
				// stays cached and later awaits rethrow without retrying.
				return _DatabaseCreationTask;
			}
		}

		static void CreateDatabase()
		{
			OmletStopwatch.DumpTime("CreateDatabase start");
			var appDefaults = AppPreferences.Load();
			// When this preference is set, ClearAllData runs to completion before the file is
			// opened; it deletes the database file, so the open below creates an empty one and the
			// fresh-creation branch runs.
			if (appDefaults.Get("setUpUsTheBomb", false))
			{
				Logger.WriteLine("Clearing user data!");
				ClearAllData().Wait();
			}

            // make sure directory exists
            var appdir = new FileInfo(DatabasePath).Directory.FullName;
            if (!Directory.Exists(appdir))
                Directory.CreateDirectory(appdir);

            var db = new PooledSQLiteConnection(DatabasePath);
			// While another connection holds a lock, SQLite keeps retrying for up to 10 seconds
			// before reporting the database as busy.
			db.BusyTimeout = TimeSpan.FromSeconds(10);
            try
            {
                try {
                    // A failure here is only logged; the database then stays in its previous
                    // journal mode.
                    db.Execute("PRAGMA journal_mode=WAL;");	// WAL is ideal on Android (but might blow up in Simulator)
                }catch(Exception e) {
                    Logger.WriteLine("No wal: {0}", e.Message);
                }

                Versions version = null;
				try
				{
					// A missing versions table throws from Query, and an empty one makes Last
					// throw; either way version stays null and the full creation path runs.
					version = db.Query<Versions>("SELECT * FROM versions LIMIT 1").Last();
				}
				catch (Exception)
				{
					// ignored
				}

				try
				{
					// Table changes, migrations and the version row all commit or roll back
					// together, so the stored version always matches the schema.
					db.BeginTransaction();
					if (version is null)
					{
						// CreateTable maps each class's current properties, so a fresh database
						// already has every column and skips the later steps, jumping straight to
						// CurrentVersion.
						db.CreateTable<Versions>();
						version = new Versions();
						EnsureV0(db, version);
						// bump this after each version ensure wodge
						version.AppModelVersion = Versions.CurrentVersion;
						db.Insert(version);
					}
					else
					{
						// Each step returns at once if the stored version already reaches its
						// level; for example, a row stored at Maka8 skips V1 through V8, and
						// because V9 onward leave the field alone, V9 through V27 all run.
						if(version.AppModelVersion != Versions.CurrentVersion) {
							// Runs before the steps on every upgrade, but not on fresh creation or
							// when already current.
							EnsureNoBadFeeds(db);	// Have to make sure this is always being done
							EnsureV1(db, version);
							EnsureV2(db, version);
							EnsureV3(db, version);
							EnsureV4(db, version);
							EnsureV5(db, version);
							EnsureV6(db, version);
							EnsureV7(db, version);
							EnsureV8(db, version);
							EnsureV9(db, version);
							EnsureV10(db, version);
							EnsureV11(db, version);
							EnsureV12(db, version);
							EnsureV13(db, version);
							EnsureV14(db, version);
							EnsureV15(db, version);
							EnsureV16(db, version);
							EnsureV17(db, version);
							EnsureV18(db, version);
							EnsureV19(db, version);
							EnsureV20(db, version);
							EnsureV21(db, version);
							EnsureV22(db, version);
							EnsureV23(db, version);
							EnsureV24(db, version);
							EnsureV25(db, version);
							EnsureV26(db, version);
							EnsureV27(db, version);
							// bump this after each version ensure wodge
							version.AppModelVersion = Versions.CurrentVersion;
							db.Update(version);
						}
					}
					db.Commit();
				}
				catch (Exception e)
				{
					Logger.WriteLine("CRITICAL: Failed to create the database!{0}", e);
					// After rollback the exception is rethrown, faulting DatabaseCreationTask and
					// skipping the DatabaseInitialized assignment below.
					db.Rollback();
					throw;
				}
			}
			finally
			{
				// db is typed PooledSQLiteConnection here, so this calls the hiding Dispose rather
				// than the base one.
				db?.Dispose();
			}
			DatabaseInitialized = true;
			OmletStopwatch.DumpTime("CreateDatabase end");
		}

		/// <summary>
		/// Deletes the image collections, then the blobs, one after the other on a single
		/// thread-pool task.
		/// </summary>
		public static async Task ClearMostData()
		{
			await Task.Run(() =>
			{
				LibraryImagesCollection.DeleteAllCollections();
				GarteviaBlobProcessor.DeleteAllBlobs();
			});
		}
		/// <summary>
		/// Clears the data held outside the database first, then deletes the database file,
		/// preferences and seen identities; the elapsed time is written to the console.
		/// </summary>
		static async Task ClearAllData()
		{
			var watch = new Stopwatch();
			System.Console.WriteLine("Deleting all user data...");
			watch.Start();
			await DatabaseHelpers.ClearMostData();
			await Task.Run(() =>
			{
				DatabaseHelpers.Reset();
				AppPreferences.DeleteAllPreferences();
				ContactManager.DeleteSeenIdentities();
			});
			System.Console.WriteLine("Cleared all data in {0}ms.", watch.ElapsedMilliseconds);
		}

		/// <summary>
		/// Collects the Id of every Feed row with a null Identifier and deletes each by primary key
		/// inside the migration transaction.
		/// </summary>
		static void EnsureNoBadFeeds(SQLiteConnection db)
		{
			// If there are bad feeds, nuke em
			// This needs to be done after many tables had been created,
			// therefore it's always executed before any EnsureV* methods
			var feedIds = db.Query<long>($"SELECT {ColumnName<Feed>.Of(x => x.Id)} FROM {nameof(Feed)} WHERE {ColumnName<Feed>.Of(x => x.Identifier)} IS NULL");
			if (feedIds.Count > 0)
			{
				// Logging and analytics wait for StartupApplicationTask to finish in any state,
				// and exceptions from that continuation are routed through IgnoreExceptions; for 3
				// bad feeds the event label is "3".
				ExceptionSupport.IgnoreExceptions(AppSupport.StartupApplicationTask.ContinueWith(t =>
				{
					GA.TrackEvent(GA.Category.Exception, GA.Action.BadFeedsFound, string.Empty + feedIds.Count);
					Logger.WriteLine("CRITICAL, found {0} feeds with null identifiers!", feedIds.Count);
				}), true);
				foreach (var feedId in feedIds)
				{
					db.Delete<Feed>(feedId);
				}
			}
		}
        /// <summary>
        /// Creates every table in one pass for a brand-new database; CreateTable on an existing
        /// table only adds missing columns, which is why later steps call it repeatedly.
        /// </summary>
        internal static void EnsureV0(SQLiteConnection db, Versions version)
        {
			// Table creation methods are Idempotent, no harm in rerunning this
			if (version.AppModelVersion >= Versions.Maka0)
                return;
            // this creates the database for the first time
            db.CreateTable<MDeviceToken>();
			db.CreateTable<MIdentityState>();
			db.CreateTable<MFeedState>();
			db.CreateTable<MPageState>();
			db.CreateTable<MObjState>();
			db.CreateTable<MObjHash>();
			db.CreateTable<MObjToProcess>();
			db.CreateTable<MObjToSend>();
			db.CreateTable<MBlob>();
			db.CreateTable<MBlobSource>();
			db.CreateTable<MPendingBlobRequest>();
			db.CreateTable<DbObj>();
			db.CreateTable<DelayedObj>();
			db.CreateTable<Identity>();
			db.CreateTable<Feed>();
			db.CreateTable<FeedMember>();
			db.CreateTable<LocationCache>();
			db.CreateTable<FavoriteThing>();
			db.CreateTable<FavoriteFeed>();
			db.CreateTable<FavoriteIdentity>();
			db.CreateTable<Notification>();
			db.CreateTable<IdentityLink>();
			db.CreateTable<OutOfBandFeed>();
			db.CreateTable<ContactDataVersionCache>();

			version.AppModelVersion = Versions.Maka0;
        }
		static void EnsureV1(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka1)
				return;
			// Adds the IdentityFeedHash column first, then fills it from each row's IdentityFeed
			// through SafeHashCode, updating one row at a time.
			db.CreateTable<FeedMember>();
			foreach (var member in db.Table<FeedMember>()) {
				member.IdentityFeedHash = CommonUtils.SafeHashCode(member.IdentityFeed);
				db.Update(member);
			}
			version.AppModelVersion = Versions.Maka1;
		}
		static void EnsureV2(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka2)
				return;
			db.CreateTable<MBlob>();
			version.AppModelVersion = Versions.Maka2;
		}

		static void EnsureV3(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka3)
				return;
			// messages might be lost...oh well
			db.CreateTable<Notification>();
			version.AppModelVersion = Versions.Maka3;
		}

		static void EnsureV4(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka4)
				return;
			db.CreateTable<Identity>();
			db.CreateTable<IdentityLink>();
			// not necesssary to do old profile conversion, all old identities will be recreated
			db.DeleteAll<IdentityLink>();
			int counter = 0;
			foreach (var identity in db.Table<Identity>())
			{
				var linkedPrincipals = new List<string>();
				linkedPrincipals.Add(identity.Principal);
				// Tokens are numbered in iteration order, pseudo_0, pseudo_1 and so on, and each
				// link lists only that identity's own principal.
				var masterLink = new IdentityLink { LinkingToken = string.Format("pseudo_{0}", counter++), MasterIdentity = identity.Id, LinkedIdentities = linkedPrincipals };
				db.Insert(masterLink);
				// Reads masterLink.Id after Insert, so the insert must assign the key for the
				// identity to point at its link.
				identity.LinkingTokenId = masterLink.Id;
				db.Update(identity);
			}
			version.AppModelVersion = Versions.Maka4;
		}

		static void EnsureV5(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka5)
				return;
			db.CreateTable<Identity>();

			// The file deletion happens outside SQLite, so a later rollback of the transaction
			// does not restore it.
			var addr_dat_path = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "etc");
			if (Directory.Exists(addr_dat_path))
			{
				var addr_dat_file = Path.Combine(addr_dat_path, "addr.dat");
				if (File.Exists(addr_dat_file))
				{
					File.Delete(addr_dat_file);
				}
			}
			version.AppModelVersion = Versions.Maka5;
		}

		static void EnsureV6(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka6)
				return;
			db.CreateTable<MObjToSend>();
			version.AppModelVersion = Versions.Maka6;
		}
		static void EnsureV7(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka7)
				return;
			db.CreateTable<Identity>();
			version.AppModelVersion = Versions.Maka7;
		}

		// clean users old profiles whose LastModifiedDate is null
		static void EnsureV8(SQLiteConnection db, Versions version)
		{

			if (version.AppModelVersion >= Versions.Maka8)
				return;
			db.CreateTable<OutOfBandFeed>();
			db.CreateTable<Feed>();
			db.CreateTable<DbObj>();
			db.CreateTable<MObjState>();
			db.CreateTable<Identity>();
			db.CreateTable<ContactDataVersionCache>();
			// Runs after the CreateTable calls so the LastModifiedDate column exists; null dates
			// become 0.
			db.Execute($"UPDATE {nameof(Identity)} SET {ColumnName<Identity>.Of(x => x.LastModifiedDate)}=0 " +
					   $" WHERE {ColumnName<Identity>.Of(x => x.LastModifiedDate)} IS NULL");
			version.AppModelVersion = Versions.Maka8;
		}

		static void EnsureV9(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka9)
				return;

			// create tables now, they're probably already created
			db.CreateTable<MFeedState>();
			db.CreateTable<MPageState>();
			// create tables now, because the case where version == null doesn't create them in db.CreateTable<Versions>()
			db.CreateTable<MDeviceToken>();
			db.CreateTable<MBlobSource>();

			// MDeviceToken migration and MFeedState sync migration
			db.Execute($"UPDATE {nameof(MDeviceToken)} SET {ColumnName<MDeviceToken>.Of(x => x.FullySyncedAt)}=0,{ColumnName<MDeviceToken>.Of(x => x.FeedAgeLimit)}=0");
			var cmd = string.Format("UPDATE {0} SET {2}=?, {3}=?, {4}=? WHERE {1}=? ",
			 nameof(MFeedState),
			 ColumnName<MFeedState>.Of(x => x.Id),
			 ColumnName<MFeedState>.Of(x => x.ShouldSync),
							  ColumnName<MFeedState>.Of(x => x.OldestDiscovered),
							  ColumnName<MFeedState>.Of(x => x.OldestToFetch)
						 );
			// One prepared statement is reused for every feed state; the bind order ShouldSync,
			// OldestDiscovered, OldestToFetch, Id matches placeholders {2}, {3}, {4} and then {1}.
			using (var cmdObj = db.CreatePreparedCommand(cmd))
			{
				var q = $"SELECT {ColumnName<MFeedState>.Of(x => x.Id)}, {ColumnName<MFeedState>.Of(x => x.Key)} FROM {nameof(MFeedState)}";
				// Only Id and Key are loaded, so the three bound values are whatever SetupSync
				// sets on this partial object.
				foreach (var fs in db.Query<MFeedState>(q))
				{
					fs.SetupSync();
					cmdObj.BindArguments(fs.ShouldSync, fs.OldestDiscovered, fs.OldestToFetch, fs.Id);
					cmdObj.ExecuteNonQuery();
				}
			}

			// fix feeds which didn't get all the data they need
			CleanPartialFeeds(db);

			{
				// PageStates
				{
					var cmd2 = $"UPDATE {nameof(MPageState)} "
					+ $"SET {ColumnName<MPageState>.Of(x => x.Complete)}=?, {ColumnName<MPageState>.Of(x => x.ShouldFetch)}=?, {ColumnName<MPageState>.Of(x => x.Timestamp)}=? "
					+ $"WHERE {ColumnName<MPageState>.Of(x => x.Id)}=? ";

					using (var cmdObj = db.CreatePreparedCommand(cmd2))
					{
						var q = $"SELECT {ColumnName<MPageState>.Of(x => x.Id)}, {ColumnName<MPageState>.Of(x => x.Key)}, {ColumnName<MPageState>.Of(x => x.FeedKey)} FROM {nameof(MPageState)}";
						foreach (var pstate in db.Query<MPageState>(q))
						{
							// For example, a page key with timestamp 1000 and a feed default of
							// 800 gives Complete false, ShouldFetch true (1000 >= 800) and
							// Timestamp 1000.
							long feedOldestFetch = PageTimeKey.Parse(pstate.Key).Timestamp;
							long defaultOldestFetch = PageProcessor.DefaultOldestToFetch(pstate.FeedKey);
							cmdObj.BindArguments(false, feedOldestFetch >= defaultOldestFetch, feedOldestFetch, pstate.Id);
							cmdObj.ExecuteNonQuery();
						}
					}
				}

				// BlobSource
				{
					// nothing special the user can do to remake all of them, just update timestamp
					db.Execute($"UPDATE {nameof(MBlobSource)} " + $"SET {ColumnName<MBlobSource>.Of(x => x.Timestamp)}={JavaMilliTime.Now}");
				}
			}
		}

		/// <summary>
		/// Finds keys that have a feed state but no Feed, or a Feed but no feed state; for example,
		/// state keys {a,b} and feed identifiers {b,c} give a and c.
		/// </summary>
		static void CleanPartialFeeds(SQLiteConnection db)
		{
			var fsKeys = db.Query<MFeedState>($"SELECT {ColumnName<MFeedState>.Of(x => x.Key)} FROM {nameof(MFeedState)}").Select(x => x.Key);
			var feedKeys = db.Query<Feed>($"SELECT {ColumnName<Feed>.Of(x => x.Identifier)} FROM {nameof(Feed)}").Select(x => x.Identifier);
			// Except also removes duplicates; both queries were read into lists beforehand, so
			// rows created in the loop do not change the keys visited.
			var mismatches = fsKeys.Except(feedKeys).Concat(feedKeys.Except(fsKeys));
			// The context runs on this same connection, so whatever EnsureFeedAndState writes
			// belongs to the migration transaction.
			using (var context = YeouijuStorageContext.Create(db, false))
			{
				foreach (var mismatchKey in mismatches)
				{
					YeouijuMessageConsumer.EnsureFeedAndState(context, mismatchKey);
				}
			}
		}

		/// <summary>
		/// Unlike the earlier steps, this step and the ones after it up to V27 do not advance
		/// AppModelVersion themselves; only the final assignment of Versions.CurrentVersion in CreateDatabase records
		/// the new version.
		/// </summary>
		static void EnsureV10(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka10)
				return;
			// Adds the new columns before the copy below reads OldMimeType and writes MimeType.
			db.CreateTable<MBlob>();
			db.CreateTable<MBlobSource>();
			db.CreateTable<MPendingBlobRequest>();
			// convert old mimetype data to new blob source
			{
				var cmd = $"UPDATE {nameof(MBlobSource)} "
				+ $"SET {ColumnName<MBlobSource>.Of(x => x.MimeType)}=? WHERE {ColumnName<MBlobSource>.Of(x => x.BlobId)}=? ";
				using (var cmdObj = db.CreatePreparedCommand(cmd))
				{
					// The columns are named from MBlob properties and read from the MBlob
					// table, then written to the MBlobSource rows of that blob.
					var q = $"SELECT {ColumnName<MBlob>.Of(x => x.Id)}, {ColumnName<MBlob>.Of(x => x.OldMimeType)} FROM {nameof(MBlob)}";
					foreach (var blob in db.Query<MBlob>(q))
					{
						cmdObj.BindArguments(blob.OldMimeType, blob.Id);
						cmdObj.ExecuteNonQuery();
					}
				}
			}
			// Clears FeedStateId on every blob source row after the MIME types have been copied.
			db.Execute($"UPDATE {nameof(MBlobSource)} SET {ColumnName<MBlobSource>.Of(x => x.FeedStateId)}={(long)0}");
		}

		static void EnsureV11(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka11)
				return;
			// make thing needed for blocking uploads
			db.CreateTable<MObjToSend>();
			db.CreateTable<Feed>();
		}

		static void EnsureV12(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka12)
				return;
			// make thing needed for the new ban models
			db.CreateTable<MIdentityState>();
		}

		static void EnsureV13(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka13)
				return;
			db.CreateTable<Feed>();
		}

		static void EnsureV14(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka14)
				return;
			db.CreateTable<Feed>();
		}

		static void EnsureV15(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka15)
				return;
			db.CreateTable<MDeviceToken>();
		}

		static void EnsureV16(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka16)
				return;
			db.CreateTable<Identity>();
			db.CreateTable<DbObj>();
		}

		static void EnsureV17(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka17)
				return;
			// Repeats the Feed and feed-state reconciliation that V9 also performs.
			CleanPartialFeeds(db);
		}

		static void EnsureV18(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka18)
				return;
			// this will try to regenerate missing thumbnail hashes
			var sw = new Stopwatch();
			sw.Start();
			db.CreateTable<DbObj>();
			// One query is reused for each type name; each branch copies a different hash into
			// RequiredBlobHash and updates the row.
			var cmd = $"SELECT * FROM Obj WHERE {ColumnName<DbObj>.Of(x => x.Type)}=?";
			var updatedCount = 0;
			// pictures
			{
				var pictures = db.Query<DbObj>(cmd, "picture");
				foreach (var pic in pictures)
				{
					updatedCount++;
					pic.RequiredBlobHash = pic.ThumbnailHash;
					db.Update(pic);
				}
				// The stopwatch is never reset, so the times are cumulative; if pictures finish at
				// 120ms, the gif line reports a total that includes those 120ms.
				System.Console.WriteLine("Updated {0} pictures in {1}ms", updatedCount, sw.ElapsedMilliseconds);
				updatedCount = 0;
			}

			// gifs
			{
				var gifs = db.Query<DbObj>(cmd, "animated_gif");
				foreach (var gif in gifs)
				{
					updatedCount++;
					gif.RequiredBlobHash = gif.GifHash;
					db.Update(gif);
				}
				System.Console.WriteLine("Updated {0} gifs in {1}ms", updatedCount, sw.ElapsedMilliseconds);
				updatedCount = 0;
			}
			// audio
			{
				var audio = db.Query<DbObj>(cmd, "ilbc");
				foreach (var sound in audio)
				{
					updatedCount++;
					sound.RequiredBlobHash = sound.AudioHash;
					db.Update(sound);
				}
				System.Console.WriteLine("Updated {0} audio in {1}ms", updatedCount, sw.ElapsedMilliseconds);
				updatedCount = 0;
			}
			// videos
			{
				var videos = db.Query<DbObj>(cmd, "video");
				foreach (var video in videos)
				{
					updatedCount++;
					video.RequiredBlobHash = video.FileHash;
					db.Update(video);
				}
				System.Console.WriteLine("Updated {0} videos in {1}ms", updatedCount, sw.ElapsedMilliseconds);
				updatedCount = 0;
			}
			// files
			{
				var files = db.Query<DbObj>(cmd, "file");
				foreach (var file in files)
				{
					updatedCount++;
					file.RequiredBlobHash = file.FileHash;
					db.Update(file);
				}
				System.Console.WriteLine("Updated {0} files in {1}ms", updatedCount, sw.ElapsedMilliseconds);
			}
		}

		static void EnsureV19(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka19)
				return;
			db.CreateTable<DbObj>();
		}

		static void EnsureV20(SQLiteConnection db, Versions version)
		{
			// Table creation methods are Idempotent, no harm in rerunning this
			if (version.AppModelVersion >= Versions.Maka20)
				return;
			db.CreateTable<DbObj>();
		}

		static void EnsureV21(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka21)
				return;
			db.CreateTable<Identity>();
		}

		static void EnsureV22(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka22)
				return;
			db.CreateTable<Feed>();
		}

		static void EnsureV23(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka23)
				return;
			db.CreateTable<DbObj>();
			// in between Ember, Gadget and Grimoire, Identity.Display did not exist
			foreach (var identity in db.Table<Identity>())
			{
				// Favorite wins when an identity is both favorite and blocked; identities that are
				// neither are left unchanged.
				if (identity.Favorite)
				{
					identity.Display = DisplayIdentityType.ExplicitShow;
					db.Update(identity);
				}
				else if (identity.Blocked)
				{
					identity.Display = DisplayIdentityType.ExplicitHide;
					db.Update(identity);
				}
			}
		}

		static void EnsureV24(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka24)
				return;
			db.CreateTable<DbObj>();
			db.CreateTable<MFeedState>();
		}

		static void EnsureV25(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka25)
				return;
			// The preference is saved at once and is not part of the database transaction, so a
			// rollback does not undo it.
			var prefs = AppPreferences.Load();
			var contactPermissionRequested = prefs.Get("contactPermissionRequested", false);
			if (contactPermissionRequested)
			{
				// fix for feedback last ios 2.01
				prefs.Edit().Set("contactUpload", true).Save();
			}
		}

		static void EnsureV26(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka26)
				return;
			{
				db.CreateTable<Identity>();
				// fix for feedback last ios 2.01
				foreach (var identity in db.Table<Identity>())
				{
					// Any identity without the app becomes ImplicitHide whatever its current
					// Display, including ExplicitShow; an implicitly shown one also becomes hidden
					// when it is not in the address book.
					if ((identity.Display == DisplayIdentityType.ImplicitShow && !identity.InAddressBook) || !identity.HasApp)
					{
						identity.Display = DisplayIdentityType.ImplicitHide;
					}
					// Every identity is written back, including those whose Display did not
					// change.
					db.Update(identity);
				}
			}
		}

		static void EnsureV27(SQLiteConnection db, Versions version)
		{
			if (version.AppModelVersion >= Versions.Maka27)
				return;
			// make sure that users preview contacts are correctly migrated.
			// there may be problems with users who had significant quantities of contacts skipped (due to not having Identity rows) and thus would have not matched with their contacts
			db.CreateTable<DbObj>();
		}

		/// <summary>
		/// Deletes only the main database file and leaves DatabaseInitialized and any cached
		/// connections as they are.
		/// </summary>
		public static void Reset()
        {
            if (File.Exists(DatabasePath))
            {
                File.Delete(DatabasePath);
            }
        }

		/// <summary>
		/// Holds connections for reuse and also serves as the lock object shared with
		/// PooledSQLiteConnection.
		/// </summary>
		private static Queue<SQLiteConnection> _ConnectionPool = new Queue<SQLiteConnection>();
		
		/// <summary>
		/// Tries the queue under the lock; if it is empty, a new connection is opened outside the
		/// lock with the same 10-second busy timeout.
		/// </summary>
		public static SQLiteConnection Connect()
		{
			if (!DatabaseInitialized)
				throw new InvalidOperationException("Database not yet created!");
			SQLiteConnection result;
            lock (_ConnectionPool)
            {
                if (_ConnectionPool.Count > 0)
                {
                    result = _ConnectionPool.Dequeue();
                    return result;
                }
            }

            result = new PooledSQLiteConnection(DatabasePath) { BusyTimeout = TimeSpan.FromSeconds(10) };

            return result;            
		}
    }
}
