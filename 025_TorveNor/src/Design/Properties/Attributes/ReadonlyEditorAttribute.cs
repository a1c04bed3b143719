namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// if a type's property has the [ReadonlyEditor()] attribute, it will be read-only
    /// </summary>
    public sealed class ReadonlyEditorAttribute : PropertyEditorAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadonlyEditorAttribute"/> class.
        /// </summary>
        public ReadonlyEditorAttribute():base("default:readonly")
        {
        }
    }
}
