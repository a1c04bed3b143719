using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A property node that represents a list of items.
	/// </summary>
	[DataContract]
	public sealed class ContextListPropertyNode : ContextPropertyNode
	{
		/// <summary>
		/// Gets or sets the items.
		/// </summary>
		/// <value>The items.</value>
		[DataMember]
		public string[] ItemLabels { get; set; }

		/// <summary>
		/// A set of the IDs that correspond with the labels list.
		/// May be null, in which case it is the same as the labels.
		/// </summary>
		[DataMember]
		public string[] ItemIDs { get; set; }

		/// <summary>
		/// Gets the number of items in the list.
		/// </summary>
		/// <value>The number of items in the list.</value>
		public int Count
		{
			get
			{
				// A null label array counts as zero items.
				return ItemLabels == null ? 0 : ItemLabels.Length;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContextListPropertyNode"/> class.
		/// </summary>
        public ContextListPropertyNode()
            : this(string.Empty, -1, DefaultEditorRegistry.GetEditorForType(typeof(object)).ClassName, string.Empty, new string[] {})
		{}


		internal ContextListPropertyNode(string name, int index, string editorClassName, string displayLabel, string[] itemLabels)
			: base(name, index, editorClassName, displayLabel)
		{
			// Null labels are stored as an empty array, so Count and consumers never see null from
			// this constructor. ItemIDs is left null, which means the IDs are the labels.
			ItemLabels = itemLabels ?? new string[0];
		}

		internal ContextListPropertyNode(string name, int index, string editorClassName, string displayLabel, string[] itemLabels, string mvcViewName)
			: this(name, index, editorClassName, displayLabel, itemLabels)
		{
			// The view name is set after the base constructor, which does not take one.
			this.MvcEditorName = mvcViewName;
		}


	}
}
