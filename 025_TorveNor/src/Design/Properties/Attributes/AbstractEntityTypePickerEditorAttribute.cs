/*
 * Restricts the type picker editor to the types accepted by the search filter named by this fully
 * qualified string.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public class AbstractEntityTypePickerEditorAttribute : TypePickerEditorAttribute
    {
        protected override string[] FilterNames => new[] { "TorveNor.ServiceLayer.Services.SearchFilters.AbstractEntityTypesFilter" };
    }
}
