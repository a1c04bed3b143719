using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps.Email
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A new list holding the items of source followed by item; source is left unchanged.
        /// </summary>
        public static List<T> With<T>(this IEnumerable<T> source, T item)
        {
            List<T> result = new List<T>(source ?? new T[0]);
            result.Add(item);
            return result;
        }
    }
}
