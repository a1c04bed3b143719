using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Forms
{
    #region Form Container Accessors

    /// <summary>
    /// Provides extenders for the IFormComponent interface.
    /// </summary>
    public static class FormComponentExtenders
    {
        /// <summary>
        /// Returns all children and self given the root component.
        /// </summary>
        /// <typeparam name="T">The type of component to look for.</typeparam>
        /// <param name="root">The component to look for.</param>
        /// <returns>The search results.</returns>
        public static IEnumerable<T> GetChildrenAndSelf<T>(this IFormComponent root)
        {
            // The root is yielded before its descendants. Nothing is yielded until the sequence is
            // enumerated.
            if (root is T)
                yield return (T)root;

            foreach (T child in GetChildren<T>(root))
                yield return child;
        }

        /// <summary>
        /// Returns all of the children given the root component.
        /// </summary>
        /// <typeparam name="T">The type of component to look for.</typeparam>
        /// <param name="root">The component to start looking from.</param>
        /// <returns>The search results.</returns>
        public static IEnumerable<T> GetChildren<T>(this IFormComponent root)
        {
            // A non-container root has no children, so the result is empty, even if the root
            // itself matches T.
            if (!(root is IFormContainer))
                yield break;

            // The walk is breadth-first using a queue: matches come out level by level, and deep
            // nesting does not deepen the call stack.
            Queue<IFormContainer> containers = new Queue<IFormContainer>();

            containers.Enqueue((IFormContainer)root);

            while (containers.Count > 0)
            {
                IFormContainer container = containers.Dequeue();

                // A container whose Children is null is treated as empty.
                foreach (IFormComponent child in container.Children ?? new IFormComponent[0])
                {
                    if (child is T)
                        yield return (T)child;
                    // A child is queued on the container check alone, so containers that don't
                    // match T are still searched.
                    if (child is IFormContainer)
                        containers.Enqueue((IFormContainer)child);
                }
            }
        }
    }

    #endregion
}
