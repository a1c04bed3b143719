/*
 * Builds and maintains the root level of a property-grid tree from a context provider. Initialize
 * subscribes to the builder's ContextCreated event and asks it to create a context. The handler
 * takes the provider, listens to its NodeChanged events, drops the builder and fills nodes with
 * one CategoryNode per root ContextNode. It then raises Initialized, or InitializeError if
 * anything throws. Later change events with a one-segment path edit the root list, and deeper
 * events go to the CategoryModel found by Navigate. Every edit replaces nodes with a new array
 * rather than changing the old one in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NorbeTix.UI.Tree;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core;


namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
	public sealed class PropertyGridRootNodeModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel, IDisposable
	{
		#region ISilverTreeModel Members

		private ContextBuilder builder;
		private IContextProvider provider;
		private bool isInitialized = false;

		public bool IsInitialized
		{
			get { return isInitialized; }
		}

		private ISilverNodeModel[] nodes;
		public ISilverNodeModel[] Nodes
		{
			get
			{
				// Callers must wait for Initialized before reading the nodes.
				if (!IsInitialized) throw new InvalidOperationException("Model not initialized yet.");
				return nodes;
			}
		}

		private Thread initThread = null;

		public PropertyGridRootNodeModel(ContextBuilder builder)
		{
			this.builder = builder;
			provider = null;
		}

		private void OnInitialized()
		{
			// The flag is set before the event is raised, so handlers can already read Nodes.
			isInitialized = true;
			if (Initialized != null) Initialized(this, EventArgs.Empty);
		}

		#endregion

		#region ISilverTreeAsyncModel Members

		/// <summary>
		/// Occurs after succussfull model initialization.
		/// </summary>
		public event EventHandler Initialized;

		/// <summary>
		/// Occurs when initialization or further communication caused an error.
		/// </summary>
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		/// <summary>
		/// Initailizes model.
		/// </summary>
		public void Initialize()
		{
			if (isInitialized) return;

			//No point of calling initialize more then once in a row.
			if (initThread != null) return;

			// A non-null initThread makes repeated Initialize calls return early until
			// InitializeAsync clears it in its finally block.
			this.initThread = new Thread(new ThreadStart(InitializeAsync));
			builder.ContextCreated += new EventHandler(OnContextCreated);
			builder.CreateContext();
		}

		private void OnContextCreated(Object sender, EventArgs args)
		{
			// Events from any other builder are ignored, and the handler unsubscribes itself so it
			// runs once.
			if (sender != builder) return;
			builder.ContextCreated -= OnContextCreated;
			this.provider = builder.Context;
			this.provider.NodeChanged += OnContextStructureChanged;
			builder = null;
			InitializeAsync();
		}

		/// <summary>
		/// Asynchronously initializes model.
		/// </summary>
		private void InitializeAsync()
		{
			try
			{
				//Init nodes.
				nodes = new ISilverNodeModel[0];
				ContextNode[] roots = provider.GetRootNodes();

				if (roots != null && roots.Length > 0)
				{
					foreach (ContextNode node in roots)
					{
						if (node == null) continue;
						AddNode(node);
					}
				}

				//Initialized.
				OnInitialized();
			}
			catch (Exception ex)
			{
				if (InitializeError != null) InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
			}
			finally { initThread = null; }
		}

		private void OnContextStructureChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			// Only a one-segment path touches the root list itself.
			if (args.EventType == ContextProviderEventType.Add && args.Path.Length == 1)
				AddNode(args.Node);
			else if (args.EventType == ContextProviderEventType.Delete && args.Path.Length == 1)
				RemoveNode(args.Node);
			else if (args.EventType == ContextProviderEventType.Update && args.Path.Length == 1)
				UpdateNode(args.Node);

			// The parent path is every segment except the last. For the path {"A","B"}, the event
			// goes to the model of category "A". For a one-segment path the prefix is empty, so
			// Navigate returns null and nothing more happens.
			CategoryNode node = Navigate(args.Path.Take(args.Path.Length - 1).ToArray());
			if (node == null || node.Model == null) return;
			CategoryModel model = node.Model;

			if (args.EventType == ContextProviderEventType.Add)
				model.AddNode(args.Node);
			else if (args.EventType == ContextProviderEventType.Delete)
				model.RemoveNode(args.Node);
			else if (args.EventType == ContextProviderEventType.Update)
				model.UpdateNode(args.Node);
		}

		internal CategoryNode Navigate(string[] path)
		{
			// The first segment is matched against root category names and the first match wins.
			// The remaining segments are resolved by CategoryNode.Navigate.
			if (nodes == null || nodes.Length == 0 || path == null || path.Length == 0) return null;

			string name = path[0];
			foreach (ISilverNodeModel node in nodes)
			{
				CategoryNode catNode = node as CategoryNode;
				if (catNode == null) continue;
				if (catNode.Name == name) return catNode.Navigate(path.Skip(1).ToArray());
			}

			return null;
		}

		public event SilverTreeModelEventHandler NodeAdded;

		public event SilverTreeModelEventHandler NodeRemoved;

		internal void AddNode(ContextNode contextNode)
		{
			// category nodes only
			if (!(contextNode is ContextCategoryNode)) throw new InvalidOperationException("Only category nodes are supported at root level.");

			ContextCategoryNode node = (ContextCategoryNode)contextNode;
			List<ISilverNodeModel> list = new List<ISilverNodeModel>(nodes);
			// The new category goes before the first existing category that compares greater,
			// which keeps a sorted list sorted. For example, with A and C present, B is inserted
			// at index 1. Entries that compare equal stay ahead of the new one.
			int index = 0;
			while (index < list.Count)
			{
				CategoryNode category = list[index] as CategoryNode;
				if (category != null && category.CompareTo(node) > 0) break;

				index++;
			}

			list.Insert(index, new CategoryNode(provider, new string[] { node.Name }, node));
			nodes = list.ToArray();
			// No NodeAdded is raised during the initial fill, because isInitialized is still
			// false.
			if (isInitialized && NodeAdded != null) NodeAdded(this, new SilverTreeModelEventArgs(list[index], index));
		}

		internal void RemoveNode(ContextNode contextNode)
		{
			if (!IsInitialized) return;
			// The match is by name, so every root category with that name is removed. Each removal
			// raises NodeRemoved with its index at that moment. The query enumerates the array
			// captured at the start, so reassigning nodes does not disturb the loop.
			foreach (CategoryNode node in (nodes ?? new ISilverNodeModel[0]).OfType<CategoryNode>().Where(n => n.ContextNode != null && n.ContextNode.Name == contextNode.Name))
			{
				if (node == null) continue;
				List<ISilverNodeModel> list = new List<ISilverNodeModel>(nodes);
				int index = list.IndexOf(node);

				if (index == -1) continue;

				list.RemoveAt(index);
				nodes = list.ToArray();
				if (NodeRemoved != null) NodeRemoved(this, new SilverTreeModelEventArgs(node, index));
			}
		}

		internal void UpdateNode(ContextNode contextNode)
		{
			if (!IsInitialized) return;
			// The replacement goes to every root entry with a matching name, through its own
			// Update.
			foreach (IContextNode node in (nodes ?? new ISilverNodeModel[0]).OfType<IContextNode>().Where(n => n.Name == contextNode.Name))
				node.Update(contextNode);
		}
		#endregion

		#region ISilverDynamicTreeModel Member
		public string ContextId
		{
			// Before the context is created, this returns an empty string.
			get { return (provider == null) ? String.Empty : provider.ContextID; }
		}

		#endregion

		public IContextProvider Context
		{
			get { return provider; }
		}

		#region IDisposable Members

		~PropertyGridRootNodeModel()
		{
			// On the finalizer path isDisposing is false, so nothing is done.
			Dispose(false);
		}

		void IDisposable.Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				//Clean managed resources.
				if (nodes != null)
				{
					// remove all properties first
					List<ISilverNodeModel> list = new List<ISilverNodeModel>(nodes ?? new ISilverNodeModel[0]);
					// Each category's properties are removed through its model before the category
					// itself. The index is not advanced after a removal, so successive categories
					// are reported at the same position. The nodes field keeps its old contents
					// until the loop ends.
					int index = 0;
					while (index < list.Count)
					{
						CategoryNode node = list[index] as CategoryNode;
						if (node.Model != null)
							foreach (PropertyNode propNode in (node.Children.Nodes ?? new ISilverNodeModel[0]).OfType<PropertyNode>())
								node.Model.RemoveNode(propNode.ContextNode);

						if (node != null)
						{
							list.RemoveAt(index);
							if (NodeRemoved != null) NodeRemoved(this, new SilverTreeModelEventArgs(node, index));
						}
						else
							index++;
					}

					nodes = null;
				}
				
				if (provider != null) provider.NodeChanged -= OnContextStructureChanged;
			}
		}

		#endregion
	}
}
