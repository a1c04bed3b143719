/*
 * Extension helpers for walking generator trees and context providers. GetPath climbs Parent links
 * to build a label path from the root. Navigate goes the other way, descending a category
 * generator's Children by label one element at a time, so a path from GetPath can be fed to
 * Navigate on the root. Descendants walks a generator tree breadth-first. EnumerateProperties
 * walks a provider's node tree breadth-first by path and returns each property with its full path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    public static class Extenders
    {
        /// <summary>
        /// Recursion stops at the top because calling this extension on a null Parent returns an
        /// empty array. Null or empty labels are left out, so an unlabelled root adds nothing.
        /// Example: root "" &gt; "General" &gt; "Name" gives {"General", "Name"}.
        /// </summary>
        public static string[] GetPath(this IGenerator generator)
        {
            if (generator == null)
                return new string[0];

            var path = new List<string>(generator.Parent.GetPath());

            if (!string.IsNullOrEmpty(generator.Label))
                path.Add(generator.Label);

            return path.ToArray();
        }

        public static IGenerator Navigate(this IGenerator root, string[] path, bool throwError)
        {
            return root.Navigate<IGenerator>(path, throwError);
        }

        /// <summary>
        /// Each call uses up path[0]. It picks the first child whose Label equals it, so with
        /// duplicate labels only the first can be reached, and then recurses with the rest of the
        /// path. With an empty path, the current generator is the result if it is a T. On each
        /// failure it either throws or returns null, depending on throwError.
        /// </summary>
        public static T Navigate<T>(this IGenerator root, string[] path, bool throwError) where T : class, IGenerator
        {
            if (root == null)
            {
                if (throwError)
                    throw new InvalidOperationException("Could not navigate to a null generator.");

                return default(T);
            }

            if (path == null || path.Length == 0)
            {
                if (root is T)
                    return root as T;

                if (throwError)
                    throw new InvalidCastException("Generator type mismatch.");

                return default(T);
            }

            if (!(root is ICategoryGenerator))
            {
                if (throwError)
                    throw new InvalidOperationException("You can only navigate in a category generator.");

                return default(T);
            }

            var child = ((root as ICategoryGenerator).Children ?? new IGenerator[0]).FirstOrDefault(g => g.Label == path[0]);
            if (child == null)
            {
                if (throwError)
                    throw new InvalidOperationException(String.Format("Generator not found for node: '{0}'.", path[0]));

                return default(T);
            }

            return child.Navigate<T>(path.Skip(1).ToArray(), throwError);
        }

        /// <summary>
        /// Walks up the Parent chain starting at the generator itself, so a generator counts as a
        /// child of itself.
        /// </summary>
        public static bool IsChildOf(this IGenerator generator, ICategoryGenerator root)
        {
            for (var it = generator; it != null; it = it.Parent)
            {
                if (it == root)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Lazy breadth-first walk. The root is yielded first if it is a T, then the children level
        /// by level. Only category generators are queued for further descent, and a null Children
        /// list is treated as empty.
        /// </summary>
        public static IEnumerable<T> Descendants<T>(this ICategoryGenerator root) where T : class, IGenerator
        {
            if (root == null)
                yield break;

            var queue = new Queue<ICategoryGenerator>();
            queue.Enqueue(root as ICategoryGenerator);
            if (root is T)
                yield return root as T;

            while (queue.Count > 0)
            {
                var parentGenerator = queue.Dequeue();
                var children = parentGenerator.Children ?? new IGenerator[0];

                for (var i = 0; i < children.Length; i++)
                {
                    var child = children[i];
                    if (child is T)
                        yield return child as T;

                    if (child is ICategoryGenerator)
                        queue.Enqueue(child as ICategoryGenerator);

                    child = null;
                }

                children = null;
                parentGenerator = null;
            }
        }

        /// <summary>
        /// The walk is breadth-first by path, and each child's path is its parent's path plus its
        /// Name. The filter only decides which properties are returned; category nodes are always
        /// descended into. Child nodes that are null or have a blank Name are skipped together with
        /// their subtrees.
        /// </summary>
        public static IEnumerable<Tuple<string[], ContextPropertyNode>> EnumerateProperties(this IContextProvider provider, Predicate<ContextPropertyNode> filter = null)
        {
            var queue = new Queue<string[]>();

            var rootNodes = provider.GetRootNodes();
            for (var i = 0; i < rootNodes.Length; i++)
            {
                ContextNode node = rootNodes[i];

                var path = new string[] { node.Name };
                if (node is ContextCategoryNode)
                    queue.Enqueue(path);
                else if (node is ContextPropertyNode && (filter == null || filter(node as ContextPropertyNode)))
                    yield return new Tuple<string[], ContextPropertyNode>(path, node as ContextPropertyNode);

                path = null;
                node = null;
            }

            rootNodes = null;

            while (queue.Count > 0)
            {
                var parentPath = queue.Dequeue();
                var childrenNodes = provider.GetChildrenNodes(parentPath);

                for (var i = 0; i < childrenNodes.Length; i++)
                {
                    var node = childrenNodes[i];
                    if (node == null || String.IsNullOrWhiteSpace(node.Name))
                        continue;

                    var path = parentPath.Concat(new string[] { node.Name }).ToArray();

                    if (node is ContextCategoryNode)
                        queue.Enqueue(path);
                    else if (node is ContextPropertyNode && (filter == null || filter(node as ContextPropertyNode)))
                        yield return new Tuple<string[], ContextPropertyNode>(path, node as ContextPropertyNode);

                    path = null;
                    node = null;
                }

                childrenNodes = null;
                parentPath = null;
            }
        }
    }
}
