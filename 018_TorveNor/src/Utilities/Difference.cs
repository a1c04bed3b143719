/*
 * Pairs two values of type T with their integer indexes and a DifferenceType, fixed at
 * construction because every setter is private.
 */
namespace TorveNor.Utilities
{
    public sealed class Difference<T>
    {
        public T First { get; private set; }
        public int FirstIndex { get; private set; }
        public T Second { get; private set; }
        public int SecondIndex { get; private set; }
        public DifferenceType Type { get; private set; }

        /// <summary>
        /// Being internal, only code in this assembly can create instances; arguments are stored
        /// unchecked, so nulls and any int index pass through.
        /// </summary>
        internal Difference(T first, int firstIndex, T second, int secondIndex, DifferenceType type) {
            this.First = first;
            this.FirstIndex = firstIndex;
            this.Second = second;
            this.SecondIndex = secondIndex;
            this.Type = type;
        }
    }
}
