/*
 * Serializable description of one property editor: the editor class name plus the property's path,
 * name and optional index.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    [DataContract]
    public class PropertyEditorInformation
    {
        [DataMember]
        public string EditorClassName
        {
            get;
            set;
        }

        [DataMember]
        public string[] PropertyPath
        {
            get;
            set;
        }

        [DataMember]
        public string PropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a property with no index can be told apart from index zero.
        /// </summary>
        [DataMember]
        public int? PropertyIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Sets only the class name; the path, name and index stay unset.
        /// </summary>
        internal PropertyEditorInformation(string editorClassName)
        {
            this.EditorClassName = editorClassName;
        }

        public PropertyEditorInformation()
        {
        }

    }
}
