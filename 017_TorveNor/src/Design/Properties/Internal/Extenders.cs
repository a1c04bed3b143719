/*
 * Extension methods for walking generator trees and context-node trees by label paths. GetPath
 * builds a generator's path from the top down by recursing through Parent, and Navigate follows
 * such a path back down, matching the first child whose Label equals each segment in turn.
 * Descendants and EnumerateProperties both traverse breadth-first with a queue; the first yields
 * generators of a requested type, the second yields property nodes together with their name paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Properties.Internal
{
    public static class Extenders
    {
        /// <summary>
        /// Recursion ends at a null parent, which yields an empty array, and empty labels add no
        /// segment: root "" &gt; "Cat" &gt; "Prop" gives ["Cat", "Prop"].
        /// </summary>
        public static string[] GetPath(this IGenerator generator)
        {
            if (generator == null)
                return new string[0];

            List<string> path = new List<string>(generator.Parent.GetPath());
            if (!String.IsNullOrEmpty(generator.Label))
                path.Add(generator.Label);
            return path.ToArray();
        }

        public static IGenerator Navigate(this IGenerator root, string[] path)
        {
            return Navigate<IGenerator>(root, path, false);
        }

        public static IGenerator Navigate(this IGenerator root, string[] path, bool throwError)
        {
            return Navigate<IGenerator>(root, path, throwError);
        }

        /// <summary>
        /// Each failure returns null, or throws when throwError is set: a null root, a type
        /// mismatch at the end of the path, a non-category in the middle, or no child with the
        /// segment's label. A null or empty path means the root itself.
        /// </summary>
        public static T Navigate<T>(this IGenerator root, string[] path, bool throwError) where T : class, IGenerator
        {
            if (root == null)
            {
                if (throwError)
                    throw new InvalidOperationException("Could not navigate to a null generator.");
                else return null;
            }

            if (path == null || path.Length == 0)
            {
                if (root is T) return (T)root;
                else if (throwError)
                    throw new InvalidCastException("Generator type mismatch.");
                else return null;
            }

            if (!(root is ICategoryGenerator))
            {
                if (throwError)
                    throw new InvalidOperationException("You can only navigate in a category generator.");
                else return null;
            }

            // The first matching child is taken, so among siblings with the same label only the
            // first can be reached.
            var child = (((ICategoryGenerator)root).Children ?? new IGenerator[0]).FirstOrDefault(g => g.Label == path[0]);
            if (child == null)
            {
                if (throwError)
                    throw new InvalidOperationException("Generator not found for node: '" + path[0] + "'.");
                else return null;
            }

            // Recurses with the remaining segments, so a path of length n reaches a node n levels
            // below root.
            return child.Navigate<T>(path.Skip(1).ToArray(), throwError);
        }

        /// <summary>
        /// Walks up through Parent; a generator counts as a child of root when it is root itself.
        /// </summary>
        public static bool IsChildOf(this IGenerator generator, ICategoryGenerator root)
        {
            IGenerator current = generator;
            while (current != null)
            {
                if (current == root)
                    return true;
                current = current.Parent;
            }
            return false;
        }

        /// <summary>
        /// Lazy breadth-first walk: root is yielded first if it matches, then children level by
        /// level. Categories are queued whether or not they match T, so matches nested under
        /// non-matching categories are still found.
        /// </summary>
        public static IEnumerable<T> Descendants<T>(this ICategoryGenerator root) where T : class, IGenerator
        {
            if (root == null) yield break;

            Queue<ICategoryGenerator> categories = new Queue<ICategoryGenerator>();
            categories.Enqueue(root);
            if (root is T)
                yield return (T)root;

            while (categories.Count > 0)
            {
                var category = categories.Dequeue();
                foreach (var child in category.Children ?? new IGenerator[0])
                {
                    if (child is T) 
                        yield return (T)child;
                    if (child is ICategoryGenerator) 
                        categories.Enqueue((ICategoryGenerator)child);
                }
            }
        }

        /// <summary>
        /// Yields each property node with its path of names from the root. Categories are queued
        /// and expanded level by level through GetChildrenNodes, so root-level properties come
        /// before nested ones. The filter only decides which properties are yielded, never which
        /// categories are entered.
        /// </summary>
        public static IEnumerable<Tuple<string[], ContextPropertyNode>> EnumerateProperties(this IContextProvider provider, Predicate<ContextPropertyNode> filter = null)
        {
            Queue<string[]> nodes = new Queue<string[]>();
            foreach (ContextNode rootNode in provider.GetRootNodes())
            {
                string[] path = new string[] { rootNode.Name };
                if (rootNode is ContextCategoryNode)
                    nodes.Enqueue(path);
                else if (rootNode is ContextPropertyNode)
                {
                    if (filter == null || filter((ContextPropertyNode)rootNode))
                        yield return new Tuple<string[], ContextPropertyNode>(path, (ContextPropertyNode)rootNode);
                }
            }

            while (nodes.Count > 0)
            {
                string[] current = nodes.Dequeue();
                foreach (ContextNode childNode in provider.GetChildrenNodes(current))
                {
                    // node filtering
                    if (childNode == null || String.IsNullOrWhiteSpace(childNode.Name))
                        continue;

                    // Each path is a new array, so tuples already yielded keep their own paths
                    // when later segments are added.
                    string[] path = current.Concat(new string[] { childNode.Name }).ToArray();
                    if (childNode is ContextCategoryNode)
                        nodes.Enqueue(path);
                    else if (childNode is ContextPropertyNode)
                    {
                        if (filter == null || filter((ContextPropertyNode)childNode))
                            yield return new Tuple<string[], ContextPropertyNode>(path, (ContextPropertyNode)childNode);
                    }
                }
            }
        }

    }
}
