/*
 * Type picker editor attribute that limits choices through a single abstract entity types search
 * filter, named by its full type name.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public class AbstractEntityTypePickerEditorAttribute : TypePickerEditorAttribute
    {
        protected override string[] FilterNames
        {
            get
            {
                return new[]
                    {
                        "TorveNor.ServiceLayer.Services.SearchFilters.AbstractEntityTypesFilter"
                    };
            }
        }
    }
}
