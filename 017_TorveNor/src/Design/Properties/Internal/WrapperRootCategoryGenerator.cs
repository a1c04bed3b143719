/*
 * Builds a single category tree of property generators from one or more context providers that
 * share a parent context. AddProvider walks a provider's node tree breadth-first. It creates or
 * reuses categories by path and adds one WrapperPropertyGenerator per property node. It then
 * subscribes to NodeChanged so later adds, deletes and updates are mirrored into the tree. Because
 * categories are shared by path, several providers can contribute properties to the same category.
 * RemoveProvider undoes the registration, and Dispose unsubscribes from and disposes every
 * provider.
 */
using TorveNor.Design.Properties.Internal;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Internal
{
    sealed class WrapperRootCategoryGenerator : GenericCategoryGenerator
    {
        static Log log = new Log("Designers");

        List<IContextProvider> providers;
        IContextProvider parentContext;

        /// <summary>
        /// parentContext is assigned before the loop because AddProvider reads it. Null entries in
        /// providers are skipped.
        /// </summary>
        public WrapperRootCategoryGenerator(IContextProvider parent, string label, params IContextProvider[] providers)
            : base(label)
        {
            this.parentContext = parent;
            this.providers = new List<IContextProvider>();

            if (providers != null && providers.Length > 0)
            {
                foreach (var provider in providers)
                {
                    if (provider != null)
                    {
                        provider.Parent = parent;
                        parent.AddOwnedContext(provider);
                        this.AddProvider(provider);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the main constructor with an empty label.
        /// </summary>
        public WrapperRootCategoryGenerator(IContextProvider parent, IContextProvider[] providers)
            : this(parent, string.Empty, providers)
        {
        }


        /// <summary>
        /// Returns a new array on each call, so callers cannot change the internal list and loops
        /// over it are unaffected by adds or removes.
        /// </summary>
        internal IContextProvider[] Providers
        {
            get
            {
                return this.providers.ToArray();
            }
        }

        /// <summary>
        /// Handlers are detached before each provider is disposed, so disposal cannot call back
        /// into this tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var provider in this.Providers ?? new IContextProvider[0])
                {
                    provider.AfterEditComplete -= OnProviderAfterEditComplete;
                    provider.NodeChanged -= OnProviderNodeChanged;
                    var disposable = provider as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }

        // explicitly called by EditorContextProvider because
        // as the user chooses EditorContexts from the list,
        // the provider is created and added to the wrapper
        internal void AddProvider(IContextProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            // Adding the same provider instance again is ignored, which keeps its properties from
            // being duplicated.
            if (this.providers.Contains(provider))
            {
                return;
            }

            this.parentContext.AddOwnedContext(provider);
            provider.Parent = this.parentContext;

            // The queue holds category paths still to expand, and the empty path stands for the
            // root. For example, root nodes General (category) and Name (property) add ["Name"]
            // directly and enqueue ["General"]. Its child Timeout is then added at
            // ["General","Timeout"].
            Queue<string[]> queue = new Queue<string[]>();
            queue.Enqueue(new string[0]);

            while (queue.Count > 0)
            {
                string[] p = queue.Dequeue();

                // A failure while reading or processing one level is logged and that level is
                // abandoned. Nodes handled before the failure stay in the tree, and the rest of
                // the queue is still processed.
                try
                {
                    var childrenNodes = (p == null || p.Length == 0) ? provider.GetRootNodes() : provider.GetChildrenNodes(p);

                    if (childrenNodes != null && childrenNodes.Length > 0)
                    {
                        foreach (var node in childrenNodes)
                        {
                            string[] path = (p ?? new string[0]).Concat(new string[] { node.Name }).ToArray();

                            if (node is ContextCategoryNode)
                            {
                                EnsureGenericCategory(path, node.Index, (ContextCategoryNode)node);
                                queue.Enqueue(path);
                            }
                            else if (node is ContextPropertyNode)
                            {
                                this.AddProperty(provider, path, (ContextPropertyNode)node);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Info(ex, "Error in add provider context");
                    continue;
                }
            }

            // The provider is listed and subscribed only after its nodes are in the tree. Until
            // then, OnProviderNodeChanged ignores its events.
            this.providers.Add(provider);

            provider.AfterEditComplete += OnProviderAfterEditComplete;
            provider.NodeChanged += OnProviderNodeChanged;
        }

        internal void RemoveProvider(string providerId)
        {
            // An unknown ID gives null, which the overload below ignores.
            this.RemoveProvider(this.providers.FirstOrDefault(p => p.ContextID == providerId));
        }

        internal void RemoveProvider(IContextProvider provider)
        {
            if (provider == null || !this.providers.Contains(provider) )
            {
                return;
            }

            // Only this provider's property generators are removed; categories created while
            // adding it stay in the tree.
            this.RemoveProperties(provider);

            provider.AfterEditComplete -= OnProviderAfterEditComplete;
            provider.NodeChanged -= OnProviderNodeChanged;
            this.providers.Remove(provider);
            this.parentContext.RemoveOwnedContext(provider);
            provider.Parent = null;
        }

        internal void AddProperty(IContextProvider provider, string[] path, ContextPropertyNode node)
        {
            WrapperPropertyGenerator pg = new WrapperPropertyGenerator(provider, path, node);
            // All but the last path segment name the owning category. For example,
            // ["General","Timeout"] is placed under ["General"], and a one-segment path goes under
            // the root.
            var categoryPath = path.Take(path.Length - 1).ToArray();
            EnsureGenericCategory(categoryPath, -1, null).AddGenerator(pg);
        }

        internal void RemoveProperties(IContextProvider provider)
        {
            // Materialised with ToArray before any removal, so the tree is not changed while
            // Descendants is being enumerated.
            var props = this.Descendants<WrapperPropertyGenerator>()
                .Where(p => p.Provider == provider).ToArray();

            if (props == null || props.Length == 0)
            {
                return;
            }

            foreach (var prop in props)
            {
                // A property whose parent is not a GenericCategoryGenerator is left in place.
                var rm = prop.Parent as GenericCategoryGenerator;
                if (rm != null)
                {
                    rm.RemoveGenerator(prop);
                }
            }
        }

        /// <summary>
        /// Categories complete first through the base call, and then each provider completes,
        /// iterating a snapshot so the loop does not depend on the list staying unchanged.
        /// </summary>
        public override void CompleteAllSubContexts(EditCompleteType completeType)
        {
            base.CompleteAllSubContexts(completeType);
            var copy = this.providers.ToArray();
            foreach (var provider in copy)
            {
                provider.EditComplete(completeType);
            }
        }

        void OnProviderAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
        }

        void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            // Events from a provider that is not, or is no longer, registered are ignored.
            if (!this.providers.Contains(sender))
            {
                return;
            }

            if (args.EventType == ContextProviderEventType.Add)
            {
                // add new node.
                this.AddNode(sender, args);
            }
            else if (args.EventType == ContextProviderEventType.Delete)
            {
                // delete old node.
                var gen = this.Navigate(args.Path, false);

                // A deleted category that still holds properties of other providers is kept. Only
                // the sender's properties beneath it are removed, and the method returns early.
                if (gen is GenericCategoryGenerator)
                {
                    // check other providers.
                    var p = ((GenericCategoryGenerator)gen).Descendants<WrapperPropertyGenerator>().Where(w => w.Provider != sender).LongCount();
                    if (p > 0)
                    {
                        // do not remove category because another provider has this node.
                        foreach (var own in ((GenericCategoryGenerator)gen).Descendants<WrapperPropertyGenerator>().Where(w => w.Provider == sender).ToArray())
                        {
                            var owner = own.Parent as GenericCategoryGenerator;
                            if (owner != null)
                            {
                                owner.RemoveGenerator(own);
                            }
                        }
                        return;
                    }
                }

                // Otherwise the generator found at the path, whether a category or a property, is
                // removed from its parent category. A missing or non-category parent throws, and a
                // path that resolves to nothing is ignored.
                if (gen != null)
                {
                    if (gen.Parent == null || !(gen.Parent is GenericCategoryGenerator))
                    {
                        throw new InvalidOperationException("Error in blender context provider's internal structure.");
                    }
                    else
                    {
                        ((GenericCategoryGenerator)gen.Parent).RemoveGenerator(gen);
                    }
                }
            }
            else if (args.EventType == ContextProviderEventType.Update)
            {
                // The node already exists perhaps, it's just the display label that changed.
                var gen = this.Navigate(args.Path, false);
                // Update changes no structure; it only re-announces an existing generator so views
                // refresh it. An unknown path is ignored.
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

        /// <summary>
        /// A recursive, depth-first counterpart of the walk in AddProvider that adds a node
        /// announced by a provider event together with its descendants. Each child is passed back
        /// in with a new Add event carrying the extended path, and a null child list counts as
        /// empty. Unlike AddProvider, this walk does not catch exceptions from the provider.
        /// </summary>
        private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
        {
            if (args == null || args.EventType != ContextProviderEventType.Add || args.Node == null)
            {
                return;
            }

            if (args.Node is ContextPropertyNode)
            {
                this.AddProperty(provider, args.Path, (ContextPropertyNode)args.Node);
            }
            else if (args.Node is ContextCategoryNode)
            {
                this.EnsureGenericCategory(args.Path, args.Node.Index, (ContextCategoryNode)args.Node);
                foreach (var node in provider.GetChildrenNodes(args.Path) ?? new ContextNode[0])
                {
                    if (node != null)
                    {
                        this.AddNode(
                            provider, 
                            new ContextProviderEventArgs(
                                ContextProviderEventType.Add,
                                args.Path.Concat(new string[] { node.Name }).ToArray(),
                                node));
                    }
                }
            }
        }
    }
}
