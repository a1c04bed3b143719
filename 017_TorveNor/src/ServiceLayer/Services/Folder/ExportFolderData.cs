/*
 * Holds the options for exporting one folder, edited in a property editor: four Setup flags that
 * all default to true, and the target module name chosen from a dropdown.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using RenroNix;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The folder is fixed when the object is constructed. Only the flags and the module name can
    /// be changed afterwards.
    /// </summary>
    public class ExportFolderData
    {
        private TorveNor.ServiceLayer.Services.Folder.Folder f;
        private string putItemsInModuleName;
        /// <summary>
        /// All four flags start as true, so an export includes subfolders, hidden items and
        /// dependencies, and leaves out history folders, unless the user changes them.
        /// </summary>
        private bool includeSubFolders = true;
        private bool excludeHistoryFolders = true;
        private bool includeHiddenItems = true;
        private bool includeDependencies = true;

        public ExportFolderData(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            this.f = f;
        }

        [PropertyHidden]
        public TorveNor.ServiceLayer.Services.Folder.Folder Folder
        {
            get { return f; }
        }

        [PropertyClassification("Setup")]
        public bool IncludeSubFolders
        {
            get { return includeSubFolders; }
            set { includeSubFolders = value; }
        }

        [PropertyClassification("Setup")]
        public bool ExcludeHistoryFolders
        {
            get { return excludeHistoryFolders; }
            set { excludeHistoryFolders = value; }
        }

        [PropertyClassification("Setup")]
        public bool IncludeHiddenItems
        {
            get { return includeHiddenItems; }
            set { includeHiddenItems = value; }
        }

        [PropertyClassification("Setup")]
        public bool IncludeDependencies
        {
            get { return includeDependencies; }
            set { includeDependencies = value; }
        }

        /// <summary>
        /// The dropdown is filled from the ModuleNames property, which is named in the attribute.
        /// </summary>
        [SelectStringEditor("ModuleNames", SelectStringEditorType.DropdownList,true)]
        [PropertyClassification("Setup")]
        public string PutItemsInModuleName
        {
            get { return putItemsInModuleName; }
            set { putItemsInModuleName = value; }
        }

        /// <summary>
        /// Reads ModuleResource.AllModuleNames on every get, so the list shows the modules that
        /// exist at that moment.
        /// </summary>
        [PropertyHidden(true)]
        public string[] ModuleNames
        {
            get { return ModuleResource.AllModuleNames; }
        }
    }
    
}
