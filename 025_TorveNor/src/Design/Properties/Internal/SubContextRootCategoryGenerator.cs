using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Provides access to an <see cref="IContextProvider"/> as a root <see cref="GenericCategoryGenerator"/>.
    /// </summary>
    internal sealed class SubContextRootCategoryGenerator : GenericCategoryGenerator
    {
        private IContextProvider provider = null;
        private string[] rootPath = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubContextRootCategoryGenerator"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="rootPath">The root path.</param>
        /// <param name="label">The label.</param>
        public SubContextRootCategoryGenerator(IContextProvider provider, string[] rootPath, string label)
            : base(label)
        {
            SetupProvider(provider, rootPath);
        }

        internal IContextProvider Provider
        {
            get { return this.provider; }
        }

        /// <summary>
        /// Releases any disposable property.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.provider != null)
                    this.provider.NodeChanged -= new ContextProviderEventHandler(OnProviderNodeChanged);

                // The provider is disposed here because this generator owns it once it is set up.
                if (this.provider != null && this.provider is IDisposable)
                {
                    ((IDisposable)this.provider).Dispose();
                    this.provider = null;
                }
            }
            base.Dispose(disposing);
        }

        private static Log log = new Log("Designers");
        /// <summary>
        /// Sets up the provider.
        /// </summary>
        internal void SetupProvider(IContextProvider provider, string[] rootPath)
        {
            if (provider == null) throw new ArgumentNullException("provider");
            this.provider = provider;
            this.rootPath = rootPath ?? new string[] { };

            // Setup queue and add roots
            Queue<string[]> paths = new Queue<string[]>();
            // A null root path means the provider's root nodes are used.
            paths.Enqueue(rootPath ?? new string[] { });

            // Breadth-first search until there are no more paths
            while (paths.Count > 0)
            {
                string[] curPath = paths.Dequeue();

                try
                {
                    // Get child nodes for the index
                    ContextNode[] children = (curPath != null && curPath.Length != 0) ? provider.GetChildrenNodes(curPath) : provider.GetRootNodes();
                    // Each path is handled in its own try, so a failing branch is logged and the
                    // search goes on with the rest.
                    if (children == null || children.Length == 0) continue;

                    // Iterate nodes
                    foreach (ContextNode node in children)
                    {
                        string[] newPath = (curPath ?? new string[] { }).Concat(new string[] { node.Name }).ToArray();
                        if (node is ContextCategoryNode)
                        {
                            // Ensure generic category exists at this path location
                            string[] baseGenPath = newPath.Skip(this.rootPath.Length).ToArray();
                            GenericCategoryGenerator gen = this.EnsureGenericCategory(
                                    baseGenPath,
                                    node.Index,
                                    (ContextCategoryNode) node);

                            // Add category to queue to be refreshed
                            paths.Enqueue(newPath);
                        }
                        else if (node is ContextPropertyNode)
                        {
                            // Determine the path of the parent for this value
                            string[] genPath = newPath.Take(newPath.Length - 1).Skip(this.rootPath.Length).ToArray();

                            // Add a generator for the property
                            this.AddProperty(provider, genPath, newPath, (ContextPropertyNode)node);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.LogException(this, e);
                }
            }

            // Subscribing only after the tree is built means no node events arrive half-way
            // through the build.
            this.provider.NodeChanged += new ContextProviderEventHandler(OnProviderNodeChanged);
        }

        /// <summary>
        /// Adds a property at a location under the root.
        /// </summary>
        internal void AddProperty(IContextProvider provider, string[] parentPath, string[] sourcePath, ContextPropertyNode node)
        {
            WrapperPropertyGenerator prop = new WrapperPropertyGenerator(provider, sourcePath, node);
            GenericCategoryGenerator gen = this.EnsureGenericCategory( parentPath, -1, null);
            gen.AddGenerator(prop);
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ContextProviderEventArgs"/> instance containing the event data.</param>
        private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (this.provider != sender) return;
            // Changes outside this root's subtree are ignored.
            if (!args.Path.StartsWith(this.rootPath)) return;
            string[] path = args.Path.Skip(this.rootPath.Length).ToArray();

            // Handle property refreshes
            if (args.EventType == ContextProviderEventType.Add)
            {
                this.AddNode(sender, args);
            }
            else if (args.EventType == ContextProviderEventType.Delete)
            {
                IGenerator curGen = this.Navigate(path, false);

                // If it is a generic category
                if (curGen is GenericCategoryGenerator)
                {
                    GenericCategoryGenerator gen = (GenericCategoryGenerator)curGen;
                    int nonMatches = gen.Descendants<WrapperPropertyGenerator>().Where(p => p.Provider != sender).Count();
                    // A category that still holds properties from other providers is kept, and
                    // only this provider's delete is ignored.
                    if (nonMatches > 0) return;
                }

                
                // A node to delete must exist and have a category parent. Anything else means the
                // tree and the provider are out of step.
                if (!(curGen != null && curGen.Parent != null && (curGen.Parent is GenericCategoryGenerator)))
                    throw new InvalidOperationException("Error in blender context provider's internal structure.");

                GenericCategoryGenerator removeFromGen = (GenericCategoryGenerator)curGen.Parent;
                removeFromGen.RemoveGenerator(curGen);
            }
            else if (args.EventType == ContextProviderEventType.Update)
            {
                IGenerator curGen = this.Navigate(path, false);
                if (curGen != null)
                {
                    this.OnStructureChanged(new CategoryGeneratorEventArgs(curGen, ContextProviderEventType.Update));
                }
            }
            else
                throw new InvalidOperationException("Unknown context provider event type.");
        }

        /// <summary>
        /// Adds a node that was added to the context provider into the tracked generator tree.
        /// </summary>
        private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
        {
            if (args == null || args.EventType != ContextProviderEventType.Add) return;
            if (args.Node == null) return;
            if (!args.Path.StartsWith(this.rootPath)) return;

            string[] path = args.Path.Skip(this.rootPath.Length).ToArray();

            if (args.Node is ContextPropertyNode)
            {
                // An added property node is placed under its parent's path, as in the build in
                // SetupProvider.
                this.AddProperty(provider, path.Take(path.Length - 1).ToArray(), args.Path, (ContextPropertyNode)args.Node);
            }
            else if (args.Node is ContextCategoryNode)
            {
                GenericCategoryGenerator gen = this.EnsureGenericCategory(path, args.Node.Index, (ContextCategoryNode) args.Node);
                // An added category brings its current children with it. Each child is added
                // recursively as if it had its own Add event.
                ContextNode[] children = provider.GetChildrenNodes(args.Path) ?? new ContextNode[0];
                foreach (ContextNode child in children)
                {
                    if (child == null) { continue; }
                    this.AddNode(provider, new ContextProviderEventArgs(ContextProviderEventType.Add, args.Path.Concat(new string[] { child.Name }).ToArray(), child));
                }
            }   
        }
    }
}
