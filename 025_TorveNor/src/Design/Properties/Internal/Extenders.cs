using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Data.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Helpers for walking and searching a generator tree by label paths, and for listing the
    /// property nodes of a context provider.
    /// </summary>
    public static class Extenders
    {
        /// <summary>
        /// Get a flatten list of node labels from the root.
        /// </summary>
        /// <param name="generator">The node for which to retrieve the path.</param>
        /// <returns>A resulting collection of node labels.</returns>
        public static string[] GetPath(this IGenerator generator)
        {
            // A null generator ends the recursion, so the root's parent contributes nothing and
            // every path starts below the root.
            if (generator == null)
                return new string[0];

            // The parent's path is built first, so labels come out root-first, e.g. root "" >
            // "General" > "Name" gives ["General", "Name"].
            var path = new List<string>(generator.Parent.GetPath());

            // Unlabelled nodes such as the root, whose label is string.Empty, are skipped rather
            // than adding an empty segment.
            if (!string.IsNullOrEmpty(generator.Label))
                path.Add(generator.Label);

            return path.ToArray();
        }

        /// <summary>
        /// Get a generator from a given path. If category name is an empty String, then the root generator will be returned.
        /// </summary>
        /// <param name="root">The root generator node from which to start navigation.</param>
        /// <param name="path">A collection of generator labels that lead to the node we're looking for.</param>
        /// <param name="throwError">A flag indicating whether we should throw an exception if the node is not found.</param>
        /// <returns>The found generator or null if no node is found and throwError is set to false.</returns>
        public static IGenerator Navigate(this IGenerator root, string[] path, bool throwError)
        {
            return root.Navigate<IGenerator>(path, throwError);
        }

        /// <summary>
        /// Get a generator from a given path. If category name is an empty String, then the root generator will be returned.
        /// </summary>
        /// <typeparam name="T">A type to which resulting generator should be case (generic navigation).</typeparam>
        /// <param name="root">The root generator node from which to start navigation.</param>
        /// <param name="path">A collection of generator labels that lead to the node we're looking for.</param>
        /// <param name="throwError">A flag indicating whether we should throw an exception if the node is not found.</param>
        /// <returns>The found generator or null if no node is found and throwError is set to false.</returns>
        public static T Navigate<T>(this IGenerator root, string[] path, bool throwError) where T : class, IGenerator
        {
            // Each failure branch either throws or returns null depending on throwError, so
            // callers passing false must check for null.
            if (root == null)
            {
                if (throwError)
                    throw new InvalidOperationException("Could not navigate to a null generator.");

                return default(T);
            }

            // An empty path means the current node is the target; it must still be of type T.
            if (path == null || path.Length == 0)
            {
                if (root is T)
                    return (T)root;

                if (throwError)
                    throw new InvalidCastException("Generator type mismatch.");

                return default(T);
            }

            // Only category generators have children, so a non-empty path cannot continue below a
            // property.
            if (!(root is ICategoryGenerator))
            {
                if (throwError)
                    throw new InvalidOperationException("You can only navigate in a category generator.");

                return default(T);
            }

            // The first child with a matching label wins; duplicate labels under one category make
            // the later ones unreachable.
            var generator = (((ICategoryGenerator)root).Children ?? new IGenerator[0]).FirstOrDefault(g => g.Label == path[0]);

            if (generator == null)
            {
                if (throwError)
                    throw new InvalidOperationException(string.Format("Generator not found for node: '{0}'.", path[0]));

                return default(T);
            }

            // One segment is consumed per step, e.g. ["A", "B"] finds "A" here and then looks for
            // ["B"] under it.
            return generator.Navigate<T>(path.Skip(1).ToArray(), throwError);
        }

        /// <summary>
        /// Determines if given generator is a child of the given category generator.
        /// </summary>
        /// <param name="generator">The potential child generator.</param>
        /// <param name="root">The category generator that we'd like to check for having the give name as the child generator.</param>
        /// <returns>The bool flag indicating whether given generator is in fact the child of the given category generator or not.</returns>
        public static bool IsChildOf(this IGenerator generator, ICategoryGenerator root)
        {
            var node = generator;

            // Walks up through parents, so a generator counts as a child of itself and of every
            // ancestor.
            while (node != null)
            {
                if (node == root)
                    return true;

                node = node.Parent;
            }

            return false;
        }

        /// <summary>
        /// Finds all descendant generator nodes in the given root generator that are of the type T.
        /// </summary>
        /// <typeparam name="T">Type that the descendants should cast to.</typeparam>
        /// <param name="root">Root category generator to invoke recursive search on.</param>
        /// <returns>IEnumerable of found descendants.</returns>
        public static IEnumerable<T> Descendants<T>(this ICategoryGenerator root) where T : class, IGenerator
        {
            // Breadth-first search; the root itself is included when it is of type T, and a
            // category with null children is treated as empty.
            if (root == null)
                yield break;

            var categories = new Queue<ICategoryGenerator>();
            categories.Enqueue(root);

            if (root is T)
                yield return root as T;

            while (categories.Count > 0)
            {
                var category = categories.Dequeue();
                foreach (var child in category.Children ?? new IGenerator[0])
                {
                    if (child is T)
                        yield return child as T;

                    if (child is ICategoryGenerator)
                        categories.Enqueue(child as ICategoryGenerator);
                }
            }
        }

        /// <summary>
        /// Enumerates over all properties in the context provider.
        /// Use filter function to filter out only needed properties.
        /// </summary>
        public static IEnumerable<Tuple<string[], ContextPropertyNode>> EnumerateProperties(this IContextProvider provider, Predicate<ContextPropertyNode> filter = null)
        {
            // Root property nodes are yielded first, then categories are expanded level by level
            // in breadth-first order.
            var nodes = new Queue<string[]>();

            foreach (var root in provider.GetRootNodes())
            {
                var path = new[] { root.Name };

                if (root is ContextCategoryNode)
                    nodes.Enqueue(path);
                else if (root is ContextPropertyNode && (filter == null || filter(root as ContextPropertyNode)))
                    yield return new Tuple<string[], ContextPropertyNode>(path, root as ContextPropertyNode);
            }

            while (nodes.Count > 0)
            {
                var path = nodes.Dequeue();

                foreach (var node in provider.GetChildrenNodes(path))
                {
                    // Nodes without a name are skipped because they could not form a valid path
                    // segment; root nodes are not checked this way.
                    if (node == null || string.IsNullOrWhiteSpace(node.Name))
                        continue;

                    var childPath = path.Concat(new[] { node.Name }).ToArray();

                    if (node is ContextCategoryNode)
                        nodes.Enqueue(childPath);
                    else if (node is ContextPropertyNode && (filter == null || filter(node as ContextPropertyNode)))
                        yield return new Tuple<string[], ContextPropertyNode>(childPath, node as ContextPropertyNode);
                }
            }
        }
    }
}
