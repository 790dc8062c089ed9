using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Core.App;

namespace Core.Messaging
{
	/// <summary>
	/// Management for a single storage context, or connection to the
	/// shared settings or per-username storage.
	/// 
	/// Behaviors:
	/// 
	/// BeginChanges/SaveChanges allow you to provide hints
	/// that many changes are about to be made and that they will
	/// need to be committed atomically.  This does not take full
	/// advantage of the SQLite3 capabilities but should be a perf
	/// advantage.
	/// 
	/// Calling BeginChanges while already in a change is treated as
	/// a fatal logic error.
	/// </summary>
	public abstract class BaseStorageContext : IStorageContext, IDisposable
	{
		protected bool BatchUpdates;

		// we are writing to these database types and need to invalidate caches
		// when we receive notifications of stored changes from other contexts.
		private class CacheInvalidationEventArgs : EventArgs
		{
			public HashSet<Type> Types;
		}

		// Allows db change clients to register for events signaling the caches are invalid
		private delegate void CacheInvalidationHandler(object sender, CacheInvalidationEventArgs e);
		private static event CacheInvalidationHandler InvalidateCaches;

		private readonly SQLiteConnection _DatabaseConnection;
		private readonly bool _OwnsDatabaseConnection;
		private static int _SkipCommits = 0, _DidCommits = 0;

		private static readonly Dictionary<Type, int> _LastRowIdForType = new Dictionary<Type, int>();

		private readonly DatabaseTypeMap _PendingInserts;
		private readonly DatabaseTypeMap _PendingUpdates;
		private readonly DatabaseTypeMap _PendingDeletes;

		// we keep a list of statements we need to run to fetch from type caches
		// so they are prepared only once per type.
		private readonly Dictionary<Type, PreparedSQLiteCommand> _TypeFetchStatements = new Dictionary<Type, PreparedSQLiteCommand>();
		private readonly Dictionary<Type, PreparedSQLiteCommand> _TypeLookupStatements = new Dictionary<Type, PreparedSQLiteCommand>();

		// we will keep LRU caches for (type, userKey) pairs.  Each cache instance is a
		// least-recently used cache for objects indexed by userkey.

		// This allows us to retain objects before we look at the database.

		private readonly Dictionary<Type, DatabaseTypeLRU> _TypeCaches =
			new Dictionary<Type, DatabaseTypeLRU>();

		/// <summary>
		/// The connection is only disposed with this context when ownsDatabaseConnection is true.
		/// </summary>
		protected BaseStorageContext(SQLiteConnection conn, bool ownsDatabaseConnection)
		{
			_DatabaseConnection = conn;
			_OwnsDatabaseConnection = ownsDatabaseConnection;

			_PendingInserts = new DatabaseTypeMap(_DatabaseConnection);
			_PendingUpdates = new DatabaseTypeMap(_DatabaseConnection);
			_PendingDeletes = new DatabaseTypeMap(_DatabaseConnection);

			InvalidateCaches += OnCacheInvalidated;
		}

		public SQLiteConnection DatabaseConnection { get { return _DatabaseConnection; } }

		// for when you just want to insert objects and get their rowids, no other
		// checks should be done.
		public void InsertDirect(object o)
		{
			var type = o.GetType();
			var rowid = NextRowIdForType(type);
			var mapping = DatabaseConnection.GetMapping(type, CreateFlags.None);
			mapping.PK.SetValue(o, rowid);
			DatabaseConnection.InsertOrReplace(o);
		}

		public void CreateTypeCache(Type type, int capacity)
		{
			_TypeCaches[type] = new DatabaseTypeLRU(_DatabaseConnection, capacity);
		}

		public void ClearCache()
		{
			foreach (var dtl in _TypeCaches.Values)
			{
				dtl.Clear();
			}
		}

		/// <summary>
		/// A context never invalidates itself. Stale caches are only flagged here, and they are
		/// cleared lazily on the next lookup of that type.
		/// </summary>
		private void OnCacheInvalidated(object sender, CacheInvalidationEventArgs e)
		{
			if (object.ReferenceEquals(sender, this))
				return;

			foreach (var t in e.Types)
			{
				DatabaseTypeLRU dtl;
				if (_TypeCaches.TryGetValue(t, out dtl))
				{
					dtl.IsInvalid = true;
				}
			}
		}

		public IEnumerable<T> InsertedObjects<T>()
		{
			foreach (var o in _PendingInserts.ListItems<T>())
				yield return o;
		}

		public IEnumerable<T> UpdatedObjects<T>()
		{
			foreach (var o in _PendingUpdates.ListItems<T>())
				yield return o;
		}

		public IEnumerable<T> DeletedObjects<T>()
		{
			foreach (var o in _PendingDeletes.ListItems<T>())
				yield return o;
		}

		/// <summary>
		/// Nested batches are fatal: the process is terminated rather than allowed to continue with
		/// a jammed batch.
		/// </summary>
		public void BeginChanges()
		{
			if (BatchUpdates)
			{
				Logger.WriteLine("Serious logic error, database will jam");
				PlatformUtils.Terminate();
				throw new InvalidProgramException("Recursive transactions not supported");
			}
			BatchUpdates = true;
		}

			public virtual void SaveChanges()
		{
			// When nothing is pending, no transaction is opened and no invalidation is raised, but
			// the batch still ends.
			if (_PendingDeletes.Count == 0 &&
			    _PendingInserts.Count == 0 &&
			    _PendingUpdates.Count == 0)
			{
				_SkipCommits++;
				BatchUpdates = false; // we're done
				return;
			}

			_DidCommits++;
			var invalidatedTypes = new HashSet<Type>();

			// If the caller already holds a transaction on this connection, the work joins it and
			// the caller keeps control of the commit.
			bool needToCommit = !DatabaseConnection.IsInTransaction;
			if (needToCommit)
				DatabaseConnection.BeginTransaction(); // so we save on flushes, etc
			try
			{

			// Deletes run first, then inserts, then updates. Only deleted and updated types are
			// sent to other contexts, because inserts do not make any cached copy stale.
			foreach (var o in _PendingDeletes)
			{
				invalidatedTypes.Add(o.GetType());
				DatabaseConnection.Delete(o);
			}

			foreach (var o in _PendingInserts)
			{
				DatabaseConnection.InsertOrReplace(o);
			}

			foreach (var o in _PendingUpdates)
			{
				invalidatedTypes.Add(o.GetType());
				DatabaseConnection.Update(o);
			}

			if (needToCommit)
				DatabaseConnection.Commit();
			}
			catch
			{
				if (needToCommit)
					DatabaseConnection.Rollback();
				BatchUpdates = false;
				throw;
			}
			finally
			{
				_PendingDeletes.Clear();
				_PendingInserts.Clear();
				_PendingUpdates.Clear();
			}

			// Raised after the commit, so another context that reloads on the flag reads committed
			// rows. The sender skips its own notification.
			InvalidateCaches(this, new CacheInvalidationEventArgs { Types = invalidatedTypes });

			BatchUpdates = false;
		}

		/// <summary>
		/// Flush changes and notify fresh values.
		/// </summary>
		/// <remarks>
		/// This can be used when we want to call notice changes to things that are only
		/// cached in memory.
		/// </remarks>
		public void FlushChanges()
		{
			// Outside a batch this does nothing. Inside one it commits, empties every local cache
			// and opens a new batch.
			if (BatchUpdates == false)
				return;

			SaveChanges();
			ClearCache();
			BeginChanges();
		}

		/// <summary>
		/// The primary key is assigned right away even when the insert is batched, so the object
		/// can be found by id before it is saved.
		/// </summary>
		public void InsertObject(object thing, Type type = null)
		{
			if (type == null)
				type = thing.GetType();

			var rowid = NextRowIdForType(type);
			var mapping = DatabaseConnection.GetMapping(type, CreateFlags.None);
			mapping.PK.SetValue(thing, rowid);

			if (BatchUpdates)
			{
				_PendingInserts.AddObject(thing, type);
			}
			else
			{
				// The id is assigned a second time inside InsertDirect, so an unbatched insert
				// uses the next counter value and skips the one set just above.
				InsertDirect(thing);
			}
		}

		public void UpdateObject(object thing, Type type = null)
		{
			if (BatchUpdates)
			{
				if (type == null)
					type = thing.GetType();

				// An object that is still a pending insert is written whole at save time, so an
				// update for it adds nothing.
				if (_PendingInserts.ContainsObject(thing, type))
				{
					// do nothing, it's still just an insert
				}
				else
				{
					_PendingUpdates.AddObject(thing, type);
				}
			}
			else
			{
				DatabaseConnection.Update(thing);
				InvalidateCaches(this, new CacheInvalidationEventArgs { Types = new HashSet<Type> { type ?? thing.GetType() } });
			}
		}

		public void DeleteObject(object thing, Type type = null)
		{
			if (BatchUpdates)
			{
				if (type == null)
					type = thing.GetType();

				// Deleting a pending insert drops it completely, so no statement reaches the
				// database for it.
				if (_PendingInserts.ContainsObject(thing, type))
				{
					_PendingInserts.RemoveObject(thing, type); // it is gone as if it never existed
				}
				else if (_PendingUpdates.ContainsObject(thing, type))
				{
					// just an update, just do the delete
					_PendingUpdates.RemoveObject(thing, type);
					_PendingDeletes.AddObject(thing, type);
				}
				else
				{
					// no trace of it here, just do the delete
					_PendingDeletes.AddObject(thing, type);
				}

				// During a batch the object leaves this context's cache now. Outside a batch it
				// leaves the cache right after the delete.
				DatabaseTypeLRU dtl;
				if (_TypeCaches.TryGetValue(type, out dtl))
				{
					_TypeCaches[type].RemoveObject(thing, type);
				}
			}
			else
			{
				DatabaseConnection.Delete(thing);
				if (type == null)
					type = thing.GetType();
				DatabaseTypeLRU dtl;
				if (_TypeCaches.TryGetValue(type, out dtl))
					dtl.RemoveObject(thing, type);
				InvalidateCaches(this, new CacheInvalidationEventArgs { Types = new HashSet<Type> { type } });
			}
		}

		/// <summary>
		/// Ids come from a static per-type counter shared by every context, seeded once from
		/// sqlite_sequence. Later calls never reread the table, so rows inserted by other means are
		/// not seen. Example: seq is 41, the first call returns 42 and the next returns 43.
		/// </summary>
		private int NextRowIdForType(Type type)
		{
			var mapping = DatabaseConnection.GetMapping(type, CreateFlags.None);

			int rowid;
			// The counter dictionary is static and shared by all contexts, so reads and increments
			// must happen under this lock.
			lock (_LastRowIdForType)
			{
				if (_LastRowIdForType.ContainsKey(type))
				{
					rowid = _LastRowIdForType[type] = _LastRowIdForType[type] + 1;
				}
				else
				{
					rowid = DatabaseConnection.ExecuteScalar<int>(
						"SELECT seq FROM sqlite_sequence WHERE name=?", mapping.TableName);
					_LastRowIdForType[type] = ++rowid;
				}
			}
			return rowid;
		}

		/// <summary>
		/// Lookup order is pending inserts, then pending deletes (which return the default value),
		/// then pending updates, then the type cache, then the database. This way unsaved changes
		/// hide older stored rows.
		/// </summary>
		public TObject GetObjectByKey<TObject>(object userKey)
			where TObject : new()
		{
			TObject rv;
			rv = _PendingInserts.GetObjectForKey<TObject>(userKey);
			if (rv != null)
				return rv;

			rv = _PendingDeletes.GetObjectForKey<TObject>(userKey);
			if (rv != null)
				return default(TObject);

			rv = _PendingUpdates.GetObjectForKey<TObject>(userKey);
			if (rv != null)
				return rv;

			var type = typeof(TObject);
			bool cachedType = false;

			DatabaseTypeLRU dtl;
			if (_TypeCaches.TryGetValue(type, out dtl))
			{
				cachedType = true;
				// A flagged cache is emptied and skipped for this lookup. The database row read
				// below refills it.
				if (dtl.IsInvalid)
				{
					dtl.IsInvalid = false;
					dtl.Clear();
				}
				else
				{
					rv = dtl.GetObjectForKey<TObject>(userKey);
					if (rv != null)
						return rv;
				}
			}

			var mapping = DatabaseConnection.GetMapping(type, CreateFlags.None);
			if (mapping.SK == null)
				throw new InvalidOperationException("No secondary key found on " + type);

			PreparedSQLiteCommand fetchStatement;
			// Compile a statement that allows us to call this quickly in the future
			if (_TypeFetchStatements.ContainsKey(type))
			{
				fetchStatement = _TypeFetchStatements[type];
			}
			else if (mapping.SKQuickIndex != null)
			{
				// With a quick index, the stored hash of the key narrows the search before the
				// full key is compared. The hash is bound first to match the column order.
				var sql = String.Format("SELECT * FROM {0} WHERE {1}=? AND {2}=? LIMIT 1",
					mapping.TableName, mapping.SKQuickIndex.Name, mapping.SK.Name);
				fetchStatement = DatabaseConnection.CreatePreparedCommand(sql);
				_TypeFetchStatements[type] = fetchStatement;
			}
			else
			{
				var sql = String.Format("SELECT * FROM {0} WHERE {1}=? LIMIT 1",
					mapping.TableName, mapping.SK.Name);
				fetchStatement = DatabaseConnection.CreatePreparedCommand(sql);
				_TypeFetchStatements[type] = fetchStatement;
			}

			if (mapping.SKQuickIndex != null)
			{
				var hashCode = CommonUtils.SafeHashCode(userKey);
				fetchStatement.BindArguments(hashCode, userKey);
			}
			else
			{
				fetchStatement.BindArguments(userKey);
			}

			TObject rv2 = (TObject)fetchStatement.ExecuteQuery<TObject>().FirstOrDefault();

			if (rv2 != null)
			{
				// Only types registered through CreateTypeCache hold fetched rows. Misses and
				// other types are never cached.
				if (cachedType)
				{
					_TypeCaches[type].PutObject(rv2);
				}
			}

			return rv2;
		}

		public TObject GetObjectById<TObject>(long id)
		{
			TObject rv;
			rv = _PendingInserts.GetObjectForId<TObject>(id);
			if (rv != null)
				return rv;

			// A pending delete wins over the database, so a deleted row is not returned again
			// before the save.
			rv = _PendingDeletes.GetObjectForId<TObject>(id);
			if (rv != null)
			{
				Logger.WriteLine("Weird: trying to resurrect delete db entry by id");
				return default(TObject);
			}

			rv = _PendingUpdates.GetObjectForId<TObject>(id);
			if (rv != null)
				return rv;

			var type = typeof(TObject);
			bool cachedType = false;

			DatabaseTypeLRU dtl;
			if (_TypeCaches.TryGetValue(type, out dtl))
			{
				cachedType = true;
				if (dtl.IsInvalid)
				{
					dtl.IsInvalid = false;
					dtl.Clear();
				}
				else
				{
					rv = dtl.GetObjectForId<TObject>(id);
					if (rv != null)
						return rv;
				}
			}

			PreparedSQLiteCommand fetchStatement;
			// Compile a statement that allows us to call this quickly in the future
			if (_TypeLookupStatements.ContainsKey(type))
			{
				fetchStatement = _TypeLookupStatements[type];
			}
			else
			{
				var mapping = DatabaseConnection.GetMapping(type, CreateFlags.None);

				var pkColumn = mapping.PK;
				if (pkColumn == null)
					throw new InvalidOperationException("No primary key found on " + type);

				var pkName = pkColumn.Name;

				var sql = String.Format("SELECT * FROM {0} WHERE {1}=? LIMIT 1",
					mapping.TableName, pkName);
				fetchStatement = DatabaseConnection.CreatePreparedCommand(sql);
				_TypeLookupStatements[type] = fetchStatement;
			}
			fetchStatement.BindArguments(id);
			TObject rv2 = (TObject)fetchStatement.ExecuteQuery<TObject>().FirstOrDefault();
			if (rv2 != null)
			{
				if (cachedType)
				{
					_TypeCaches[type].PutObject(rv2);
				}
			}
			return rv2;
		}

		public virtual void Dispose()
		{
			// Disposing the shared context throws, so its statements and connection stay alive.
			if (Core.App.Shared.IsSharedStorageContext(this))
			{
				throw new InvalidProgramException();
			}

			foreach (var pch in _TypeFetchStatements)
				pch.Value.Dispose();
			foreach (var pch in _TypeLookupStatements)
				pch.Value.Dispose();
			if (_OwnsDatabaseConnection)
				_DatabaseConnection.Dispose();

			// Unsubscribing removes this instance from the static event; otherwise the event would
			// keep a reference to it.
			InvalidateCaches -= OnCacheInvalidated;
		}
	}
}
