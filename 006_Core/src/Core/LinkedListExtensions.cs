using System.Collections.Generic;
using System.Linq;

namespace Core
{
    /// <summary>
    /// Adding a run of items to either end of a linked list, keeping their order (the feed's
    /// posts, FeedContentViewModel).
    /// </summary>
    public static class LinkedListExtensions
    {
        public static void AppendRange<T>(this LinkedList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.AddLast(item);
        }

        public static void PrependRange<T>(this LinkedList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items.Reverse())
                list.AddFirst(item);
        }
    }
}
