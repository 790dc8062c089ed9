using System.Collections.Generic;
using System.Linq;

namespace Core {
    /// <summary>
    /// The DownloadList is a collection that provides a LIFO order for pending downloads, 
    /// while disallowing duplicate entries. It supports the following operations:
    /// 
    ///     InsertFirst: Add item at beginning only if no equal item exists
    ///     InsertLast: Add item to end only if no equal item exists
    ///     Remove: Remove specified item (if it exists)
    ///     Contains: Test for the presence of an existing item
    ///     Count: Number of items
    ///     First: Look at first item without removing
    ///     RemoveFirst: Remove first item and also return it
    /// 
    /// Usage note: Because byte arrays do not inherit sensible equality semantics from
    /// their base class, the internal dictionary is constructed with a ByteArrayComparer.
    /// 
    /// </summary>
    public class DownloadList {
        // The dictionary provides key-based lookup, while the linked list maintains
        // a record of the insert order in order to provide a LIFO or FIFO order.
        private readonly Dictionary<byte[], LinkedListNode<byte[]>> m_Dictionary;
        private readonly LinkedList<byte[]> m_LinkedList;

        public DownloadList() {
            m_Dictionary = new Dictionary<byte[], LinkedListNode<byte[]>>(new ByteArrayComparer());
            m_LinkedList = new LinkedList<byte[]>();
        }

        /// <summary>
        /// Returns false and leaves order unchanged if an equal hash is already queued, even one at
        /// the other end.
        /// </summary>
        public bool InsertFirst(byte[] item) {
            if (m_Dictionary.ContainsKey(item)) return false;
            var node = m_LinkedList.AddFirst(item);
            // Both structures are updated together so Count, Contains and Remove stay consistent
            // with the list order.
            m_Dictionary.Add(item, node);
            return true;
        }

        public bool InsertLast(byte[] item) {
            if (m_Dictionary.ContainsKey(item)) return false;
            var node = m_LinkedList.AddLast(item);
            m_Dictionary.Add(item, node);
            return true;
        }

        /// <summary>
        /// Lookup by content; the node reference lets the list unlink it in constant time.
        /// </summary>
        public bool Remove(byte[] item) {
            LinkedListNode<byte[]> node;
            bool found = m_Dictionary.TryGetValue(item, out node);
            if (!found) return false;
            m_Dictionary.Remove(item);
            m_LinkedList.Remove(node);
            return true;
        }

        /// <summary>
        /// Throws NullReferenceException when the list is empty; check Count first.
        /// </summary>
        public byte[] First {
            get {
                return m_LinkedList.First.Value;
            }
        }

        /// <summary>
        /// Same empty-list rule as First. The dictionary entry is removed with the list node so the
        /// hash can be inserted again.
        /// </summary>
        public byte[] RemoveFirst() {
            byte[] item = m_LinkedList.First.Value;
            m_Dictionary.Remove(item);
            m_LinkedList.RemoveFirst();
            return item;
        }

        public bool Contains(byte[] item) {
            return m_Dictionary.ContainsKey(item);
        }

        /// <summary>
        /// The dictionary and list always hold the same entries, so either count would serve.
        /// </summary>
        public int Count {
            get { return m_Dictionary.Count; }
        }
    }
}
