/*
 * Attribute that binds a property to the ChartEntryFilterEditor, passing that name for both base
 * arguments.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public class ChartEntryFilterEditorAttribute : PropertyEditorAttribute
    {
        private static string EDITOR_NAME = "ChartEntryFilterEditor";

        public ChartEntryFilterEditorAttribute() : base(EDITOR_NAME, EDITOR_NAME) {}
    }
}
