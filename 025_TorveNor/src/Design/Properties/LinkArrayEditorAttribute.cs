namespace TorveNor.Design.Properties
{
	using System;

	/// <summary>
	/// This editor will display a dynamic array of some kind of complex object
	/// </summary>
	public class LinkArrayEditorAttribute : ArrayTypeEditorAttribute
	{
		/// <summary>
		/// The editor type name
		/// </summary>
		const string EDITOR_TYPE_NAME = "Silverdark.Editors.LinkArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

		/// <summary>
		/// The MVC editor name
		/// </summary>
		const string MVC_EDITOR_NAME = "LinkArrayEditor";

        /// <summary>
        /// The log field is created for every attribute instance, and nothing in this class reads
        /// it.
        /// </summary>
        private Log log = new Log(typeof(LinkArrayEditorAttribute));

		/// <summary>
		/// Constructor for Array Editor
		/// </summary>
		public LinkArrayEditorAttribute()
			: base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, ArraySortOrder.Ascending)
		{
		}

		/// <summary>
		/// Constructor to set height for a horizontal (text limited) editor
		/// </summary>
		/// <param name="height"></param>
		public LinkArrayEditorAttribute(double height)
			: base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, height)
		{
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="sortOrder">The sort order.</param>
		public LinkArrayEditorAttribute(ArraySortOrder sortOrder = ArraySortOrder.Ascending)
            : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, sortOrder)
		{
		}

		/// <summary>
		/// Constructor to set action properties
		/// </summary>
		/// <param name="disableAdd">if true, Add is disallowed</param>
		/// <param name="disableDelete">if true, Delete is disallowed</param>
		/// <param name="disableEdit">if true, Edit is disallowed</param>
		/// <param name="sortOrder">The sort order.</param>
		/// <param name="disableMoveUpDown">if true, movement between items is disallowed (only relevant to ordered collections)</param>
		public LinkArrayEditorAttribute(bool disableAdd, bool disableDelete, bool disableEdit, ArraySortOrder sortOrder = ArraySortOrder.Ascending, bool disableMoveUpDown = false)
			: base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, disableAdd, disableDelete, disableEdit, disableMoveUpDown, sortOrder)
		{
		}
	}
}
