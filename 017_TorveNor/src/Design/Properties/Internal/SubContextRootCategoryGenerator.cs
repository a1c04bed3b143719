/*
 * Blends a context provider's nodes into this category tree beneath a root path. SetupProvider
 * walks the provider breadth-first from rootPath, creating a category for each category node and a
 * WrapperPropertyGenerator for each property node. Paths inside this tree are relative, made by
 * dropping the rootPath prefix. Afterwards it subscribes to NodeChanged and keeps the tree in
 * step: additions are mirrored recursively, deletions remove the matching generator unless it
 * holds properties from another provider, and updates are passed on as structure changes. Dispose
 * unsubscribes and disposes the provider.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Root category for any property grid that reflects a complex object or composition
    /// of such. This class facilitats the merging of other context providers into its own
    /// generator hierarchy.
    /// </summary>
    internal sealed class SubContextRootCategoryGenerator : GenericCategoryGenerator
    {
        private IContextProvider provider;
        private string[] rootPath;

        public SubContextRootCategoryGenerator(IContextProvider provider, string[] rootPath, string label)
            : base(label)
        {
            SetupProvider(provider, rootPath);
        }

        internal IContextProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// The provider is disposed and released only when disposing and when it implements
        /// IDisposable; otherwise the reference is kept.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && provider != null)
            {
                provider.NodeChanged -= this.OnProviderNodeChanged;
            }
            if (disposing && provider != null && provider is IDisposable)
            {
                ((IDisposable)provider).Dispose();
                this.provider = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers a sub context provider to be "blended" into this one.
        /// </summary>
        /// <param name="provider">Context provider to merge in.</param>
        /// <param name="rootPath">Root path that the generators from the source context will be merged into.</param>
        internal void SetupProvider(IContextProvider provider, string[] rootPath)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            this.provider = provider;
            // The root path is stored normalized, so the later prefix checks and Skip calls in the
            // event handlers receive an array.
            this.rootPath = rootPath ?? new string[0];

            // Only category nodes are enqueued, so the walk descends through categories and stops
            // at properties.
            Queue<string[]> processQueue = new Queue<string[]>();
            processQueue.Enqueue(rootPath ?? new string[0]);

            while (processQueue.Count > 0)
            {
                string[] path = processQueue.Dequeue();
                ContextNode[] children;
                try
                {
                    // An empty or null path means the provider's root nodes.
                    children = path == null || path.Length == 0 ?
                        provider.GetRootNodes() : provider.GetChildrenNodes(path);

                    if (children == null || children.Length == 0)
                        continue;

                    foreach (ContextNode subnode in children)
                    {
                        // For example, with rootPath ["A"], a category "B" gives subpath ["A","B"]
                        // and local category path ["B"]. A property "P" under it gives subpath
                        // ["A","B","P"] and parent path ["B"].
                        string[] subpath = (path ?? new string[0]).Concat(new string[] { subnode.Name }).ToArray();

                        if (subnode is ContextCategoryNode)
                        {
                            string[] categorySubpath = subpath.Skip(rootPath.Length).ToArray();
                            EnsureGenericCategory(categorySubpath, subnode.Index, (ContextCategoryNode)subnode);

                            processQueue.Enqueue(subpath);
                        }
                        else if (subnode is ContextPropertyNode)
                        {
                            // The full subpath is kept for the wrapper so that it can address the
                            // node in the source provider, while the parent path is relative to
                            // this tree.
                            string[] propertyPath = subpath.Take(subpath.Length - 1).Skip(rootPath.Length).ToArray();
                            AddProperty(provider, propertyPath, subpath, (ContextPropertyNode)subnode);
                        }
                    }
                }
                catch(Exception e)
                {
                    // A failure for one path is logged and the walk continues with the rest of the
                    // queue.
                    log.Info(e, "Error in setup provider");
                }
            }

            // The subscription is made after the initial walk has completed.
            this.provider.NodeChanged += this.OnProviderNodeChanged;
        }

        internal void AddProperty(IContextProvider provider, string[] parentPath, string[] sourcePath, ContextPropertyNode node)
        {
            // Missing categories along the parent path are created with index -1 and no source
            // node.
            WrapperPropertyGenerator result = new WrapperPropertyGenerator(provider, sourcePath, node);
            this.EnsureGenericCategory(parentPath, -1, null).AddGenerator(result);
        }

        /// <summary>
        /// Ignores events from other providers and paths outside rootPath, and turns the event path
        /// into a relative path before lookup. Unknown event types throw.
        /// </summary>
        private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (this.provider != sender)
                return;

            if (!ArrayUtilities.StartsWith(args.Path, this.rootPath))
                // event is outside the application area
                return;

            string[] myPath = args.Path.Skip(this.rootPath.Length).ToArray();

            if (args.EventType == ContextProviderEventType.Add)
            {
                this.AddNode(sender, args);
                return;
            }

            if (args.EventType == ContextProviderEventType.Delete)
            {
                // A category still holding wrappers from another provider is kept. Otherwise the
                // node must have a GenericCategoryGenerator parent, or the call throws.
                IGenerator node = this.Navigate(myPath);
                // check all property generators with paths pointing into this structure
                // if any of them are from a different provider, do not remove the node
                if (node is GenericCategoryGenerator && ((GenericCategoryGenerator)node).Descendants<WrapperPropertyGenerator>()
                    .Where(p => p.Provider != sender).Count() > 0)
                    return;

                if (node == null || node.Parent == null || node.Parent is GenericCategoryGenerator == false)
                    throw new InvalidOperationException("Error in blender context provider's internal structure.");
                (node.Parent as GenericCategoryGenerator).RemoveGenerator(node);
                return;
            }

            // Updates only announce the node as changed, and no generators are rebuilt.
            if (args.EventType == ContextProviderEventType.Update)
            {
                IGenerator node = this.Navigate(myPath);
                if (node != null)
                    this.OnStructureChanged(new CategoryGeneratorEventArgs(node, ContextProviderEventType.Update));
                return;
            }

            throw new InvalidOperationException("Unknown context provider event type.");
        }

        /// <summary>
        /// Adds a property directly. For a category it ensures the category exists and then
        /// recurses into each child as a synthetic Add event, so the whole subtree is mirrored.
        /// Null children are skipped.
        /// </summary>
        private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
        {
            if (args == null || args.EventType != ContextProviderEventType.Add ||
                args.Node == null)
                return;
            if (!ArrayUtilities.StartsWith(args.Path, this.rootPath))
                return;
            string[] myPath = args.Path.Skip(this.rootPath.Length).ToArray();

            if (args.Node is ContextPropertyNode)
            {
                this.AddProperty(provider, myPath.Take(myPath.Length - 1).ToArray(), args.Path, (ContextPropertyNode)args.Node);
            }
            else if(args.Node is ContextCategoryNode)
            {
                this.EnsureGenericCategory(myPath, args.Node.Index, (ContextCategoryNode)args.Node);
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

        /// <summary>
        /// Shared logger for errors raised during provider setup.
        /// </summary>
        private static Log log = new Log("Designers");
    }
}
