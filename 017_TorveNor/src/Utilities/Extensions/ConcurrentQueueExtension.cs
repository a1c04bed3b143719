/*
 * Extension methods that reorder or drop items in a ConcurrentQueue by draining it and enqueuing
 * again. InsertAt rebuilds the same queue in place, while RemoveItem fills a new queue and empties
 * the source.
 */
using System.Collections.Concurrent;

namespace TorveNor.Utilities.Extensions
{
    public static class ConcurrentQueueExtension
    {
        public static void InsertAt<T>(this ConcurrentQueue<T> collection, T item, int position)
        {
            // A position at or past the count just appends, so position 5 on a 3-item queue
            // enqueues at the end.
            if (collection.Count <= position)
            {
                collection.Enqueue(item);
                return;
            }

            var items = collection.ToArray();
            while (collection.Count > 0)
            {
                collection.TryDequeue(out _);
            }

            var index = 0;
            foreach (var i in items)
            {
                // The new item goes before the element now at position, so position 0 on [a,b]
                // gives [x,a,b].
                if (index == position)
                {
                    collection.Enqueue(item);
                }
                collection.Enqueue(i);
                ++index;
            }
        }

        public static ConcurrentQueue<T> RemoveItem<T>(this ConcurrentQueue<T> collection,T item)
        {
            var newCollection = new ConcurrentQueue<T>();
            foreach (var i in collection)
            {
                // Each step over the enumerated items dequeues one element, so the source ends
                // empty and only items not equal to item reach the new queue.
                collection.TryDequeue(out var temp);
                if (!temp.Equals(item))
                {
                    newCollection.Enqueue(temp);
                }
            }

            return newCollection;
        }
    }
}
