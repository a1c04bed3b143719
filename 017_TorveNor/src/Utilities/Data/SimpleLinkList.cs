/*
 * Singly linked list that appends at the end node and removes from the top node. It keeps top, end
 * and a running count, so Add and both first-removal methods do no scanning. Contains and Remove
 * by value walk the chain from top. Enumeration uses a nested enumerator that starts from the top
 * node captured when it was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Remove items from the top of the list
    /// Add items to the bottom of the list
    /// https://stackoverflow.com/questions/1262860/implement-c-sharp-lru-cache
    /// </summary>
    public class SimpleLinkList<T> : IEnumerable<T>
    {
        /// <summary>
        /// top and end are both null when the list is empty. When it holds one item, they point to
        /// the same node.
        /// </summary>
        SimpleLinkedListItem<T> top;
        SimpleLinkedListItem<T> end;
        int count;
        public IEnumerator<T> GetEnumerator()
        {
            return new SimpleListEnumerator(top);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Three cases: an empty list, a list with one node, and a longer list. In each case the
        /// new node becomes end.
        /// </summary>
        public void Add(T data)
        {
            if (top == null)
            {
                top = new SimpleLinkedListItem<T>(data);
                end = top;
            }
            else if (top.next == null)
            {
                top.next = new SimpleLinkedListItem<T>(data);
                end = top.next;
            }
            else
            {
                end.next = new SimpleLinkedListItem<T>(data);
                end = end.next;
            }
            count++;
        }
        public void Clear()
        {
            this.top = null;
            this.end = null;
            this.count = 0;
        }
        /// <summary>
        /// Walks the list and calls Equals on each stored item, passing the item being searched
        /// for.
        /// </summary>
        public bool Contains(T item)
        {
            foreach(T foundItem in this)
            {
                if(foundItem.Equals(item))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Removes only the first matching item. When the head matches, top moves forward, and end
        /// follows it if the head was also the last node.
        /// </summary>
        public bool Remove(T value)
        {
            if (top != null && top.currentValue.Equals(value))
            {
                SimpleLinkedListItem<T> temp = top;
                top = top.next;
                if (temp == end)
                {
                    end = top;
                }
                count--;
                return true;
            }
            else
            {
                SimpleLinkedListItem<T> current = top;
                bool returnBool = false;
                // The loop looks one node ahead so the predecessor can be relinked. Example: for
                // A,B,C, removing C stops at B, sets end to B and clears B.next.
                while (current != null)
                {
                    if (current.next == null)
                    {
                        break;
                    }
                    else
                    {
                        if (current.next.currentValue.Equals(value))
                        {
                            if (current.next == end)
                            {
                                end = current;
                            }
                            current.next = current.next.next;
                            count--;
                            returnBool = true;
                            break;
                        }
                    }
                    current = current.next;
                }

                return returnBool;
            }
        }

        /// <summary>
        /// Setting end to null only happens when the removed node was the single node, which leaves
        /// the list fully empty.
        /// </summary>
        public bool RemoveFirst()
        {
            if (top == null)
            {
                return false;
            }
            SimpleLinkedListItem<T> temp = top;
            count--;
            top = top.next;
            if (this.end == temp)
            {
                this.end = null;
            }
            return true;
        }

        /// <summary>
        /// Same as RemoveFirst, but also returns the removed value. On an empty list it returns
        /// false and sets value to default.
        /// </summary>
        public bool RemoveAndReturnFirst(out T value)
        {
            if (top == null)
            {
                value = default(T);
                return false;
            }
            SimpleLinkedListItem<T> temp = top;
            count--;
            value = top.currentValue;
            top = top.next;
            if (end == temp)
            {
                end = null;
            }
            return true;
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        private class SimpleLinkedListItem<T1>
        {
            internal SimpleLinkedListItem<T1> next;
            internal T1 currentValue;

            public SimpleLinkedListItem()
            {

            }
            public SimpleLinkedListItem(T1 currentValue)
            {
                this.currentValue = currentValue;
            }
        }

        /// <summary>
        /// current null means the enumerator sits before the first item. After the last item
        /// MoveNext returns false and current stays on the last node.
        /// </summary>
        private class SimpleListEnumerator : IEnumerator<T>
        {
            public T Current
            {
                get
                {
                    // Before the first MoveNext, Current returns default(T) instead of throwing.
                    if (current == null)
                    {
                        return default(T);
                    }
                    return current.currentValue;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            SimpleLinkedListItem<T> top;
            SimpleLinkedListItem<T> current;

            public SimpleListEnumerator(SimpleLinkedListItem<T> top)
            {
                this.top = top;
            }
            public bool MoveNext()
            {
                if (top == null)
                {
                    return false;
                }
                else if (current == null)
                {
                    current = top;
                    return true;
                }
                else if(current.next != null)
                {
                    current = current.next;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Sets current back to null, so the next MoveNext starts again from the captured top.
            /// </summary>
            public void Reset()
            {
                current = null;
            }

            public void Dispose()
            {
                current = null;
                top = null;
            }
        }
    }
}
