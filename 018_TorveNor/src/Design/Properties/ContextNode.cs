using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A base class for context nodes.
	/// </summary>
	[DataContract]
	[KnownType(typeof(ContextCategoryNode))]
	[KnownType(typeof(ContextPropertyNode))]
    [KnownType(typeof(ContextListPropertyNode))]
    [KnownType(typeof(ContextRootNode))]
	public abstract class ContextNode : IComparable
	{
		/// <summary>
		/// Gets (or sets) the name of the node.
		/// </summary>
		/// <value>The name of the node.</value>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets (or sets) the index of the node (used to make sure properties and categories appear in the correct order).
		/// </summary>
		/// <value>The index.</value>
		[DataMember]
		public int Index { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ContextNode"/> class.
		/// </summary>
        public ContextNode()
            : this(string.Empty, -1)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContextNode"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="index">The index.</param>
		/// <exception cref="System.ArgumentNullException">name</exception>
		internal ContextNode(string name, int index)
		{
			// Every node must have a name; an empty name is allowed for default nodes.
			if (name == null) throw new ArgumentNullException("name");

			Name = name;
			Index = index;
		}

		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			if (obj is ContextNode)
			{
				ContextNode other = obj as ContextNode;
				if (this.Index != other.Index)
				{
					return this.Index.CompareTo(other.Index);
				}
				else
				{
					return (this.Name ?? "").CompareTo(other.Name ?? "");
				}
			}
			return 0;
		}
	}
}
