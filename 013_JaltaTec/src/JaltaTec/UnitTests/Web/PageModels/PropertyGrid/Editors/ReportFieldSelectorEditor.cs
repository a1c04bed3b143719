/*
 * Report field selector editor that adds nothing to the behavior of the type picker editor.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    internal class ReportFieldSelectorEditor : TypePickerEditor
    {
        public ReportFieldSelectorEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }
    }
}
