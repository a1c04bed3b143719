using System;
using System.Collections;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// List that a flow builds up step by step; CreateListBuilder generates one subclass per item
    /// type. The changing members are virtual so keyed lists can keep their index in step.
    /// </summary>
    public class ListBuilder<T> : IList<T>
    {
        protected List<T> items = new List<T>();

        /// <summary>
        /// Adds the item only when an equal item is not already in the list, and returns the item
        /// that is in the list afterwards.
        /// </summary>
        public virtual T AddIfDoesNotExist(T item)
        {
            int index = items.IndexOf(item);
            if (index >= 0)
            {
                return items[index];
            }
            this.Add(item);
            return item;
        }

        public virtual void Add(T item)
        {
            items.Add(item);
        }

        public virtual void Clear()
        {
            items.Clear();
        }

        public virtual bool Remove(T item)
        {
            return items.Remove(item);
        }

        public virtual void Insert(int index, T item)
        {
            items.Insert(index, item);
        }

        public virtual void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public T[] ToArray()
        {
            return items.ToArray();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
