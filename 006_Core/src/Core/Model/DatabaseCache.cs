/*
 * Keeps in-memory copies of SQLite row objects, grouped by CLR type and looked up by primary key
 * id or by secondary key. DatabaseTypeMap holds the two lookups and reads each object's keys
 * through the connection's table mapping. DatabaseKeyComparator lets byte-array keys match by
 * content. DatabaseTypeLRU wraps one map with a linked list that caps how many objects stay
 * cached. None of the shown members take locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Core.Model
{
    /// <summary>
    /// Every added object goes into _IdLookup, but it goes into _KeyLookup only when its secondary
    /// key is non-null.
    /// </summary>
    internal class DatabaseTypeMap : IEnumerable
    {
        private readonly SQLiteConnection _DatabaseConnection;
        private readonly DatabaseKeyComparator _DatabaseKeyComparator = new DatabaseKeyComparator();
        private readonly Dictionary<Type, Dictionary<long, object>> _IdLookup = new Dictionary<Type, Dictionary<long, object>>();
        /// <summary>
        /// Inner key dictionaries are created with _DatabaseKeyComparator, so byte-array keys match
        /// by content rather than by reference.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<object, object>> _KeyLookup = new Dictionary<Type, Dictionary<object, object>>();


        public DatabaseTypeMap(SQLiteConnection conn)
        {
            _DatabaseConnection = conn;
        }

        /// <summary>
        /// Counts id entries across all types, so an object cached without a secondary key still
        /// counts.
        /// </summary>
        public int Count { get { return _IdLookup.Values.Sum(d => d.Count); } }

        /// <summary>
        /// Returns default(TObject), which is null for reference types, when the type has no key
        /// dictionary or the key is absent; keys are compared with DatabaseKeyComparator.
        /// </summary>
        public TObject GetObjectForKey<TObject>(object key)
        {
            var type = typeof(TObject);
            if (_KeyLookup.ContainsKey(type) && (_KeyLookup[type].ContainsKey(key)))
            {
                return (TObject)_KeyLookup[type][key];
            }
            return default(TObject);
        }

        public TObject GetObjectForId<TObject>(long id)
        {
            var type = typeof(TObject);
            if (_IdLookup.ContainsKey(type) && (_IdLookup[type].ContainsKey(id)))
            {
                return (TObject)_IdLookup[type][id];
            }
            return default(TObject);
        }

        /// <summary>
        /// This non-generic form is the one DatabaseTypeLRU uses. On a miss it returns a fresh
        /// default instance for value types, so an int type yields 0 rather than null.
        /// </summary>
        public Object GetObjectForId(long id, Type type)
        {
            if (_IdLookup.ContainsKey(type) && (_IdLookup[type].ContainsKey(id)))
            {
                return _IdLookup[type][id];
            }
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>
        /// The primary key must be stored as a long, because the boxed value is unboxed straight to
        /// long and any other type throws InvalidCastException. Adding an object whose id is
        /// already cached replaces the earlier object in the id lookup.
        /// </summary>
        public void AddObject(Object thing, Type type = null)
        {
            if (type == null) { type = thing.GetType(); }
            var mapping = _DatabaseConnection.GetMapping(type);
            long id = (long)mapping.PK.GetValue(thing);
            Object key = mapping.SK == null ? null : mapping.SK.GetValue(thing);
            // A null for a secondary key is only allowed if the secondary key allows nulls.
            if (mapping.SK != null && (!mapping.SK.IsNullable && key == null)) { throw new NullReferenceException("Key cannot be null for type " + type); }
            // Initialize if needed
            if (!_IdLookup.ContainsKey(type)) { _IdLookup[type] = new Dictionary<long, object>(); }
            // Remove old item if necessary
            if (_IdLookup[type].ContainsKey(id)) { _IdLookup[type].Remove(id); }
            // And save new item.
            _IdLookup[type][id] = thing;
            // A null key that passes the nullable check is cached by id only, so GetObjectForKey
            // cannot find that object.
            if (key != null)
            {
                // Initialize if needed
                if (!_KeyLookup.ContainsKey(type)) { _KeyLookup[type] = new Dictionary<object, object>(_DatabaseKeyComparator); }
                // Remove old item if necessary
                if (_KeyLookup[type].ContainsKey(key)) { _KeyLookup[type].Remove(key); }
                // And save item.
                _KeyLookup[type][key] = thing;
            }
        }

        /// <summary>
        /// Keys are re-read from the object passed in, so entries are matched by its current id and
        /// secondary key. A missing type or entry is ignored.
        /// </summary>
        public void RemoveObject(Object thing, Type type = null)
        {
            if (type == null) { type = thing.GetType(); }
            var mapping = _DatabaseConnection.GetMapping(type);
            long id = (long)mapping.PK.GetValue(thing);
            var key = mapping.SK == null ? null : mapping.SK.GetValue(thing);
            // Remove old item if necessary
            if (_IdLookup.ContainsKey(type) && _IdLookup[type].ContainsKey(id)) { _IdLookup[type].Remove(id); }
            if (key != null && _KeyLookup.ContainsKey(type) && _KeyLookup[type].ContainsKey(key)) { _KeyLookup[type].Remove(key); }
        }

        /// <summary>
        /// Checks only the id lookup, so an object counts as contained if any cached object of that
        /// type shares its primary key.
        /// </summary>
        public bool ContainsObject(Object thing, Type type = null)
        {
            if (type == null) { type = thing.GetType(); }
            if (!_IdLookup.ContainsKey(type)) { return false; }
            var mapping = _DatabaseConnection.GetMapping(type);
            long id = (long)mapping.PK.GetValue(thing);
            return _IdLookup[type].ContainsKey(id);
        }

        /// <summary>
        /// Yields each cached object once per id entry, grouped by type in dictionary order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (var collection in _IdLookup)
            {
                foreach (var thing in collection.Value.Values) { yield return thing; }
            }
        }

        /// <summary>
        /// Yields nothing when the type was never added. Objects match only the exact type they
        /// were cached under, not a base type.
        /// </summary>
        public IEnumerable<T> ListItems<T>()
        {
            Dictionary<long, object> items;
            _IdLookup.TryGetValue(typeof(T), out items);
            if (items != null)
            {
                foreach (var item in items.Values)
                {
                    yield return (T)item;
                }
            }
        }

        public void Clear()
        {
            _IdLookup.Clear();
            _KeyLookup.Clear();
        }
    }

    /// <summary>
    /// Two nulls are equal, and null never equals non-null. Values of different runtime types never
    /// match, so a boxed int and a boxed long holding the same number are different keys.
    /// </summary>
    internal class DatabaseKeyComparator : IEqualityComparer<Object>
    {
        public bool Equals(Object left, Object right)
        {
            if (left == null || right == null) { return left == right; }
            if (left.GetType() != right.GetType()) { return false; }
            if (left is Byte[]) { return CommonUtils.ByteArraysEqual((Byte[])left, (Byte[])right); }
            return left.Equals(right);
        }

        public int GetHashCode(Object key)
        {
            return CommonUtils.SafeHashCode(key);
        }
    }

    /// <summary>
    /// Caps a DatabaseTypeMap at _Capacity objects by tracking insertion order in _Cache, oldest
    /// first. Lookups do not reorder _Cache, and putting an id that is already cached keeps its
    /// place, so the object evicted is the one added earliest.
    /// </summary>
    internal class DatabaseTypeLRU
    {
        public volatile bool IsInvalid;
        private readonly int _Capacity;
        private readonly SQLiteConnection _DatabaseConnection;
        private readonly DatabaseTypeMap _Map;
        private readonly LinkedList<Object> _Cache;
        /// <summary>
        /// A spare node that the next new PutObject fills. After an eviction, the evicted node is
        /// reused here instead of allocating another.
        /// </summary>
        private LinkedListNode<Object> _OpenNode;

        public DatabaseTypeLRU(SQLiteConnection conn, int capacity)
        {
            _Capacity = capacity;
            _DatabaseConnection = conn;
            _Map = new DatabaseTypeMap(conn);
            _Cache = new LinkedList<Object>();
            _OpenNode = new LinkedListNode<Object>(null);
        }

        public TObject GetObjectForId<TObject>(long id)
        {
            return _Map.GetObjectForId<TObject>(id);
        }

        public TObject GetObjectForKey<TObject>(Object key)
        {
            return _Map.GetObjectForKey<TObject>(key);
        }

        public void PutObject<TObject>(TObject o)
        {
            PutObject(o, typeof(TObject));
        }

        /// <summary>
        /// Only objects whose id is not yet cached under this type are added to the map and
        /// appended at the end. If the list then exceeds capacity, the first node is evicted and
        /// becomes the open node; for example, with capacity 2, putting A, B and C evicts A.
        /// Otherwise a fresh open node is allocated.
        /// </summary>
        public void PutObject(Object o, Type type = null)
        {
            if (type == null) { type = o.GetType(); }
            var mapping = _DatabaseConnection.GetMapping(type);
            long id = (long)mapping.PK.GetValue(o);
            if (_Map.GetObjectForId(id, type) == null)
            {
                _Map.AddObject(o);
                _OpenNode.Value = o;
                _Cache.AddLast(_OpenNode);
            }
            if (_Cache.Count > _Capacity)
            {
                _OpenNode = _Cache.First;
                _Map.RemoveObject(_Cache.First.Value);
                _Cache.RemoveFirst();
                _OpenNode.Value = null;
            }
            else
            {
                _OpenNode = new LinkedListNode<Object>(null);
            }
        }

        /// <summary>
        /// Does nothing unless the id is cached. The list node is found by a linear Find over
        /// _Cache, which compares using the object's Equals.
        /// </summary>
        public void RemoveObject(Object o, Type type = null)
        {
            if (type == null) { type = o.GetType(); }
            var mapping = _DatabaseConnection.GetMapping(type);
            long id = (long)mapping.PK.GetValue(o);
            if (_Map.GetObjectForId(id, type) != null)
            {
                _Map.RemoveObject(o, type);
                var node = _Cache.Find(o);
                if (node != null)
                {
                    _Cache.Remove(node);
                }
            }
        }

        public void Clear()
        {
            _Map.Clear();
            _Cache.Clear();
            _OpenNode = new LinkedListNode<object>(null);
        }
    }
}
