namespace TorveNor.Design.Properties
{
    #region

    using System.Runtime.Serialization;

    #endregion

    /// <summary>
    /// Babascially a serializable contiainer for the property editor that is basically the same thing as the attribute...
    /// </summary>
    [DataContract]
    public class PropertyEditorInformation
    {
        /// <summary>
        /// Gets or sets the name of the editor class.
        /// </summary>
        /// <value>
        /// The name of the editor class.
        /// </value>
        [DataMember]
        public string EditorClassName { get; set; }
        /// <summary>
        /// Gets or sets the property path.
        /// </summary>
        /// <value>
        /// The property path.
        /// </value>
        [DataMember]
        public string[] PropertyPath { get; set; }
        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>
        /// The name of the property.
        /// </value>
        [DataMember]
        public string PropertyName { get; set; }
        /// <summary>
        /// Gets or sets the index of the property.
        /// </summary>
        /// <value>
        /// The index of the property.
        /// </value>
        [DataMember]
        public int? PropertyIndex { get; set; }

        /// <summary>
        /// Internal, so only this assembly can create a prefilled instance, as GetPropertyContext
        /// does.
        /// </summary>
        internal PropertyEditorInformation(string editorClassName)
        {
            this.EditorClassName = editorClassName;
        }

        /// <summary>
        /// A public parameterless constructor for serializers. Every field stays at its default.
        /// </summary>
        public PropertyEditorInformation()
        {
        }
    }

}
