using TorveNor.ServiceLayer.NORMALIZED_TABLES;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.TreeViewNode;
using TorveNor.ServiceLayer.Actions.System;
using TorveNor.Utilities;
using TorveNor.Utilities.Types;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// A check list with no values and no source property, unless GetValues is overridden.
    /// </summary>
    public class SelectFolderTypesEditorAttribute : StringListAttribute
    {
        public SelectFolderTypesEditorAttribute()
            : base()
        { }
    }
}
