/*
 * Holds objects in memory per CLR type, indexed both by long primary key and, when the type's
 * mapping has one, by secondary key value. Add and remove read both keys through the connection's
 * TableMapping, so each stored type must be mapped. Secondary-key dictionaries use
 * DatabaseKeyComparator so byte-array keys match by content. DatabaseTypeLRU builds on this map
 * for its storage and lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SQLite;

namespace Core.Messaging {
    class DatabaseTypeMap : IEnumerable {
        /// <summary>
        /// Per type, primary key to object; every stored object appears here.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<long, object>> _IdLookup = new Dictionary<Type, Dictionary<long, object>>();
        /// <summary>
        /// Per type, secondary key value to object; only objects whose secondary key is non-null
        /// appear here.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<object, object>> _KeyLookup = new Dictionary<Type, Dictionary<object, object>>();
        private readonly DatabaseKeyComparator _DatabaseKeyComparator = new DatabaseKeyComparator();
        private readonly SQLiteConnection _DatabaseConnection;

        public DatabaseTypeMap(SQLiteConnection conn) {
            _DatabaseConnection = conn;
        }

        public int Count {
            get {
                // Counts only the id dictionaries, so objects without a secondary key are still
                // counted.
                return _IdLookup.Values.Sum(d => d.Count);
            }
        }

        /// <summary>
        /// Because of the comparator, a newly built byte array with the same contents finds the
        /// object; a miss returns default(TObject).
        /// </summary>
        public TObject GetObjectForKey<TObject>(object key) {
            var type = typeof(TObject);
            if (_KeyLookup.ContainsKey(type) && _KeyLookup[type].ContainsKey(key)) {
                return (TObject)_KeyLookup[type][key];
            }
            return default(TObject);
        }

        public TObject GetObjectForId<TObject>(long id) {
            var type = typeof(TObject);
            if (_IdLookup.ContainsKey(type) && _IdLookup[type].ContainsKey(id)) {
                return (TObject)_IdLookup[type][id];
            }
            return default(TObject);
        }

        /// <summary>
        /// Unlike the generic form, a miss on a value type returns a new default instance rather
        /// than null.
        /// </summary>
        public object GetObjectForId(long id, Type type) {
            if (_IdLookup.ContainsKey(type) && _IdLookup[type].ContainsKey(id)) {
                return _IdLookup[type][id];
            }
            if(type.IsValueType) {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        public void AddObject(object thing, Type type = null) {
            if (type == null)
                type = thing.GetType();
            TableMapping mapping = _DatabaseConnection.GetMapping(type);
            var id = (long) mapping.PK.GetValue(thing);
            // The secondary key is null when the type's mapping has none or the value itself is
            // null; then only the id index is updated.
            var key = (mapping.SK == null) ? null : mapping.SK.GetValue(thing);
            
            if (!_IdLookup.ContainsKey(type)) {
                _IdLookup[type] = new Dictionary<long, object>();
            }
            // A second add with the same id replaces the stored object.
            if(_IdLookup[type].ContainsKey(id)) {
                _IdLookup[type].Remove(id);
            }
            _IdLookup[type][id] = thing;

            if (key != null) {
                if (!_KeyLookup.ContainsKey(type)) {
                    _KeyLookup[type] = new Dictionary<object, object>(_DatabaseKeyComparator);
                }
                // Removing before setting makes the dictionary keep the new key instance; a plain
                // indexer set on an existing key would keep the old, equal key object.
                if (_KeyLookup[type].ContainsKey(key)) {
                    _KeyLookup[type].Remove(key);
                }
                _KeyLookup[type][key] = thing;
            }
        }

        public void RemoveObject(object thing, Type type = null) {
            if (type == null)
                type = thing.GetType();
            TableMapping mapping = _DatabaseConnection.GetMapping(type);
            var id = (long) mapping.PK.GetValue(thing);
            // The key entry removed is the one for the secondary-key value the object holds now;
            // an entry under an earlier value stays.
            var key = (mapping.SK == null) ? null : mapping.SK.GetValue(thing);

            if (_IdLookup.ContainsKey(type) && _IdLookup[type].ContainsKey(id)) {
                _IdLookup[type].Remove(id);
            }

            if (key != null && _KeyLookup.ContainsKey(type) && _KeyLookup[type].ContainsKey(key)) {
                _KeyLookup[type].Remove(key);
            }
        }

        /// <summary>
        /// Membership is judged by primary key only, so a different instance with the same id
        /// counts as contained.
        /// </summary>
        public bool ContainsObject(object thing, Type type = null) {
            if (type == null)
                type = thing.GetType();

            if(!_IdLookup.ContainsKey(type)) {
                return false;
            }

            TableMapping mapping = _DatabaseConnection.GetMapping(type);
            var id = (long)mapping.PK.GetValue(thing);            

            return _IdLookup[type].ContainsKey(id);
        }

        /// <summary>
        /// Yields every stored object across all types, in dictionary order.
        /// </summary>
        public IEnumerator GetEnumerator() {
            foreach (var entry in _IdLookup) {
                foreach (var val in entry.Value.Values) {
                    yield return val;
                }
            }
        }

        /// <summary>
        /// Matches the exact type key only, so objects stored under a derived type are not returned
        /// for T.
        /// </summary>
        public IEnumerable<T> ListItems<T>() {
            Dictionary<long, object> items;            
            _IdLookup.TryGetValue(typeof(T), out items);
            if (items != null) {
                foreach (var item in items.Values) {
                    yield return (T)item;
                }
            }
        }

        public void Clear() {
            _IdLookup.Clear();
            _KeyLookup.Clear();
        }
    }

    /// <summary>
    /// Equality for secondary keys: byte arrays by content, everything else by the key's own
    /// Equals.
    /// </summary>
    class DatabaseKeyComparator : IEqualityComparer<object> {
        public DatabaseKeyComparator() {
        }

        public bool Equals(object left, object right) {
            // Null equals only null.
            if(left == null || right == null) {
                return left == right;
            }
            // Differing runtime types never match, e.g. a boxed long 5 and a boxed int 5.
            if (left.GetType() != right.GetType()) {
                return false;
            }
            if (left is byte[]) {
                return CommonUtils.ByteArraysEqual((byte[])left, (byte[])right);
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Hashing is left to CommonUtils.SafeHashCode, which must give equal hashes for
        /// equal-content byte arrays or lookups by a new array would miss.
        /// </summary>
        public int GetHashCode(object key) {
            return CommonUtils.SafeHashCode(key);
        }
    }
}
