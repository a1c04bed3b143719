using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Editor of a count filter value; uses the same name for the editor class and the MVC editor.
    /// </summary>
    public class CountFilterEditorAttribute : PropertyEditorAttribute
    {
        public CountFilterEditorAttribute()
        : base(EDITOR_NAME, EDITOR_NAME)
        {

        }

        /// <summary>
        /// The editor name
        /// </summary>
        private static string EDITOR_NAME = "CountFilterEditor";
    }
}
