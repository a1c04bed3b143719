/*
 * Records one change that ArrayUtilities.GetDifferences yields: the paired items, their positions
 * in each sequence and the kind of change, all set only by the constructor.
 */
using System;

namespace TorveNor.Utilities
{
    public sealed class Difference<T>
    {
        public T First { get; private set; }
        /// <summary>
        /// -1 when the item was added, with First left as default(T); SecondIndex is likewise -1
        /// when the item was removed.
        /// </summary>
        public Int32 FirstIndex { get; private set; }
        public T Second { get; private set; }
        public Int32 SecondIndex { get; private set; }
        public DifferenceType Type { get; private set; }

        internal Difference(T first, Int32 firstIndex, T second, Int32 secondIndex, DifferenceType type)
        {
            this.First = first;
            this.FirstIndex = firstIndex;
            this.Second = second;
            this.SecondIndex = secondIndex;
            this.Type = type;
        }
    }
}
