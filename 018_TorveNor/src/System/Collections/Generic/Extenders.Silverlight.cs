using System;
namespace System.Collections.Generic
{
    public static class MissingExtenders
    {
        /// <summary>
        /// Removes, in place, every item for which test returns true, keeping the order of the
        /// rest.
        /// </summary>
        public static void RemoveAll<T>(this List<T> list, Predicate<T> test)
        {
            // if the list is null or empty, or the test is null, skip over this operation
            if (list == null || (list != null && list.Count == 0) || test == null)
            {
                return;
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (test(list[i]))
                {
                    // The index steps back after a removal so the item that moves into slot i is
                    // tested too.
                    list.RemoveAt(i--);
                }
            }
        }
    }
}
