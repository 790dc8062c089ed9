// Replaces the C5 collections library's HashedLinkedList<T> (C5 is not served by any
// registry): a linked list that holds each item once, with lookups by the given equality
// comparer in constant time. Only the members the project calls are here.
using System;
using System.Collections.Generic;

namespace C5
{
    public class HashedLinkedList<T>
    {
        readonly LinkedList<T> _List = new LinkedList<T>();
        readonly Dictionary<T, LinkedListNode<T>> _Nodes;

        public HashedLinkedList(IEqualityComparer<T> itemequalityComparer)
        {
            _Nodes = new Dictionary<T, LinkedListNode<T>>(itemequalityComparer);
        }

        public int Count
        {
            get { return _List.Count; }
        }

        public T First
        {
            get
            {
                if (_List.Count == 0)
                    throw new InvalidOperationException("The list is empty");
                return _List.First.Value;
            }
        }

        public bool Contains(T item)
        {
            return _Nodes.ContainsKey(item);
        }

        // Appends the item unless the list already holds it; answers whether it was added.
        public bool Add(T item)
        {
            if (_Nodes.ContainsKey(item))
                return false;
            _Nodes.Add(item, _List.AddLast(item));
            return true;
        }

        public void InsertFirst(T item)
        {
            if (_Nodes.ContainsKey(item))
                throw new InvalidOperationException("The item is already in the list");
            _Nodes.Add(item, _List.AddFirst(item));
        }

        public void InsertLast(T item)
        {
            if (_Nodes.ContainsKey(item))
                throw new InvalidOperationException("The item is already in the list");
            _Nodes.Add(item, _List.AddLast(item));
        }

        public T RemoveFirst()
        {
            if (_List.Count == 0)
                throw new InvalidOperationException("The list is empty");
            var node = _List.First;
            _List.RemoveFirst();
            _Nodes.Remove(node.Value);
            return node.Value;
        }

        public bool Remove(T item)
        {
            LinkedListNode<T> node;
            if (!_Nodes.TryGetValue(item, out node))
                return false;
            _List.Remove(node);
            _Nodes.Remove(item);
            return true;
        }
    }
}
