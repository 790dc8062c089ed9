/*
 * Stores objects through a SQLite connection, either writing each change at once or, between
 * BeginChanges and SaveChanges, queuing inserts, updates and deletes in three pending maps that
 * SaveChanges writes in one transaction. Reads by key or id look in the pending inserts, then
 * deletes, then updates, then an optional per-type LRU cache, and finally run a prepared query
 * kept per type. Row ids for new objects come from a static per-type counter shared by all
 * contexts, seeded from sqlite_sequence. After a commit, a static event flags the matching caches
 * of every other subscribed context as invalid, and each one clears its cache on its next lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using SQLite;
using Newtonsoft.Json;

namespace Core.Model
{

    public abstract class BaseStorageContext : IStorageContext, IDisposable
    {
        /// <summary>
        /// True from BeginChanges until SaveChanges ends; Insert, Update and DeleteObject use it to
        /// choose between queuing and writing straight to the connection.
        /// </summary>
        protected bool BatchUpdates = false;
        
        private readonly SQLiteConnection _DatabaseConnection;
        /// <summary>
        /// Dispose closes the connection only when this is true, so a shared connection outlives
        /// the context.
        /// </summary>
        private readonly bool _OwnsDatabaseConnection;


        /// <summary>
        /// Secondary-key fetch commands, built once per type by GetObjectByKey and reused; the
        /// query shape is fixed by whether the type had a quick index when it was first built.
        /// </summary>
        private readonly Dictionary<Type, PreparedSQLiteCommand> _TypeFetchStatements = new Dictionary<System.Type, PreparedSQLiteCommand>();
        private readonly Dictionary<Type, PreparedSQLiteCommand> _TypeLookupStatements = new Dictionary<System.Type, PreparedSQLiteCommand>();
        /// <summary>
        /// Only types registered through CreateTypeCache have a cache; lookups for any other type
        /// always query the database.
        /// </summary>
        private readonly Dictionary<Type, DatabaseTypeLRU> _TypeCaches = new Dictionary<Type, DatabaseTypeLRU>();
        
        private readonly DatabaseTypeMap _PendingInserts;
        private readonly DatabaseTypeMap _PendingUpdates;
        private readonly DatabaseTypeMap _PendingDeletes;

        // This is a cheap hack; we use a static last row id dictionary that survives across
        // all deletes, for all storage context. Generally good for flushing out races with threading, and
        // one day this should go away -- we should either always be unit-of-work, or have a one-time lock around
        // the entire DB context
        private static readonly Dictionary<Type, long> _LastRowIdForType = new Dictionary<Type, long>();

        private delegate void CacheInvalidationHandler(object sender, CacheInvalidationEventArgs e);
        private class CacheInvalidationEventArgs : EventArgs
        {
            public HashSet<Type> Types;
        }

        /// <summary>
        /// Static, so each context subscribes in its constructor and stays referenced by the event
        /// until Dispose removes the handler.
        /// </summary>
        private static event CacheInvalidationHandler InvalidateCaches;


        protected BaseStorageContext(SQLiteConnection conn, bool ownsDatabaseConnection)
        {
            _DatabaseConnection = conn;
            _OwnsDatabaseConnection = ownsDatabaseConnection;
            _PendingInserts = new DatabaseTypeMap(_DatabaseConnection);
            _PendingUpdates = new DatabaseTypeMap(_DatabaseConnection);
            _PendingDeletes = new DatabaseTypeMap(_DatabaseConnection);

            InvalidateCaches += OnCacheInvalidated;
        }

        public SQLiteConnection DatabaseConnection
        {
            get
            {
                return _DatabaseConnection;
            }
        }

        /// <summary>
        /// The primary key is set from the shared counter rather than left to SQLite, and
        /// InsertOrReplace then replaces any existing row that already has that id.
        /// </summary>
        public void InsertDirect(object o)
        {
            // Generate new row ID for the object
            var ty = o.GetType();
            var newid = NextRowIdForType(ty);
            var map = DatabaseConnection.GetMapping(ty);
            
            map.PK.SetValue(o, newid);
            DatabaseConnection.FillQuickIndex(o);
            DatabaseConnection.InsertOrReplace(o);
        }

        public void CreateTypeCache(Type type, int capacity)
        {
            // Calling this again for a type replaces its cache, dropping everything the old cache
            // held.
            _TypeCaches[type] = new DatabaseTypeLRU(_DatabaseConnection, capacity);
        }

        // Invalidate all the caches; and (moreso), dereference all the contained objects
        public void ClearCache()
        {
            foreach (var cache in _TypeCaches.Values)
            {
                cache.Clear();
            }
        }

        private void OnCacheInvalidated(object sender, CacheInvalidationEventArgs e)
        {
            // The committing context is the sender; its own caches already lost the changed
            // objects when the updates and deletes were queued.
            if (Object.ReferenceEquals(sender, this))
            {
                // Ignore; self-inflicted
                return;
            }

            foreach (var ty in e.Types)
            {
                DatabaseTypeLRU cache;
                if (_TypeCaches.TryGetValue(ty, out cache))
                {
                    // Only a flag is set here; the cache is cleared on the next GetObjectByKey or
                    // GetObjectById for that type.
                    cache.IsInvalid = true;
                }
            }
        }

        /// <summary>
        /// Deferred iterator: the pending map is read when the caller enumerates, not when this is
        /// called.
        /// </summary>
        public IEnumerable<T> InsertedObjects<T>()
        {
            foreach (var o in _PendingInserts.ListItems<T>())
            {
                yield return o;
            }
        }

        public IEnumerable<T> UpdatedObjects<T>()
        {
            foreach (var o in _PendingUpdates.ListItems<T>())
            {
                yield return o;
            }
        }
        public IEnumerable<T> DeletedObjects<T>()
        {
            foreach (var o in _PendingDeletes.ListItems<T>())
            {
                yield return o;
            }
        }

        public void BeginChanges()
        {
            // A nested BeginChanges terminates the process; the flag is cleared only by
            // SaveChanges, whether it commits, skips or fails.
            if (this.BatchUpdates)
            {
                Logger.WriteLine("Serious logic error, database will jam: {0}", Environment.StackTrace);
                PlatformUtils.Terminate();
                throw new InvalidProgramException("Recursive transactions not supported");
            }
            // Batch operations to the database to better support syncronization;
            // note that we don't make use of SQLites transactions here -- just 
            // batching operations ourselves

            // note that database still gets read-in; so if you make changes and then read them out, you
            // will see those changes
            this.BatchUpdates = true;
        }

        static int _DidCommits = 0, _SkipCommits = 0;
        public virtual void SaveChanges()
        {
            // With nothing queued, batch mode ends without touching the database or raising the
            // invalidation event.
            if (_PendingDeletes.Count == 0 && _PendingInserts.Count == 0 && _PendingUpdates.Count == 0)
            {
                _SkipCommits++;
                this.BatchUpdates = false;
                return;
            }

            _DidCommits++;

            var changedTypes = new HashSet<Type>();

            // A transaction is opened, and later committed or rolled back, only if none is already
            // open; otherwise the writes join the caller's transaction and committing it is the
            // caller's job.
            var tx = !DatabaseConnection.IsInTransaction;

            if (tx)
            {
                DatabaseConnection.BeginTransaction();
            }

            try
            {

            // Writes run as all deletes, then all inserts, then all updates.
            if (_PendingDeletes.Count > 0)
            {
                foreach (var o in _PendingDeletes)
                {
                    changedTypes.Add(o.GetType());
                    DatabaseConnection.Delete(o);
                }
            }
            if (_PendingInserts.Count > 0)
            {
                // Inserted objects do not add their type to changedTypes, so a commit made only of
                // inserts raises the event with an empty set.
                foreach (var o in _PendingInserts)
                {
                    DatabaseConnection.FillQuickIndex(o);
                    DatabaseConnection.InsertOrReplace(o);
                }
            }
            if (_PendingUpdates.Count > 0)
            {
                foreach (var o in _PendingUpdates)
                {
                    changedTypes.Add(o.GetType());
                    DatabaseConnection.FillQuickIndex(o);
                    DatabaseConnection.Update(o);
                }
            }
            }
            catch
            {
                // Rollback only undoes a transaction this method began; the flag is reset so
                // BeginChanges can be called again.
                if (tx)
                {
                    DatabaseConnection.Rollback();
                }
                this.BatchUpdates = false;
                throw;
            }
            finally
            {
                // Pending maps are cleared whether the writes failed or not, and before the
                // commit, so if Commit throws, the queued changes are gone from this context.
                _PendingDeletes.Clear();
                _PendingInserts.Clear();
                _PendingUpdates.Clear();
            }

            // The commit happens before the event, so other contexts are flagged only once the
            // writes are committed.
            if (tx)
            {
                DatabaseConnection.Commit();
            }

            // Bust other people's caches;
            InvalidateCaches(this, new CacheInvalidationEventArgs() { Types = changedTypes });

            this.BatchUpdates = false;
        }


        /// <summary>
        /// Outside batch mode this does nothing; inside it commits, empties this context's own
        /// caches and opens a new batch.
        /// </summary>
        public void FlushChanges()
        {
            if (this.BatchUpdates)
            {
                this.SaveChanges();
                this.ClearCache();
                this.BeginChanges();
            }
        }

        public void InsertObject(object thing, Type type = null)
        {
            if (type == null)
            {
                type = thing.GetType();
            }

            // The id is assigned at queue time so the object already has its primary key and
            // GetObjectById can find it among pending inserts before the commit.
            if (BatchUpdates)
            {
                // Generate new row ID for the object
                var newid = NextRowIdForType(type);

                var map = DatabaseConnection.GetMapping(type);
                map.PK.SetValue(thing, newid);
                
                _PendingInserts.AddObject(thing, type);
            }
            else
            {
                // The direct path takes the type from the object itself, so an explicit type
                // argument has no effect here.
                this.InsertDirect(thing);
            }
        }

        public void UpdateObject(object thing, Type type = null)
        {
            if (this.BatchUpdates)
            {
                if (type == null)
                {
                    type = thing.GetType();
                }

                // A queued insert writes the object's state as it is at commit, so no separate
                // update is needed.
                if (_PendingInserts.ContainsObject(thing, type))
                {
                    return;
                }

                _PendingUpdates.AddObject(thing, type);

                // Strictly speaking it should already be removed, since this means the object itself is changed
                DatabaseTypeLRU cache;
                if (_TypeCaches.TryGetValue(type, out cache))
                {
                    // Dropping the cached copy keeps a stale entry from being served once the
                    // pending update has been written and cleared.
                    _TypeCaches[type].RemoveObject(thing, type);
                }
            }
            else
            {
                DatabaseConnection.FillQuickIndex(thing);
                DatabaseConnection.Update(thing);
            }
        }

        public void DeleteObject(object thing, Type type = null)
        {
            if (this.BatchUpdates)
            {
                if (type == null)
                {
                    type = thing.GetType();
                }
                // Deleting an object that is still pending insert just cancels the insert, so
                // nothing reaches the database; a pending update becomes a pending delete.
                if (_PendingInserts.ContainsObject(thing, type))
                {
                    _PendingInserts.RemoveObject(thing, type);
                }
                else if (_PendingUpdates.ContainsObject(thing, type))
                {
                    _PendingUpdates.RemoveObject(thing, type);
                    _PendingDeletes.AddObject(thing, type);
                }
                else // not pending at all
                {
                    _PendingDeletes.AddObject(thing, type);
                }

                DatabaseTypeLRU cache;
                if (_TypeCaches.TryGetValue(type, out cache))
                {
                    _TypeCaches[type].RemoveObject(thing, type);
                }
            }
            else
            {
                // Like the direct update path, this ignores the type argument.
                DatabaseConnection.Delete(thing);
            }

        }

        // Force the row id to some specific value which will apply to the next row inserted
        public void ForceRowId(Type type, long id)
        {
            lock (_LastRowIdForType)
            {
                // Stores one less because NextRowIdForType pre-increments: ForceRowId(t, 100)
                // stores 99 and the next insert of t gets 100.
                _LastRowIdForType[type] = id - 1;
            }
        }

        private long NextRowIdForType(Type type)
        {
            var map = DatabaseConnection.GetMapping(type);
            lock (_LastRowIdForType)
            {
                if (_LastRowIdForType.ContainsKey(type))
                {
                    // Once a type has an entry, the database is never consulted again for it, so
                    // rows added through other connections are not seen by this counter.
                    return ++_LastRowIdForType[type];
                }
                else
                {
                    // This tells us the current highest row id; we use it to make sure we have generated
                    // a new unique row id
                    var newlastid = DatabaseConnection.ExecuteScalar<int>("SELECT seq FROM sqlite_sequence WHERE name=?", map.TableName);
                    // With seq 41 in sqlite_sequence, 42 is stored and returned, and the next call
                    // returns 43 from the dictionary.
                    ++newlastid;
                    _LastRowIdForType[type] = newlastid;
                    return newlastid;
                }
            }
        }

        /// <summary>
        /// A pending delete hides the row even if it still exists in the database, and a pending
        /// insert or update wins over both the cache and the database.
        /// </summary>
        public TObject GetObjectByKey<TObject>(object userKey) where TObject : new()
        {
            // See if we have an pending insert or update
            var obj = _PendingInserts.GetObjectForKey<TObject>(userKey);
            if (obj != null)
            {
                return obj;
            }

            obj = _PendingDeletes.GetObjectForKey<TObject>(userKey);
            if (obj != null)
            {
                // Object doesn't exist, really
                return default(TObject);
            }

            obj = _PendingUpdates.GetObjectForKey<TObject>(userKey);
            if (obj != null)
            {
                return obj;
            }

            var key = typeof(TObject);
            bool isKeyCached = false;
            DatabaseTypeLRU tcache;
            if (_TypeCaches.TryGetValue(key, out tcache))
            {
                isKeyCached = true;
                // An invalidated cache is emptied and reset here, and the lookup falls through to
                // the database.
                if (tcache.IsInvalid)
                {
                    tcache.IsInvalid = false;
                    tcache.Clear();
                }
                else
                {
                    var tobj = tcache.GetObjectForKey<TObject>(userKey);
                    if (tobj != null)
                    {
                        return tobj;
                    }
                }
            }


            var map = DatabaseConnection.GetMapping(key);

            if (map.SK == null)
            {
                throw new InvalidOperationException("No secondary key found on " + key);
            }

            PreparedSQLiteCommand find;
            if (_TypeFetchStatements.ContainsKey(key))
            {
                find = _TypeFetchStatements[key];
            }
            else
            {
                // The query shape depends on whether the type has a quick index, and the argument
                // binding below must match it: two parameters with a quick index, one without.
                if (map.SKQuickIndex != null)
                {
                    var skquery = String.Format("SELECT * FROM {0} WHERE {1}=? AND {2}=? LIMIT 1", map.TableName, map.SKQuickIndex.Name, map.SK.Name);
                    find = DatabaseConnection.CreatePreparedCommand(skquery);
                    _TypeFetchStatements[key] = find;
                }
                else
                {
                    var skquery = String.Format("SELECT * FROM {0} WHERE {1}=? LIMIT 1", map.TableName, map.SK.Name);
                    find = DatabaseConnection.CreatePreparedCommand(skquery);
                    _TypeFetchStatements[key] = find;
                }
            }

            if (map.SKQuickIndex != null)
            {
                // The hash of the key is bound to the quick-index column and the key itself to the
                // secondary-key column, so a row must match both.
                var hascode = CommonUtils.SafeHashCode(userKey);
                find.BindArguments(hascode, userKey);
            }
            else
            {
                find.BindArguments(userKey);
            }
            var val = find.ExecuteQuery<TObject>().FirstOrDefault();
            if (val != null)
            {
                // Only hits are cached, so a key with no row queries the database each time it is
                // requested.
                if (isKeyCached)
                {
                    _TypeCaches[key].PutObject(val);
                }
            }

            return val;
        }

        public TObject GetObjectById<TObject>(Int64 id)
        {
            // See if we have an pending insert or update
            var obj = _PendingInserts.GetObjectForId<TObject>(id);
            if (obj != null)
            {
                return obj;
            }

            obj = _PendingDeletes.GetObjectForId<TObject>(id);
            if (obj != null)
            {
                // The delete is still pending, so the row still in the database is not returned.
                Logger.WriteLine("Weird: trying to resurrect delete db entry by id");
                return default(TObject);
            }

            obj = _PendingUpdates.GetObjectForId<TObject>(id);
            if (obj != null)
            {
                return obj;
            }

            var key = typeof(TObject);
            bool isKeyCached = false;
            DatabaseTypeLRU tcache;
            if (_TypeCaches.TryGetValue(key, out tcache))
            {
                isKeyCached = true;
                if (tcache.IsInvalid)
                {
                    tcache.IsInvalid = false;
                    tcache.Clear();
                }
                else
                {
                    var tobj = tcache.GetObjectForId<TObject>(id);
                    if (tobj != null)
                    {
                        return tobj;
                    }
                }
            }

            PreparedSQLiteCommand find;
            if (_TypeLookupStatements.ContainsKey(key))
            {
                find = _TypeLookupStatements[key];
            }
            else
            {
                var map = DatabaseConnection.GetMapping(key);

                if (map.PK == null)
                {
                    throw new InvalidOperationException("No primary key found on " + key);
                }

                var pkname = map.PK.Name;

                var query = String.Format("SELECT * FROM {0} WHERE {1}=? LIMIT 1", map.TableName, pkname);
                find = DatabaseConnection.CreatePreparedCommand(query);
                _TypeLookupStatements[key] = find;
            }

            // The id is passed inside a one-element object array.
            find.BindArguments(new object[] { id });
            var val = find.ExecuteQuery<TObject>().FirstOrDefault();
            if (val != null)
            {
                if (isKeyCached)
                {
                    _TypeCaches[key].PutObject(val);
                }
            }

            return val;
        }


        public virtual void Dispose()
        {
            // Disposing the shared context throws before any command, connection or subscription
            // is released.
            if (App.Shared.IsSharedStorageContext(this))
            {
                throw new InvalidProgramException();
            }
            foreach (var v in _TypeFetchStatements)
            {
                v.Value.Dispose();
            }
            foreach (var v in _TypeLookupStatements)
            {
                v.Value.Dispose();
            }
            if (_OwnsDatabaseConnection)
            {
                _DatabaseConnection.Dispose();
            }

            // After this the context no longer receives invalidations from other contexts'
            // commits.
            InvalidateCaches -= OnCacheInvalidated;
        }
    }
}
