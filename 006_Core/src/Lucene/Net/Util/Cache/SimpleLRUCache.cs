using System;
using System.Collections.Generic;
using Lucene.Net.Util;

namespace Lucene.Net.Util.Cache
{

    /// <summary>A LRU cache for using with Lucene filters, which are based on Java Object class:
    /// 1) Non final equals and hashCode methods
    /// 2) Mutable fields used in equals and hashCode
    /// 
    /// because of this the filter can not be hold by hard reference in cache because it will affect equlity contract:
    /// object can not be put to hash table and then changed so it can not be found by value
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public abstract class Cache<TKey, TValue> : IDisposable
    {
        public abstract void Put(TKey key, TValue value);
        public abstract TValue Get(object key);
        public abstract bool ContainsKey(object key);
        protected abstract void Dispose(bool disposing);

        public void Dispose()
        {
            Dispose(true);
        }
    }

    /// <summary>
    /// A bounded map kept in most-recently-used order. The head of _List is the newest entry, and
    /// the tail is evicted once more than _Capacity entries exist. All lookups use _Lookup, never
    /// the base Map.
    /// </summary>
    public class SimpleLruCache<TKey, TValue> : SimpleMapCache<TKey, TValue>
    {
        public delegate void OnItemEvicted(object sender, CacheEvictionEventArgs e);

        public event OnItemEvicted ItemEvicted;

        private readonly int _Capacity;
        private readonly LinkedList<ListValueEntry<TKey, TValue>> _List;
        private readonly Dictionary<TKey, LinkedListNode<ListValueEntry<TKey, TValue>>> _Lookup;
        /// <summary>
        /// The next new key fills this spare node. An evicted node becomes the new spare, so
        /// eviction allocates nothing.
        /// </summary>
        private LinkedListNode<ListValueEntry<TKey, TValue>> _OpenNode;

        public SimpleLruCache(int capacity)
        {
            _Capacity = capacity;
            _List = new LinkedList<ListValueEntry<TKey, TValue>>();
            // Sized at capacity + 1 because the lookup briefly holds one extra entry before the
            // eviction.
            _Lookup = new Dictionary<TKey, LinkedListNode<ListValueEntry<TKey, TValue>>>(capacity + 1);
            _OpenNode = new LinkedListNode<ListValueEntry<TKey, TValue>>(new ListValueEntry<TKey, TValue>(default(TKey), default(TValue)));
        }

        public SimpleLruCache(int capacity, IEqualityComparer<TKey> comparer)
        {
            _Capacity = capacity;
            _List = new LinkedList<ListValueEntry<TKey, TValue>>();
            _Lookup = new Dictionary<TKey, LinkedListNode<ListValueEntry<TKey, TValue>>>(capacity + 1, comparer);
            _OpenNode = new LinkedListNode<ListValueEntry<TKey, TValue>>(new ListValueEntry<TKey, TValue>(default(TKey), default(TValue)));
        }

        public void Clear()
        {
            // Every remaining entry is reported as evicted before the cache is emptied. Handler
            // exceptions are not caught here.
            var evtCopy = ItemEvicted;
            if (evtCopy != null)
            {
                foreach (var node in _List)
                {
                    evtCopy(this, new CacheEvictionEventArgs(node.ItemKey, node.ItemValue));
                }
            }
            _List.Clear();
            _Lookup.Clear();
            _OpenNode = new LinkedListNode<ListValueEntry<TKey, TValue>>(new ListValueEntry<TKey, TValue>(default(TKey), default(TValue)));
        }

        public override void Put(TKey key, TValue value)
        {
            LinkedListNode<ListValueEntry<TKey, TValue>> node;
            // We have had this key before.  It could already be evicted, but that's OK
            if (_Lookup.TryGetValue(key, out node))
            {
                // For an existing key, the value is replaced in place and the node moves to the
                // head. The count does not change, so nothing is evicted.
                node.Value.ItemValue = value;
                _List.Remove(node);
                _List.AddFirst(node);
            }
            else // New entry
            {
                // First entry
                _OpenNode.Value.ItemKey = key;
                _OpenNode.Value.ItemValue = value;

                _List.AddFirst(_OpenNode);
                _Lookup.Add(key, _OpenNode);

                // With capacity 2, the third distinct key makes Count 3 and evicts the tail entry.
                if (_List.Count > _Capacity) // We've used up our open node
                {
                    // The tail node is unlinked from both the list and the lookup and kept as the
                    // next spare.
                    _OpenNode = _List.Last;
                    _List.RemoveLast();
                    _Lookup.Remove(_OpenNode.Value.ItemKey);
                    // This has been evicted we will send an evict notice, but don't 
                    try
                    {
                        var evtCopy = ItemEvicted;
                        if (evtCopy != null)
                        {
                            // Handler exceptions are swallowed so a failing listener cannot abort
                            // the insertion. The spare keeps the evicted key and value until the
                            // next new key overwrites them.
                            evtCopy(this, new CacheEvictionEventArgs(_OpenNode.Value.ItemKey, _OpenNode.Value.ItemValue));
                        }
                    } 
                    catch (Exception)
                    {
                        
                    }
                }
                else // Add a new open node
                {
                    _OpenNode = new LinkedListNode<ListValueEntry<TKey, TValue>>(new ListValueEntry<TKey, TValue>(default(TKey), default(TValue)));
                }
            }
        }

        public override TValue Get(object key)
        {
            LinkedListNode<ListValueEntry<TKey, TValue>> node;
            // We have had this key before.  It could already be evicted, but that's OK
            if ((_Lookup.TryGetValue((TKey)key, out node)) == false) { return default(TValue); }

            // A hit moves the entry to the head, marking it most recently used.
            _List.Remove(node);
            _List.AddFirst(node);
            return node.Value.ItemValue;
        }

        /// <summary>
        /// remove entry from cache if exists.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>removed value of key</returns>
        public TValue Remove(TKey key)
        {
            LinkedListNode<ListValueEntry<TKey, TValue>> node;
            // We have this key, remove it
            if (_Lookup.TryGetValue(key, out node))
            {
                // An explicit removal also raises ItemEvicted, and handler exceptions are not
                // caught here.
                var value = node.Value.ItemValue;
                _List.Remove(node);
                _Lookup.Remove(key);

                var evtCopy = ItemEvicted;
                if (evtCopy != null)
                {
                    evtCopy(this, new CacheEvictionEventArgs(key, value));
                }

                return value;
            }
            return default(TValue);
        }

        public override bool ContainsKey(object key)
        {
            // This check never changes recency.
            return _Lookup.ContainsKey((TKey)key);
        }

        public class CacheEvictionEventArgs : EventArgs
        {
            private TKey _Key;

            public CacheEvictionEventArgs(TKey key, TValue value)
            {
                Key = key;
                Value = value;
            }

            private TKey Key { set { _Key = value; } }
            public TValue Value { get; private set; }
        }

        /// <summary>
        /// The pair is mutable so a reused node can have its key and value overwritten.
        /// </summary>
        private class ListValueEntry<TK, TV> where TK : TKey where TV : TValue
        {
            internal TK ItemKey;
            internal TV ItemValue;

            internal ListValueEntry(TK key, TV value)
            {
                ItemKey = key;
                ItemValue = value;
            }
        }
    }


    /// <summary>
    /// An unbounded cache over a plain Dictionary. Get throws KeyNotFoundException for a missing
    /// key, whereas SimpleLruCache returns the default value.
    /// </summary>
    public class SimpleMapCache<TKey, TValue> : Cache<TKey, TValue>
    {
        internal Dictionary<TKey, TValue> Map;

        public SimpleMapCache() : this(new Dictionary<TKey, TValue>())
        {
        }

        public SimpleMapCache(Dictionary<TKey, TValue> map)
        {
            Map = map;
        }

        public override TValue Get(object key)
        {
            return Map[(TKey)key];
        }

        public override void Put(TKey key, TValue value)
        {
            Map[key] = value;
        }

        public override bool ContainsKey(object key)
        {
            return Map.ContainsKey((TKey)key);
        }

        /// <summary>
        /// Nothing is held beyond the dictionary, so there is nothing to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
