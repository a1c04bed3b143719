using System.Collections;
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// A list that many threads may use at the same time: every member locks SyncRoot. Enumerating
    /// walks a copy taken when the enumeration starts, so the list may change meanwhile; callers
    /// that need the list itself to stay still lock SyncRoot around their work.
    /// </summary>
    public class SyncList<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly object syncRoot = new object();

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public int Count
        {
            get
            {
                lock (syncRoot)
                {
                    return items.Count;
                }
            }
        }

        public T this[int index]
        {
            get
            {
                lock (syncRoot)
                {
                    return items[index];
                }
            }
        }

        public void Add(T item)
        {
            lock (syncRoot)
            {
                items.Add(item);
            }
        }

        public bool Remove(T item)
        {
            lock (syncRoot)
            {
                return items.Remove(item);
            }
        }

        public void RemoveAt(int index)
        {
            lock (syncRoot)
            {
                items.RemoveAt(index);
            }
        }

        public bool Contains(T item)
        {
            lock (syncRoot)
            {
                return items.Contains(item);
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                items.Clear();
            }
        }

        public T[] ToArray()
        {
            lock (syncRoot)
            {
                return items.ToArray();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>) ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
