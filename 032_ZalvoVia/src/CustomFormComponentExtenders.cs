/*
 * Lazily yields those direct children of the root container that are of type T. A root that is not
 * an IFormContainer yields nothing, and null Children counts as empty. Only the root is ever
 * queued, so grandchildren are never visited.
 */
using System.Collections.Generic;
using NorbeTix.UI.Forms;


public static class CustomFormComponentExtenders
{
    public static IEnumerable<T> GetChildrenOneLevel<T>(this IFormComponent root) 
    {
        if (root is IFormContainer == false)
            yield break;

        var containers = new Queue<IFormContainer>();
        containers.Enqueue((IFormContainer) root);
        while (containers.Count > 0)
        {
            var container = containers.Dequeue();
            foreach (IFormComponent child in container.Children ?? new IFormComponent[] {})
            {
                if (child is T)
                    yield return (T) child;
            }
        }
    }
}
