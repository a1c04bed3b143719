/*
 * Serializable property node that holds the item labels and IDs of a list for display.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    [DataContract()]
    public sealed class ContextListPropertyNode : ContextPropertyNode
    {
        [DataMember()]
        public string[] ItemLabels { get; set; }
        [DataMember()]
        public string[] ItemIDs { get; set; }

        /// <summary>
        /// Only labels are counted, so ItemIDs has no effect on the result; null labels count as 0.
        /// </summary>
        public int Count
        {
            get
            {
                return ItemLabels == null ? 0 : ItemLabels.Length;
            }
        }

        /// <summary>
        /// The parameterless form gives empty defaults: Index -1, no labels, and the editor class
        /// the registry returns for object.
        /// </summary>
        public ContextListPropertyNode()
        {
            Name = string.Empty;
            Index = -1;
            DisplayLabel = string.Empty;
            ItemLabels = new string[0];
            this.EditorClassName = DefaultEditorRegistry.GetEditorForType(typeof(object)).ClassName;
        }
        /// <summary>
        /// A null itemLabels becomes an empty array.
        /// </summary>
        internal ContextListPropertyNode(string name, int index, string editorClassName, string displayLabel, string[] itemLabels) : base(name, index, editorClassName, displayLabel) 
        {
            this.ItemLabels = itemLabels ?? new string[0];
        }

        internal ContextListPropertyNode(string name, int index, string editorClassName, string displayLabel, string[] itemLabels, string mvcViewName)
            : this(name, index, editorClassName, displayLabel, itemLabels)
        {
            this.MvcEditorName = mvcViewName;
        }

    }
}
