namespace TorveNor.Design.Properties
{
    using System;

    /// <summary>
    /// This attribute can be applied to interfaces or classes in the type hierarchy to specify custom editor capability to support customized
    /// editor behavior.  When present, an evaluator instance based on the EvaluatorClassName will be instantiated and discovered at runtime
    /// to provide a custom way to edit class instances.  A class instance can have multiple object editors.  By default, evaluators will be
    /// provided the reference to the object and will provide custom DisplayString and EditorClassName implementations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public class ObjectEditorAttribute : Attribute
    {
        /// <summary>
        /// Class to allow for customization of the object representation via an external evaluator class
        /// </summary>
        public string EditorClassName { get; private set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="editorClassName">The evaluator class name.</param>
        /// <param name="editorType">Type of the editor.</param>
        /// <param name="editorName">Name of the editor.</param>
        public ObjectEditorAttribute(string editorClassName, ObjectEditorType editorType, string editorName)
        {
            // This constructor leaves the MVC class and group names null.
            this.EditorClassName = editorClassName;
            this.EditorType = editorType;
            this.EditorName = editorName;
        }

        /// <summary>
        /// Constructor for MVC
        /// </summary>
        /// <param name="mvcEditorClassName"></param>
        /// <param name="mvcEditorGroupName"></param>
        /// <param name="editorType"></param>
        /// <param name="editorName"></param>
        public ObjectEditorAttribute(string mvcEditorClassName, string mvcEditorGroupName, ObjectEditorType editorType, string editorName)
        {
            // This constructor leaves EditorClassName null.
            this.MvcEditorClassName = mvcEditorClassName;
            this.MvcEditorGroupName = mvcEditorGroupName;
            this.EditorType = editorType;
            this.EditorName = editorName;
        }

        /// <summary>
        /// Gets the type of the evaluator.
        /// </summary>
        /// <value>
        /// The type of the evaluator.
        /// </value>
        public ObjectEditorType EditorType { get; private set; }

        /// <summary>
        /// Gets the name of the evaluator.
        /// </summary>
        /// <value>
        /// The name of the evaluator.
        /// </value>
        public string EditorName { get; private set; }

        /// <summary>
        /// Gets or sets the evaluator description.
        /// </summary>
        /// <value>
        /// The evaluator description.
        /// </value>
        public string EditorDescription { get; set; }

        /// <summary>
        /// Gets or sets the name of the MVC editor class.
        /// </summary>
        /// <value>
        /// The name of the MVC editor class.
        /// </value>
        public string MvcEditorClassName { get; set; }
        /// <summary>
        /// Gets or sets the name of the MVC editor group.
        /// </summary>
        /// <value>
        /// The name of the MVC editor group.
        /// </value>
        public string MvcEditorGroupName { get; set; }
    }

    /// <summary>
    /// Basically a serializable container for a list of editors
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ObjectEditorInformation
    {
        /// <summary>
        /// Gets or sets the editors.
        /// </summary>
        /// <value>
        /// The editors.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public EditorInformation[] Editors { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectEditorInformation"/> class.
        /// </summary>
        /// <param name="editors">The editors.</param>
        internal ObjectEditorInformation(System.Collections.Generic.IEnumerable<EditorInformation> editors)
        {
            // The sequence is read once into an array here, so later changes to the source do not
            // affect Editors.
            this.Editors = System.Linq.Enumerable.ToArray(editors);
        }

        /// <summary>
        /// A public parameterless constructor is kept for serializers and callers outside the
        /// assembly. It leaves Editors null.
        /// </summary>
        public ObjectEditorInformation()
        {
        }
    }

    /// <summary>
    /// Serialization container that is basically the same thing as the attribute...
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(Flow.FlowStepEditorInformation))]
    [System.Runtime.Serialization.KnownType(typeof(Form.FormComponentEditorInformation))]
    public class EditorInformation
    {
        /// <summary>
        /// Gets or sets the name of the editor class.
        /// </summary>
        /// <value>
        /// The name of the editor class.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string EditorClassName { get; set; }
        /// <summary>
        /// Gets or sets the name of the MVC editor class.
        /// </summary>
        /// <value>
        /// The name of the MVC editor class.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string MvcEditorClassName { get; set; }
        /// <summary>
        /// Gets or sets the name of the MVC editor group.
        /// </summary>
        /// <value>
        /// The name of the MVC editor group.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string MvcEditorGroupName { get; set; }
        /// <summary>
        /// Gets or sets the type of the editor.
        /// </summary>
        /// <value>
        /// The type of the editor.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public ObjectEditorType EditorType { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [show in property grid].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show in property grid]; otherwise, <c>false</c>.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public bool ShowInPropertyGrid { get; set; }
    }
}
