// Replaces the C5 collections library's IntervalHeap<T> and IPriorityQueueHandle<T> (C5 is
// not served by any registry): a priority queue ordered by the given comparer, whose
// entries can be removed again through the handle that Add hands back. Only the members
// the project calls are here; the minimum end is all they use.
using System;
using System.Collections.Generic;

namespace C5
{
    public interface IPriorityQueueHandle<T>
    {
    }

    public class IntervalHeap<T>
    {
        sealed class Handle : IPriorityQueueHandle<T>
        {
            internal int Index = -1;
            internal T Item;
        }

        readonly IComparer<T> _Comparer;
        readonly List<Handle> _Heap = new List<Handle>();

        public IntervalHeap(IComparer<T> comparer)
        {
            if (comparer == null)
                throw new ArgumentNullException("comparer");
            _Comparer = comparer;
        }

        public int Count
        {
            get { return _Heap.Count; }
        }

        // Adds the item and sets handle to the handle that stands for it in the queue.
        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            var h = handle as Handle;
            if (h != null && h.Index >= 0)
                throw new InvalidOperationException("The handle is already in use in this queue");
            h = new Handle { Item = item, Index = _Heap.Count };
            _Heap.Add(h);
            SiftUp(h.Index);
            handle = h;
            return true;
        }

        public T FindMin()
        {
            if (_Heap.Count == 0)
                throw new InvalidOperationException("The queue is empty");
            return _Heap[0].Item;
        }

        public T DeleteMin()
        {
            if (_Heap.Count == 0)
                throw new InvalidOperationException("The queue is empty");
            return RemoveAt(0);
        }

        // Removes the entry the handle stands for and returns its item.
        public T Delete(IPriorityQueueHandle<T> handle)
        {
            var h = handle as Handle;
            if (h == null || h.Index < 0 || h.Index >= _Heap.Count || _Heap[h.Index] != h)
                throw new InvalidOperationException("The handle is not in this queue");
            return RemoveAt(h.Index);
        }

        T RemoveAt(int index)
        {
            var removed = _Heap[index];
            var last = _Heap.Count - 1;
            if (index != last)
            {
                Place(_Heap[last], index);
                _Heap.RemoveAt(last);
                if (!SiftUp(index))
                    SiftDown(index);
            }
            else
            {
                _Heap.RemoveAt(last);
            }
            removed.Index = -1;
            return removed.Item;
        }

        void Place(Handle h, int index)
        {
            _Heap[index] = h;
            h.Index = index;
        }

        bool SiftUp(int index)
        {
            var moved = false;
            var h = _Heap[index];
            while (index > 0)
            {
                var parent = (index - 1) / 2;
                if (_Comparer.Compare(h.Item, _Heap[parent].Item) >= 0)
                    break;
                Place(_Heap[parent], index);
                index = parent;
                moved = true;
            }
            Place(h, index);
            return moved;
        }

        void SiftDown(int index)
        {
            var h = _Heap[index];
            var count = _Heap.Count;
            while (true)
            {
                var child = 2 * index + 1;
                if (child >= count)
                    break;
                if (child + 1 < count && _Comparer.Compare(_Heap[child + 1].Item, _Heap[child].Item) < 0)
                    child++;
                if (_Comparer.Compare(_Heap[child].Item, h.Item) >= 0)
                    break;
                Place(_Heap[child], index);
                index = child;
            }
            Place(h, index);
        }
    }
}
