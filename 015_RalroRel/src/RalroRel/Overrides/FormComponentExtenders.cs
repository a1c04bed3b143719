using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;

namespace RalroRel.Overrides
{
    public static class FormComponentExtenders
    {
        /// <summary>
        /// Gets all the children and this object if its type is that of the generic
        /// </summary>
        /// <typeparam name="T">Type to search for</typeparam>
        /// <returns>IEnumerable of type specified</returns>
        public static IEnumerable<T> GetChildrenAndSelf<T>(this IFormComponent root)
        {
            // The root comes first, followed by its descendants in breadth-first order.
            if (root is T)
                yield return (T)(object)root;
            foreach (var v in root.GetChildren<T>())
                yield return v;
        }

        /// <summary>
        /// Gets all the children
        /// </summary>
        /// <typeparam name="T">Type to search for</typeparam>
        /// <returns>IEnumerable of type specified</returns>
        public static IEnumerable<T> GetChildren<T>(this IFormComponent root)
        {
            // A non-container root has no children, so it yields nothing.
            if (!(root is IFormContainer))
                yield break;
            var containers = new Queue<IFormContainer>();
            containers.Enqueue((IFormContainer)(object)root);

            while (containers.Count > 0)
            {
                IFormContainer cont = containers.Dequeue();
                // A null Children list is treated as empty. Containers are still searched for
                // descendants even when they are not of type T themselves.
                foreach (IFormComponent component in cont.Children ?? new IFormComponent[0])
                {
                    if (component is T)
                        yield return (T)(object)component;
                    if (component is IFormContainer)
                        containers.Enqueue((IFormContainer)component);
                }
            }
        }
    }
}
