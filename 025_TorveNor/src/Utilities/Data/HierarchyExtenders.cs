using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Flattens trees whose branch nodes are of type T into the leaf items of type C, skipping
    /// nulls at every level.
    /// </summary>
    public static class HierarchyExtenders
    {
        /// <summary>
        /// Create a collection that is all of the "leaf" nodes in the hierarchy.
        /// In other words, resolve expansions until you only reach nodes that are
        /// of a specific type.
        /// </summary>
        /// <returns>A flat list of child objects</returns>
        public static IEnumerable<C> ExpandHierarchy<T, C>(this IEnumerable<C> list, Func<T, IEnumerable<C>> expander)
            where T : class
            where C : class
        {
            // Because these are iterators, the null checks and the expander check run only when
            // enumeration starts, not when the method is called.
            if (list == null)
                yield break;

            if (expander == null)
                throw new ArgumentNullException("expander");
            foreach (var item in list.Where(c => c != null))
            {
                // We don't just return these here, so that you can choose to
                // continue the hierarchy recursion at any step, without having
                // to check that the element isn't in the returned list

                if(item is T)
                    foreach (var expandedChild in (ExpandHierarchy<T, C>((T) (object) item, expander) ?? new C[] {}).Where(c => c != null))
                        yield return expandedChild;
                else
                    yield return item;
            }
        }

        /// <summary>
        /// Yields the root first when it is also a C, then every non-T leaf below it; a null result
        /// from expander counts as no children.
        /// </summary>
        public static IEnumerable<C> ExpandHierarchy<T, C>(this T root, Func<T, IEnumerable<C>> expander) 
            where T : class
            where C : class
        {
            if (root == null)
                yield break;

            if (expander == null)
                throw new ArgumentNullException("expander");
            if (root is C)
                yield return (C) (object) root;
            // There is no cycle check, so an expander that returns an ancestor recurses until the
            // stack overflows.
            var list = expander(root) ?? new C[] {};

            list = list.ExpandHierarchy<T, C>(expander) ?? new C[] {};

            foreach (var child in  list.Where(c => c != null))
            {
                yield return child;
            }
        }
    }
}
