using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <inheritdoc />
    public class NumericRangeFilterEditorAttribute : PropertyEditorAttribute
    {
        /// <inheritdoc />
        public NumericRangeFilterEditorAttribute()
        : base(EDITOR_NAME, EDITOR_NAME)
        {

        }

        /// <summary>
        /// The editor name
        /// </summary>
        private static string EDITOR_NAME = "NumericRangeFilterEditor";
    }
}
