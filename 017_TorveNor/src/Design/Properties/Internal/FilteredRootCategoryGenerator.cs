/*
 * Mirrors one context provider's node tree as nested generic categories, keeping only the nodes
 * that the filter accepts. The constructor walks the provider breadth-first through SetupProvider,
 * creating a category for each category node and a wrapper property generator for each property
 * node, and then subscribes to NodeChanged. Later Add events rebuild the added subtree through
 * AddNode, Delete events remove the matching generator, and Update events raise a structure
 * change. With filterOnlyPropertyNodes the filter judges property nodes only. Otherwise it judges
 * every level, so a rejected category hides its whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class FilteredRootCategoryGenerator : GenericCategoryGenerator
	{
		private static Log log = new Log("Designers");

		private IContextProvider provider;
		private Func<IContextProvider, string[], bool> filter;
		private bool filterOnlyPropertyNodes;

		public FilteredRootCategoryGenerator(Func<IContextProvider, string[], bool> filter, IContextProvider provider, bool filterOnlyPropertyNodes) 
			: base(String.Empty)
		{
			// Both checks run before SetupProvider, which reads the filter and the stored provider
			// during its walk.
			if (provider == null) { throw new ArgumentNullException("provider"); }
			if (filter == null) { throw new ArgumentNullException("filter"); }
			
			this.filter = filter;
			this.provider = provider;
			this.filterOnlyPropertyNodes = filterOnlyPropertyNodes;
			SetupProvider(this.provider);
		}

		internal IContextProvider InnerProvider { get { return this.provider; } }

		protected override void Dispose(bool disposing)
		{
			// Only the handler attached by SetupProvider to the stored provider is detached.
			if (disposing && this.provider != null)
			{
				this.provider.NodeChanged -= new ContextProviderEventHandler(OnProviderNodeChanged);
			}
			base.Dispose(disposing);
		}

		internal void SetupProvider(IContextProvider provider)
		{
			if (provider == null) { throw new ArgumentNullException("provider"); }

			// The queue holds category paths still to visit, and the empty path stands for the
			// root.
			Queue<string[]> queue = new Queue<String[]>();
			queue.Enqueue(new string[0]);

			while (queue.Count > 0)
			{
				String[] currentPath = queue.Dequeue();
				try
				{		
					// A null or empty path asks for the root nodes, and any other path asks for
					// that category's children.
					ContextNode[] children = ((currentPath == null) || (currentPath.Length == 0)) ? provider.GetRootNodes() : provider.GetChildrenNodes(currentPath);
					if (children == null) { continue; }
					if (children.Length  == 0) { continue; }

					foreach (ContextNode child in children)
					{
						// The child's name is appended to the parent path, so path ["A"] with
						// child "B" gives ["A","B"].
						string[] newPath = (currentPath ?? new String[0]).Concat(new String[]{child.Name}).ToArray();
						// When filterOnlyPropertyNodes is false, a rejected category is never
						// enqueued, so nothing beneath it is visited.
						if (filterOnlyPropertyNodes || filter(this.provider, newPath))
						{
							if (child is ContextCategoryNode)
							{
								EnsureGenericCategory(newPath, child.Index, child as ContextCategoryNode);
								queue.Enqueue(newPath);
							}
							else if (child is ContextPropertyNode)
							{
								// In property-only mode, the filter is applied here instead,
								// because the outer test let every node through.
								if (!filterOnlyPropertyNodes || filter(this.provider, newPath))
								{
									AddProperty(provider, newPath, child as ContextPropertyNode);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A failure on one path is logged, and the walk carries on with the remaining
					// queued paths.
					log.Info(ex, "Error in setup provider");
				}
			}

			// The subscription is made after the initial walk, so only later changes reach
			// OnProviderNodeChanged.
			provider.NodeChanged += new ContextProviderEventHandler(OnProviderNodeChanged);
		}

		internal void AddProperty(IContextProvider provider, String[] path, ContextPropertyNode node)
		{
			WrapperPropertyGenerator pGenerator = new WrapperPropertyGenerator(provider, path, node);
			// The last segment is the property name, so path ["A","B","P"] goes into category
			// ["A","B"]. A sort key of -1 leaves an existing category's sort key unchanged.
			string[] parentPath = (path.Take(path.Length - 1)).ToArray();
			this.EnsureGenericCategory(parentPath, -1).AddGenerator(pGenerator);
		}

		private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			// Only events from the provider stored by the constructor are mirrored.
			if (object.ReferenceEquals(sender, this.provider) == false) { return; }

			if (args.EventType == ContextProviderEventType.Add) { this.AddNode(sender, args); return; }
			else if (args.EventType == ContextProviderEventType.Delete)
			{
				IGenerator generator = this.Navigate(args.Path, false);
				// A category that still holds wrapper properties from another provider is kept.
				if ((generator is GenericCategoryGenerator) && (((GenericCategoryGenerator)generator).Descendants<WrapperPropertyGenerator>().Where(p => !object.ReferenceEquals(p.Provider, sender)).Count() > 0)) { return; }
				if (generator != null && generator.Parent != null && generator.Parent is GenericCategoryGenerator) { ((GenericCategoryGenerator)generator.Parent).RemoveGenerator(generator); return; }
				// A node that passes the filter (at every level, unless filterOnlyPropertyNodes) but
				// has no generator means the mirrored tree is out of step with the provider.
				if (this.filterOnlyPropertyNodes ? this.filter(this.provider, args.Path) : Enumerable.Range(1, args.Path.Length).All(i => this.filter(this.provider, args.Path.Take(i).ToArray()))) { throw new InvalidOperationException("Error in filtered context provider's internal structure."); }
			}
			else if (args.EventType == ContextProviderEventType.Update)
			{
				IGenerator generator = this.Navigate(args.Path, false);
				// An Update for a path with no generator is ignored.
				if (generator != null) { this.OnStructureChanged(new CategoryGeneratorEventArgs(generator, ContextProviderEventType.Update)); return; }
			}
			else { throw new InvalidOperationException("Unknown context provider event type."); }
		}

		private void AddNode(IContextProvider provider, ContextProviderEventArgs args)
		{
			if (args == null) { return; }
			if (args.EventType != ContextProviderEventType.Add) { return; }
			if (args.Node == null) { return; }
			// With filterOnlyPropertyNodes the filter is applied to added properties only.
			if ((!this.filterOnlyPropertyNodes || args.Node is ContextPropertyNode) && this.filter(this.provider, args.Path) == false) { return; }

			if (args.Node is ContextPropertyNode)
			{
				AddProperty(provider, args.Path, args.Node as ContextPropertyNode);
			}
			else if (args.Node is ContextCategoryNode)
			{
				this.EnsureGenericCategory(args.Path, args.Node.Index, args.Node as ContextCategoryNode);
				
				// Each child of an added category goes back through AddNode, so each one is
				// filtered on its own full path.
				ContextNode[] children = provider.GetChildrenNodes(args.Path) ?? new ContextNode[0];
				foreach (ContextNode child in children)
				{
					if (child == null) { continue; }

					AddNode(provider, new ContextProviderEventArgs(ContextProviderEventType.Add, (args.Path.Concat(new String[]{child.Name}).ToArray()), child));
				}
			}
		}
	}
}
