/*
 * Narrows the inherited type picker by overriding FilterNames with one search filter name. The
 * type list, folder and editor still come from TypePickerEditorAttribute's parameterless
 * constructor, which the implicit constructor calls.
 */
using NorbeTix;

using NorbeTix.UI.Design.Interfaces;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes.Internal;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    public class AbstractEntityTypePickerEditorAttribute : TypePickerEditorAttribute
    {
        protected override string[] FilterNames
        {
            get
            {

                return new string[] { "TorveNor.ServiceLayer.Services.SearchFilters.AbstractEntityTypesFilter" };
            }
        }
    }
}
