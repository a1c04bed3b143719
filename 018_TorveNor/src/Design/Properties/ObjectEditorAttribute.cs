using System;

namespace TorveNor.Design.Properties {
	/// <summary>
	/// This attribute is used to decorate types which use the IObjectEditor interface, with the editor
	/// context instance that will create/edit it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
	public class ObjectEditorAttribute : Attribute {
		/// <summary>
		/// Type name of the class that builds the editors; set only by the three-argument
		/// constructor.
		/// </summary>
		public string EditorClassName { get; private set; }

		public ObjectEditorType EditorType { get; private set; }

		public string EditorName { get; private set; }

		public string EditorDescription { get; set; }

		/// <summary>
		/// Set only by the MVC constructor, which leaves EditorClassName null.
		/// </summary>
		public string MvcEditorClassName { get; set; }

		public string MvcEditorGroupName { get; set; }

		/// <summary>
		/// Creates an instance of the ObjectEditor attribute
		/// </summary>
		/// <param name="editorClassName">The Type name of the class that creates editors, implementing IObjectEditor</param>
		/// <param name="editorType">The type of object editor in the list of possible object editors</param>
		/// <param name="editorName">The name of the editor</param>
		public ObjectEditorAttribute(string editorClassName, ObjectEditorType editorType, string editorName) {
			this.EditorClassName = editorClassName;
			this.EditorType = editorType;
			this.EditorName = editorName;
		}

        /// <summary>
        /// Alternative constructor for MVC editors. It fills the MVC class and group names instead
        /// of EditorClassName.
        /// </summary>
        public ObjectEditorAttribute(string mvcEditorClassName, string mvcEditorGroupName, ObjectEditorType editorType, string editorName)
        {
            this.MvcEditorClassName = mvcEditorClassName;
            this.MvcEditorGroupName = mvcEditorGroupName;
			this.EditorType = editorType;
			this.EditorName = editorName;
		}
	}
}
