/*
 * A check-list editor with neither fixed values nor a source property, so its "values" editor data
 * entry is null.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class SelectFolderTypesEditorAttribute : StringListAttribute
    {
        public SelectFolderTypesEditorAttribute()
            : base()
        { }
    }
}
