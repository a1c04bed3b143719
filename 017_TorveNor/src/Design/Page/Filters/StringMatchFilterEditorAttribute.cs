/*
 * Editor attribute that StringDataFilter places on StringFilterValue and also returns from
 * GetEditorAttribute.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    ///     Filter editor for string
    /// </summary>
    public class StringMatchFilterEditorAttribute : PropertyEditorAttribute
    {
        private const string EDITOR_NAME = "StringMatchFilterEditor";

        /// <inheritdoc />
        public StringMatchFilterEditorAttribute() : base(EDITOR_NAME, EDITOR_NAME)
        {
        }
    }
}
