/*
 * Serializable leaf node that describes one editable property: its editor class or MVC view, its
 * label and label position, help, height, and the focus and multi-edit flags.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    [DataContract()]
    [KnownType(typeof(ContextListPropertyNode))]
    public class ContextPropertyNode : ContextNode
    {
        [DataMember()]
        public string EditorClassName { get; set; }

        [DataMember()]
        public string MvcEditorName{ get; set; }

        [DataMember]
        public string DisplayLabel { get; set; }
        [DataMember()]
        public ContextPropertyNodeLabelPosition DisplayLabelPosition { get; set; }
        [DataMember()]
        public HelpData HelpData { get; set; }
	    [DataMember]
		public string HelpKey { get; set; }
        /// <summary>
        /// Starts at -1 for nodes built through a constructor. DataContractSerializer runs no field
        /// initializers, so a deserialized node takes Height from the serialized data.
        /// </summary>
        double height = -1;
        [DataMember()]
        public double Height
        {
            get { return height; }
            set { height = value; }
        }
        [DataMember()]
        public bool SetFocus { get; set; }
        [DataMember()]
        public bool SupportsMultiEdit { get; set; }
        /// <summary>
        /// With no arguments, the editor class is the one the registry returns for object.
        /// </summary>
        public ContextPropertyNode()
        {
            this.EditorClassName = DefaultEditorRegistry.GetEditorForType(typeof(object)).ClassName;
        }

        /// <summary>
        /// editorClassName is required (null or empty throws ArgumentNullException); a null label
        /// becomes empty and the label position starts as Unspecified. The base checks name.
        /// </summary>
        internal ContextPropertyNode(string name, int index, string editorClassName, string displayLabel)
            : base(name, index)
        {
            if (string.IsNullOrEmpty(editorClassName)) throw new ArgumentNullException("editorClassName");
            this.EditorClassName = editorClassName;
            this.DisplayLabel = displayLabel ?? string.Empty;
            this.HelpData = null;
            this.DisplayLabelPosition = ContextPropertyNodeLabelPosition.Unspecified;
        }

        /// <summary>
        /// Only this overload sets MvcEditorName; the four-argument form leaves it null.
        /// </summary>
        internal ContextPropertyNode(string name, int index, string editorClassName, string displayLabel, string mvcViewName)
            : this(name, index, editorClassName, displayLabel)
        {
            this.MvcEditorName = mvcViewName;
        }
    }
}
