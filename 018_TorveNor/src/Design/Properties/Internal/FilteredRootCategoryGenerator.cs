/*
 * Builds a generator tree that mirrors one context provider's node tree, keeping only nodes
 * accepted by a path filter, and keeps it in step with the provider. The constructor makes the
 * first breadth-first copy in SetupProvider, which then subscribes to NodeChanged. Add events are
 * replayed through AddNode, Delete events remove the mirrored generator, and Update events are
 * passed on as structure changes. filterOnlyPropertyNodes chooses whether the filter prunes whole
 * category subtrees or is asked only about properties. Dispose unsubscribes the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class FilteredRootCategoryGenerator : GenericCategoryGenerator
    {
        private IContextProvider provider;
        private Func<IContextProvider, string[], bool> filter;
        /// <summary>
        /// When false, the filter is applied to every node, and a rejected category hides its whole
        /// subtree. When true, categories are always mirrored, even if none of their properties
        /// pass.
        /// </summary>
        private bool filterOnlyPropertyNodes;

        public FilteredRootCategoryGenerator(Func<IContextProvider, string[], bool> filter, IContextProvider provider, bool filterOnlyPropertyNodes)
            : base(string.Empty)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            if (filter == null)
                throw new ArgumentNullException("filter");

            this.filter = filter;
            this.provider = provider;
            this.filterOnlyPropertyNodes = filterOnlyPropertyNodes;

            SetupProvider(this.provider);
        }

        internal IContextProvider InnerProvider
        {
            get { return provider; }
        }

        /// <summary>
        /// Detaches the provider's NodeChanged handler and runs the base class cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.provider != null)
            {
                this.provider.NodeChanged -= new ContextProviderEventHandler(OnProviderNodeChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each queued entry is a parent path, starting with the empty path for the root nodes. If
        /// reading or mirroring one parent's children fails, the error is logged and the walk goes
        /// on with the rest of the queue, so one bad level does not stop the build. The filter is
        /// always called with the stored provider.
        /// </summary>
        internal void SetupProvider(IContextProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            var queue = new Queue<string[]>();
            queue.Enqueue(new string[0]);

            while (queue.Count > 0)
            {
                var parentPath = queue.Dequeue();
                try
                {
                    var childrenNodes = (parentPath == null || parentPath.Length == 0) ? provider.GetRootNodes() : provider.GetChildrenNodes(parentPath);
                    if (childrenNodes == null || childrenNodes.Length == 0)
                        continue;

                    foreach (var node in childrenNodes)
                    {
                        var path = (parentPath ?? new string[0]).Concat(new string[] { node.Name }).ToArray();

                        if (!filterOnlyPropertyNodes)
                        {
                            if (!filter(this.provider, path))
                                continue;
                        }

                        if (node is ContextCategoryNode)
                        {
                            // Creating the category here, before any of its properties, applies
                            // the node's Index as the sort key along with its collapse and popup
                            // settings.
                            var category = EnsureGenericCategory(path, node.Index, node as ContextCategoryNode);
                            queue.Enqueue(path);
                        }
                        else if (node is ContextPropertyNode)
                        {
                            if (filterOnlyPropertyNodes)
                            {
                                if (!filter(this.provider, path))
                                    continue;
                            }

                            AddProperty(provider, path, node as ContextPropertyNode);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.LogException(this, ex);
                }
            }

            // Subscribing only after the first walk means changes are mirrored from this point on.
            provider.NodeChanged += new ContextProviderEventHandler(OnProviderNodeChanged);
        }

        /// <summary>
        /// A property goes into the category named by every path element but the last, e.g.
        /// {"A","B","X"} lands in "A" &gt; "B". Sort key -1 leaves an existing category's sort key
        /// untouched.
        /// </summary>
        internal void AddProperty(IContextProvider provider, string[] path, ContextPropertyNode node)
        {
            var property = new WrapperPropertyGenerator(provider, path, node);
            var category = path.Take(path.Length - 1).ToArray();

            var genCategory = EnsureGenericCategory(category, -1);
            genCategory.AddGenerator(property);
        }

        /// <summary>
        /// Only events from the mirrored provider are handled. Any event type other than Add,
        /// Delete or Update throws.
        /// </summary>
        private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (sender != provider)
                return;

            if (args.EventType == ContextProviderEventType.Add)
            {
                AddNode(sender, args);
                return;
            }

            if (args.EventType == ContextProviderEventType.Delete)
            {
                // Let's check if there are any other providers that have this node.

                var node = this.Navigate(args.Path, false);
                // A category that still holds wrapped properties from a provider other than the
                // sender is kept.
                if (node is GenericCategoryGenerator)
                {
                    // Check property generators.
                    var category = node as GenericCategoryGenerator;
                    var allPropertyGenerators = category.Descendants<WrapperPropertyGenerator>();
                    var theRestPropertyGenerators = allPropertyGenerators.Where(p => p.Provider != sender);

                    var restCount = theRestPropertyGenerators.Count();
                    if (restCount > 0)
                        return;
                }

                if (node != null && node.Parent != null && node.Parent is GenericCategoryGenerator)
                {
                    var parent = node.Parent as GenericCategoryGenerator;
                    parent.RemoveGenerator(node);
                    return;
                }

                // Reached when the path is not in the tree, or resolves to the root. That should
                // only happen if the filter rejected the node or one of its ancestors. If the
                // filter would have accepted it, the mirror is out of step and this throws.
                if (filterOnlyPropertyNodes ? filter(provider, args.Path) : Enumerable.Range(1, args.Path.Length).All(i => filter(provider, args.Path.Take(i).ToArray())))
                    throw new InvalidOperationException("Error in filtered context provider's internal structure.");

                return;
            }

            if (args.EventType == ContextProviderEventType.Update)
            {
                var node = this.Navigate(args.Path, false);

                if (node != null)
                {
                    OnStructureChanged(new CategoryGeneratorEventArgs(node, ContextProviderEventType.Update));
                }

                return;
            }

            throw new InvalidOperationException("Unknown context provider event type.");
        }

        /// <summary>
        /// Filtering matches SetupProvider: every node is checked when filterOnlyPropertyNodes is
        /// false, and only properties when it is true. A category is added first, then each of its
        /// current children is replayed as a synthetic Add event with the extended path, so a whole
        /// subtree added at once is mirrored recursively.
        /// </summary>
        private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
        {
            if (args == null || args.EventType != ContextProviderEventType.Add || args.Node == null)
                return;

            // With filterOnlyPropertyNodes the filter is applied to added properties only.
            if ((!filterOnlyPropertyNodes || args.Node is ContextPropertyNode) && !filter(this.provider, args.Path))
                return;

            if (args.Node is ContextPropertyNode)
            {
                AddProperty(provider, args.Path, args.Node as ContextPropertyNode);
                return;
            }

            if (args.Node is ContextCategoryNode)
            {
                var category = EnsureGenericCategory(args.Path, args.Node.Index, args.Node as ContextCategoryNode);
                
                var children = provider.GetChildrenNodes(args.Path) ?? new ContextNode[0];
                foreach (var child in children)
                {
                    if (child == null)
                        continue;

                    AddNode(provider, new ContextProviderEventArgs(ContextProviderEventType.Add, args.Path.Concat(new string[] { child.Name }).ToArray(), child));
                }
            }
        }

        private static Log log = new Log("Designers");
    }
}
