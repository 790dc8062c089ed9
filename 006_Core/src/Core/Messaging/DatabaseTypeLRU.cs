/*
 * Keeps a bounded cache of mapped objects in front of a DatabaseTypeMap. Each newly added object
 * is appended to a linked list, and once the count exceeds the capacity the oldest node is dropped
 * from both the list and the map. Lookups go straight to the map and never reorder the list, so
 * eviction follows insertion order, not recent use. Primary keys are read through the connection's
 * table mapping, so cached types must be mapped with a long primary key.
 */
using System;
using System.Collections.Generic;

using SQLite;

namespace Core.Messaging {
    class DatabaseTypeLRU {
        public volatile bool IsInvalid;

        private readonly int _Capacity;
        private readonly SQLiteConnection _DatabaseConnection;
        private readonly DatabaseTypeMap _Map;
        private readonly LinkedList<object> _Cache;

        /// <summary>
        /// A detached spare node filled on the next insert; after an eviction the removed first
        /// node is recycled into this slot instead of allocating.
        /// </summary>
        private LinkedListNode<object> _OpenNode;

        public DatabaseTypeLRU(SQLiteConnection conn, int capacity) {
            _Capacity = capacity;
            _DatabaseConnection = conn;
            _Map = new DatabaseTypeMap(conn);
            _Cache = new LinkedList<object>();
            _OpenNode = new LinkedListNode<object>(null);
        }

        public TObject GetObjectForId<TObject>(long id) {
            return _Map.GetObjectForId<TObject>(id);
        }

        public TObject GetObjectForKey<TObject>(object key) {
            return _Map.GetObjectForKey<TObject>(key);
        }

        public void PutObject<TObject>(TObject o) {
            PutObject(o, typeof(TObject));
        }

        public void PutObject(object o, Type type = null) {
            if (type == null)
                type = o.GetType();
            var mapping = _DatabaseConnection.GetMapping(type);
            var id = (long)mapping.PK.GetValue(o);
            // Only adds when no object with this id is cached for the type; if one exists, the
            // cached instance stays and the new one is not stored.
            if (_Map.GetObjectForId(id, type) == null) {
                _Map.AddObject(o);
                _OpenNode.Value = o;
                _Cache.AddLast(_OpenNode);
            }

            // Example with capacity 2: the third new object makes the count 3, so the
            // first-inserted object leaves the map and list and its node becomes the spare.
            if (_Cache.Count > _Capacity) {
                _OpenNode = _Cache.First;
                _Map.RemoveObject(_Cache.First.Value);
                _Cache.RemoveFirst();
                _OpenNode.Value = null;
            } else {
                // The previous spare may now be linked into the list, so a fresh one is allocated.
                _OpenNode = new LinkedListNode<object>(null);
            }
        }

        public void RemoveObject(object o, Type type = null) {
            if (type == null)
                type = o.GetType();
            var mapping = _DatabaseConnection.GetMapping(type);
            var id = (long)mapping.PK.GetValue(o);
            if (_Map.GetObjectForId(id, type) != null) {
                _Map.RemoveObject(o, type);
                // LinkedList.Find is a linear scan using the object's own equality.
                var node = _Cache.Find(o);
                if (node != null) {
                    _Cache.Remove(node);
                }
            }
        }

        public void Clear() {
            _Map.Clear();
            _Cache.Clear();
            _OpenNode = new LinkedListNode<object>(null);
        }
    }
}
