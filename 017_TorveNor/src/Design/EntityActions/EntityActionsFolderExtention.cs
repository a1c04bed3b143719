/*
 * Folder extension that records a type name for a folder of entity actions. After each save it
 * refreshes cached registration data and makes sure the folder's base flows exist.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [ORMEntity("entity_actions_fld_ext")]
    [DataContract]
    [ExtensionForType(typeof(Folder))]
    [Writable]
    [TorveNor.ServiceLayer.Utilities.Exportable()]
    public class EntityActionsFolderExtention : AbstractDefinedFolderExtention, IExtensionTypeFolderBehavior
    {
        [ORMField]
        string typeName;

        [DataMember]
        [WritableValue]
        public string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                typeName = value;
            }
        }

        public override void AfterSave()
        {
            // The cache is cleared before anything else, so later registration lookups rebuild
            // from stored data instead of entries cached before this save.
            TorveNor.Design.EntityActions.ConfigurationExtensionCache.ClearCache();
            base.AfterSave();
            
            // Base flows are not created while an import session is running or when no folder is
            // attached.
            if (this.GetEntity<Folder>() != null && !TorveNor.ServiceLayer.Utilities.ObjectsImporter.IsInImportSession)
            {
                EntityActionsFolderBehavior.EnsureBaseFlows(this.GetEntity<Folder>());
            }
        }
        
  
    }
}
