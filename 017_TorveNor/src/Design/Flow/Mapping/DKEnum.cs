using System.Collections;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Forward-only enumerator over a DataList. It starts before the first item and is positioned
    /// on it by MoveNext.
    /// </summary>
    internal class DKEnum : IEnumerator<KeyValuePairDataStructure>
    {
        private DataList dataList;
        private int index = -1;
        public DKEnum(DataList dataList)
        {
            this.dataList = dataList;
        }
        public void Dispose()
        {
            // After Dispose, MoveNext would fail because the list reference is cleared.
            this.dataList = null;
        }

        #region IEnumerator interface
        /// <summary>
        /// Moves to the next item in the collection, or returns false if end of collection is reached.
        /// </summary>
        /// <returns>True/false the next item was moved to or not</returns>
        public bool MoveNext()
        {
            // After the end, the index keeps growing, so every later call also returns false.
            index++;
            if (index < dataList.Count)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reset the index to -1, resetting the enumerator so we can enumerate the collection again.
        /// </summary>
        public void Reset()
        {
            index = -1;
        }

        /// <summary>
        /// Get the value of the element the enumerator is currently pointed to.
        /// </summary>
        public KeyValuePairDataStructure Current
        {
            get
            {
                // Valid only after MoveNext has returned true. Before that, the index is -1.
                return dataList[index];
            }
        }

        /// <summary>
        /// Non-generic version of get Current just because we have to define this
        /// via the non-generic base class too, which uses object.  We are not going to
        /// really use it.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }
        #endregion //IEnumerator
    }
}
