using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// This generator acts as a root category generator for the filtered context provider.
    /// It initializes itself based on the context provider and adds functionality of
    /// filtering only those nodes that meet filter criteria given in the constructor.
    /// </summary>
    internal sealed class FilteredRootCategoryGenerator : GenericCategoryGenerator
    {
        #region Fields

        private IContextProvider provider;
        private Func<IContextProvider, string[], bool> filter;
        private bool filterOnlyPropertyNodes;

        #endregion

        #region Constructors

        /// <summary>
        /// The whole tree is built in the constructor and then kept in step with provider change
        /// events.
        /// </summary>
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

        #endregion

        #region Properties

        internal IContextProvider InnerProvider
        {
            get
            {
                return this.provider;
            }
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Removes the provider's event subscription and runs the base class cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.provider != null)
            {
                this.provider.NodeChanged -= this.OnProviderNodeChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setups internal representation trees (generators) based on the inner context provider by filtering
        /// only those nodes that we're looking for (based on the filter function).
        /// </summary>
        /// <param name="provider">Context provider with information about the nodes.</param>
        internal void SetupProvider(IContextProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            var nodes = new Queue<string[]>();
            // An empty path stands for the provider root and makes GetRootNodes be used instead of
            // GetChildrenNodes.
            nodes.Enqueue(new string[0]);

            while (nodes.Count > 0)
            {
                var path = nodes.Dequeue();

                // A failure while reading one path is logged and that path is skipped, so the rest
                // of the tree is still built.
                try
                {
                    var children = (path == null || path.Length == 0) ? provider.GetRootNodes() : provider.GetChildrenNodes(path);

                    if (children == null || children.Length == 0)
                        continue;

                    foreach (var node in children)
                    {
                        var childPath = (path ?? new string[0]).Concat(new[] { node.Name }).ToArray();

                        // When filterOnlyPropertyNodes is false, a category that fails the filter
                        // is dropped along with everything below it.
                        if(!filterOnlyPropertyNodes)
                        {
                            if (!this.filter(this.provider, childPath))
                                continue;
                        }
                        

                        if (node is ContextCategoryNode)
                        {
                            // Categories are created even when empty, so they can appear without
                            // any property beneath them.
                            var category = this.EnsureGenericCategory(childPath, node.Index, node as ContextCategoryNode);
                            nodes.Enqueue(childPath);
                        }
                        else if (node is ContextPropertyNode)
                        {
                            // When filterOnlyPropertyNodes is true, categories are always walked
                            // and only leaf properties are tested.
                            if(filterOnlyPropertyNodes)
                            {
                                if (!this.filter(this.provider, childPath))
                                    continue;
                            }
                            this.AddProperty(provider, childPath, node as ContextPropertyNode);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.LogException(this, ex);
                }
            }

            // Attach event listener that will allow us to listen to changes in the provider tree.
            provider.NodeChanged += this.OnProviderNodeChanged;
        }

        /// <summary>
        /// Creates wrapper property generator and adds it to sub-tree.
        /// </summary>
        /// <param name="provider">Context provider that the property node belongs to.</param>
        /// <param name="path">Path of the property node in its provider.</param>
        /// <param name="node">Properly node in the provider.</param>
        internal void AddProperty(IContextProvider provider, string[] path, ContextPropertyNode node)
        {
            var property = new WrapperPropertyGenerator(provider, path, node, null, null, null);
            // The last segment is the property's own name; the rest is the category, e.g. ["A",
            // "B", "P"] places it in ["A", "B"].
            var categoryPath = path.Take(path.Length - 1).ToArray();
            // A sort key of -1 keeps any existing sort key on categories that already exist.
            var category = this.EnsureGenericCategory(categoryPath, -1);

            category.AddGenerator(property);
        }

        #endregion

        #region Private methods

        private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            // Events from any provider other than the wrapped one are ignored.
            if (sender != this.provider)
                return;

            if (args.EventType == ContextProviderEventType.Add)
            {
                AddNode(sender, args);
            }
            else if (args.EventType == ContextProviderEventType.Delete)
            {
                var generator = this.Navigate(args.Path, false);

                if (generator is GenericCategoryGenerator)
                {
                    var category = generator as GenericCategoryGenerator;
                    // The category is kept while it still holds properties from another provider.
                    var count = category.Descendants<WrapperPropertyGenerator>().Where(p => p.Provider != sender).Count();

                    if (count > 0)
                        return;
                }

                if (generator != null && generator.Parent != null && generator.Parent is GenericCategoryGenerator)
                {
                    var category = generator.Parent as GenericCategoryGenerator;
                    category.RemoveGenerator(generator);
                }
                else
                {
                    // A missing generator is only an error when the filter would have accepted
                    // that path (at every level, unless filterOnlyPropertyNodes); filtered-out
                    // paths are expected to be missing.
                    if (this.filterOnlyPropertyNodes ? this.filter(this.provider, args.Path) : Enumerable.Range(1, args.Path.Length).All(i => this.filter(this.provider, args.Path.Take(i).ToArray())))
                        throw new InvalidOperationException("Error in filtered context provider's internal structure.");
                }
            }
            else if (args.EventType == ContextProviderEventType.Update)
            {
                var generator = this.Navigate(args.Path, false);

                if(generator != null)
                {
                    this.OnStructureChanged(new CategoryGeneratorEventArgs(generator, ContextProviderEventType.Update));
                }
            }
            else
                throw new InvalidOperationException("Unknown context provider event type.");
        }

        private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
        {
            // Category additions recurse through this method, so every descendant is filtered the
            // same way as a direct addition.
            if (args == null || args.EventType != ContextProviderEventType.Add || args.Node == null)
                return;

            // Filters by the full path; when filterOnlyPropertyNodes is set, only properties are tested.
            if (!(this.filterOnlyPropertyNodes && args.Node is ContextCategoryNode) && !this.filter(this.provider, args.Path))
                return;

            if (args.Node is ContextPropertyNode)
            {
                this.AddProperty(provider, args.Path, args.Node as ContextPropertyNode);
            }
            else if (args.Node is ContextCategoryNode)
            {
                var category = this.EnsureGenericCategory(args.Path, args.Node.Index, args.Node as ContextCategoryNode);
                var children = provider.GetChildrenNodes(args.Path) ?? new ContextNode[0];

                foreach (var child in children)
                {
                    if (child == null)
                        continue;

                    this.AddNode(provider, new ContextProviderEventArgs(ContextProviderEventType.Add, args.Path.Concat(new[] { child.Name }).ToArray(), child));
                }
            }
        }

        #endregion

        #region Fields

        private static Log log = new Log("Designers");

        #endregion
    }
}
