/*
 * Mirrors the nodes of an IContextProvider below rootPath as a tree of category and wrapper
 * property generators. Paths inside the tree are relative to rootPath. SetupProvider walks the
 * provider breadth-first from rootPath and subscribes to NodeChanged only after the walk ends.
 * Later Add events rebuild the subtree depth-first through AddNode, Delete events remove a
 * generator unless its category still holds another provider's properties, and Update events raise
 * a structure change. Dispose unsubscribes and disposes the provider when it is disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class SubContextRootCategoryGenerator : GenericCategoryGenerator
    {
        public SubContextRootCategoryGenerator(IContextProvider provider, string[] rootPath, string label)
            : base(label)
        {
            // Runs the initial walk and subscribes to node changes.
            this.SetupProvider(provider, rootPath);
        }

        internal IContextProvider Provider
        {
            get { return this.provider; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The provider field is cleared only inside the disposable branch, so a
                // non-disposable provider stays referenced after Dispose.
                if (this.provider != null)
                    this.provider.NodeChanged -= new ContextProviderEventHandler(this.OnProviderNodeChanged);

                if (this.provider != null && this.provider is IDisposable)
                {
                    ((IDisposable)this.provider).Dispose();
                    this.provider = null;
                }
            }
            base.Dispose(disposing);
        }

        internal void SetupProvider(IContextProvider provider, string[] rootPath)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            this.provider = provider;
            // A null rootPath becomes empty, so the walk starts from GetRootNodes and every path
            // is kept whole.
            this.rootPath = rootPath ?? new string[0];
            Queue<string[]> queue = new Queue<string[]>();
            queue.Enqueue(rootPath ?? new string[0]);

            while (queue.Count > 0)
            {
                string[] path = queue.Dequeue();

                try
                {
                    // An exception for one path is logged in the catch below, and that path's
                    // subtree is left out while the rest of the queue still runs.
                    ContextNode[] children = (path == null || path.Length == 0) ? this.provider.GetRootNodes() : this.provider.GetChildrenNodes(path);
                    if (children == null || children.Length == 0)
                        continue;

                    foreach (ContextNode node in children)
                    {
                        // For example, path {"A"} and node "B" give fullPath {"A","B"}.
                        string[] fullPath = (path ?? new string[0]).Concat(new string[] { node.Name }).ToArray();

                        if (node is ContextCategoryNode)
                        {
                            // With rootPath {"A"}, fullPath {"A","B"} becomes the category path
                            // {"B"}.
                            string[] generatedNodePath = fullPath.Skip(this.rootPath.Length).ToArray();
                            GenericCategoryGenerator categoryGen = this.EnsureGenericCategory(generatedNodePath, node.Index, (ContextCategoryNode)node);
                            // The category's absolute path is queued, so its children are visited
                            // after the current level.
                            queue.Enqueue(fullPath);
                        }
                        else if (node is ContextPropertyNode)
                        {
                            // Trims the node name before removing the rootPath prefix; for rootPath
                            // {"A"} and full path {"A","B","C"}, the property goes into category {"B"}.
                            string[] generatedNodePath = fullPath.Take(fullPath.Length - 1).Skip(this.rootPath.Length).ToArray();
                            this.AddProperty(provider, generatedNodePath, fullPath, (ContextPropertyNode)node);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.LogException(this, ex);
                }
            }

            this.provider.NodeChanged += new ContextProviderEventHandler(this.OnProviderNodeChanged);
        }

        internal void AddProperty(IContextProvider provider, string[] parentPath, string[] sourcePath, ContextPropertyNode node)
        {
            // The wrapper keeps the absolute sourcePath to reach the provider, while parentPath
            // only places it in the relative tree.
            WrapperPropertyGenerator propertyGen = new WrapperPropertyGenerator(provider, sourcePath, node, null, null, null);
            // Passing -1 and null lets the category for parentPath be obtained without category
            // node data.
            GenericCategoryGenerator categoryGen = this.EnsureGenericCategory(parentPath, -1, null);
            categoryGen.AddGenerator(propertyGen);
        }

        private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            // Events from other providers and from paths outside rootPath are ignored.
            if (this.provider != sender)
                return;

            if (!args.Path.StartsWith(rootPath))
                return;

            string[] relativePath = args.Path.Skip(this.rootPath.Length).ToArray();

            if (args.EventType == ContextProviderEventType.Add)
            {
                this.AddNode(sender, args);
            }
            else if (args.EventType == ContextProviderEventType.Delete)
            {
                IGenerator gen = this.Navigate(relativePath, false);
                if (gen is GenericCategoryGenerator)
                {
                    GenericCategoryGenerator genericCategoryGen = (GenericCategoryGenerator)gen;
                    // A category that still holds properties of another provider is kept, so
                    // shared categories survive one provider's delete.
                    int otherProviderPropertiesCount = genericCategoryGen.Descendants<WrapperPropertyGenerator>().Where(p => p.Provider != sender).Count();
                    if (otherProviderPropertiesCount > 0)
                        return;
                }
                if (gen != null && gen.Parent != null && gen.Parent is GenericCategoryGenerator)
                {
                    GenericCategoryGenerator genericCategoryGen = (GenericCategoryGenerator)gen.Parent;
                    genericCategoryGen.RemoveGenerator(gen);
                }
                else
                {
                    // Reached when the path does not resolve or the generator's parent is not a
                    // category.
                    throw new InvalidOperationException("Error in blender context provider's internal structure.");
                }
            }
            else if (args.EventType == ContextProviderEventType.Update)
            {
                IGenerator gen = this.Navigate(relativePath, false);
                if (gen != null)
                {
                    this.OnStructureChanged(new CategoryGeneratorEventArgs(gen, ContextProviderEventType.Update));
                }
            }
            else
            {
                // Any event type other than Add, Delete or Update throws.
                throw new InvalidOperationException("Unknown context provider event type.");
            }
        }

        private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
        {
            // Also re-entered for each child of an added category, with an event built here.
            if (args == null || args.EventType != ContextProviderEventType.Add || args.Node == null)
                return;

            if (!args.Path.StartsWith(rootPath))
                return;

            string[] relativePath = args.Path.Skip(this.rootPath.Length).ToArray();

            if (args.Node is ContextPropertyNode)
            {
                // For rootPath {"A"} and path {"A","B","C"}, relativePath is {"B","C"} and the
                // property goes into category {"B"}.
                this.AddProperty(provider, relativePath.Take(relativePath.Length - 1).ToArray(), args.Path, (ContextPropertyNode)args.Node);
            }
            else if (args.Node is ContextCategoryNode)
            {
                GenericCategoryGenerator catGen = this.EnsureGenericCategory(relativePath, args.Node.Index, (ContextCategoryNode)args.Node);

                // A null child list becomes empty, and each child is added recursively under its
                // extended absolute path.
                ContextNode[] children = provider.GetChildrenNodes(args.Path) ?? new ContextNode[0];
                foreach (ContextNode child in children)
                {
                    if (child == null)
                        continue;

                    this.AddNode(provider, new ContextProviderEventArgs(ContextProviderEventType.Add,
                                                                        args.Path.Concat(new string[] { child.Name }).ToArray(),
                                                                        child));
                }
            }
        }

        // fields
        private IContextProvider provider = null;
        /// <summary>
        /// Absolute prefix removed from every provider path; it is null only until SetupProvider
        /// runs.
        /// </summary>
        private string[] rootPath = null;
        /// <summary>
        /// One log is shared by all instances.
        /// </summary>
        private static Log log = new Log("Designers");
    }
}
