using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A property node in the context.
	/// </summary>
	[DataContract]
	[KnownType(typeof(ContextListPropertyNode))]
	public class ContextPropertyNode : ContextNode
	{
		/// <summary>
		/// Gets or sets the name of the editor class.
		/// </summary>
		/// <value>The name of the editor class.</value>
		[DataMember]
		public string EditorClassName { get; set; }

		/// <summary>
		/// Gets or sets the name of the MVC editor/view to use to edit the property (if not specified, editor will default to type defaults)
		/// </summary>
		/// <value>The name of the MVC editor/view.</value>
		[DataMember]
		public string MvcEditorName { get; set; }

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		/// <value>The display name.</value>
		[DataMember]
		public string DisplayLabel { get; set; }

		/// <summary>
		/// Gets or sets the display label position.
		/// </summary>
		/// <value>The display label position.</value>
		[DataMember]
		public ContextPropertyNodeLabelPosition DisplayLabelPosition { get; set; }

		/// <summary>
		/// Gets or sets the help data.
		/// </summary>
		/// <value>The help text.</value>
		[DataMember]
		public HelpData HelpData { get; set; }

		/// <summary>
		/// Gets or sets the help key.
		/// </summary>
		/// <value>The help key.</value>
		[DataMember]
		public string HelpKey { get; set; }

		/// <summary>
		/// A height of -1 means no height was specified.
		/// </summary>
		private double height = -1.0;

		/// <summary>
		/// Gets of sets the height of the property
		/// </summary>
		[DataMember]
		public double Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// Set whether the user's focus is on this property
		/// </summary>
		[DataMember]
		public bool SetFocus { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this node supports multi-edit.
		/// </summary>
		/// <value><c>true</c> if supports multi-edit; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool SupportsMultiEdit { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="ContextPropertyNode"/> class.
		/// </summary>
		public ContextPropertyNode()
            : this(string.Empty, -1, DefaultEditorRegistry.GetEditorForType(typeof(object)).ClassName, string.Empty)
		{}

		internal ContextPropertyNode(string name, int index, string editorClassName, string displayLabel)
			: base(name, index)
		{
			// Every property must name an editor class, since the editor is loaded by that name.
			if (string.IsNullOrEmpty(editorClassName)) throw new System.ArgumentNullException("editorClassName");

			this.EditorClassName = editorClassName;
			// A null label becomes an empty string. Help data is cleared and the label position is
			// left unspecified.
			this.DisplayLabel = displayLabel ?? string.Empty;
			this.HelpData = null;
			this.DisplayLabelPosition = ContextPropertyNodeLabelPosition.Unspecified;
		}
	
		internal ContextPropertyNode(string name, int index, string editorClassName, string displayLabel, string mvcViewName)
			: this(name, index, editorClassName, displayLabel)
		{
			// This overload only adds the MVC view name. A null view name leaves the type's
			// default editor in use.
			this.MvcEditorName = mvcViewName;
		}
}
}
