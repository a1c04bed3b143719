/*
 * Wraps one ContextPropertyNode as a leaf of the property grid. It exposes the node's label and
 * name, its path through NodeInformation, and a sort order against other context nodes. It also
 * owns the editor host attached to it. Update swaps in a replacement node and raises change
 * notifications for the dependent properties.
 */
using System;
using TorveNor.Design.Properties;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
	public sealed class PropertyNode : SilverNodeModelBase<DummyTreeModel>, IEditorHostNode, IContextNode, IComparable<ContextNode>, IContextProviderNode
	{
		public PropertyNode(IContextProvider provider, string[] path, ContextPropertyNode node)
			: base(new DummyTreeModel())
		{
			ContextProvider = provider;
			// The provider is stored before the checks run. A null path and an empty path both
			// raise ArgumentNullException.
			if (path == null || path.Length == 0) throw new ArgumentNullException("path");
			if (node == null) throw new ArgumentNullException("node");
			this.path = path;
			this.node = node;
		}
		public override string Label
		{
			get
			{
				return node.DisplayLabel;
			}
			protected set
			{
				throw new NotSupportedException();
			}
		}

		public string Name
		{
			get
			{
				return node.Name;
			}
		}

		private string[] path;
		private ContextPropertyNode node;
		public ContextNode ContextNode
		{
			get
			{
				return node;
			}
		}

		public void Update(ContextNode node)
		{
			// The replacement must have exactly the same runtime type as the current node.
			if (node == null || this.node.GetType() != node.GetType()) throw new ArgumentException("Invalid node type.", "node");
			this.node = (ContextPropertyNode) node;
			OnPropertyChanged("Name");
			OnPropertyChanged("Label");
			OnPropertyChanged("ContextNode");
		}

		public int CompareTo(ContextNode other)
		{
			// Properties sort before categories. Otherwise nodes are ordered by Index, with ties
			// broken by name; for example, Index 2 sorts before Index 5.
			if (other == null || ContextNode == null) return -1;
			if (other is ContextCategoryNode) return -1;
			int result = ContextNode.Index.CompareTo(other.Index);
			if (result == 0) result = (ContextNode.Name ?? String.Empty).CompareTo(other.Name);
			return result;
		}

		public IContextProvider ContextProvider { get; private set; }



		public PropertyNodeInformation NodeInformation
		{
			get
			{
				// Each read builds a new PropertyNodeInformation from the current path and node.
				return new PropertyNodeInformation(path, node);
			}
		}

		
		#region IEditorHostNode Members

		private EditorHost editorHost = null;

		public void SetEditor(EditorHost host)
		{
			editorHost = host;
		}

		public void NodeRemoved()
		{
			// The host is disposed and cleared, so a second call does nothing.
			if (editorHost != null)
			{
				editorHost.Dispose();
				editorHost = null;
			}
		}

		#endregion
	}
}
