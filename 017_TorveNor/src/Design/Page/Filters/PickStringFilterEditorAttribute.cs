/*
 * Marks a property for the PickStringFilterEditor, passing the same constant as both
 * base-constructor arguments.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <inheritdoc />
    public class PickStringFilterEditorAttribute : PropertyEditorAttribute
    {
        private const string EDITOR_NAME = "PickStringFilterEditor";

        /// <inheritdoc />
        public PickStringFilterEditorAttribute() : base(EDITOR_NAME, EDITOR_NAME)
        {
        }
    }
}
