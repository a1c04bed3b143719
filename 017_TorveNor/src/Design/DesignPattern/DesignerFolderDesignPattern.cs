/*
 * ORM record that marks a declared interface as a default design pattern of a designer folder.
 * Each record is hidden, lives in the folder it applies to and stores the interface id, and the
 * interface itself is loaded lazily on first use. BeforeSave uses the static Fetch query to reject
 * a second new record for the same interface and folder. The other static queries find records by
 * interface or by folder. GetActions adds an edit action for the interface and the
 * create-from-pattern actions built by DesignPatternActions.
 */
using System.Collections.Generic;
using System.Linq;
using static TorveNor.Utilities.Extenders;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.Design.DesignPattern
{
    [ORMEntity]
    [Writable]
    public class DesignerFolderDesignPattern : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id = System.Guid.NewGuid().ToString();
        public string ID
        {
            get { return id; }
        }

        [ORMField]
        [WritableValue]
        private string declaredInterfaceId; 
        
        /// <summary>
        /// Shared by the static queries below.
        /// </summary>
        private static ORM<DesignerFolderDesignPattern> orm = new ORM<DesignerFolderDesignPattern>();

        /// <summary>
        /// Filled by the constructor or on the first read of DeclaredInterface. The object itself
        /// is not a stored field.
        /// </summary>
        private DeclaredInterface declaredInterface;

        public DesignerFolderDesignPattern() { }

        public DesignerFolderDesignPattern(DeclaredInterface definition, string folderId)
        {
            // The folder must exist, otherwise FolderNotFoundException is thrown with the missing
            // id.
            if (!Exists<Folder>(folderId))
            {
                throw new FolderNotFoundException() { FolderID = folderId };
            }
            
            declaredInterfaceId = definition.Id;
            declaredInterface = definition;
            EntityFolderID = folderId;
            // The record is hidden, and its name is the prefix plus the interface name, for
            // example "[Default Design Pattern] Invoice".
            Hidden = true;
            EntityName = "[Default Design Pattern] " + definition.EntityName;
        }

        public string DeclaredInterfaceId
        {
            get { return declaredInterfaceId; }
        }

        public DeclaredInterface DeclaredInterface
        {
            get
            {
                // If the fetch finds nothing, the field stays null and each later read queries
                // again.
                if (this.declaredInterface == null)
                {
                    this.declaredInterface = new ORM<DeclaredInterface>().Fetch(DeclaredInterfaceId);
                }

                return this.declaredInterface;
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            // Only new records are checked, so re-saving an existing record does not clash with
            // itself.
            if (IsNew() && Fetch(DeclaredInterface, EntityFolderID) != null)
            {
                throw new BusinessRuleException("Designer Pattern is already set as default for folder: " + EntityFolderID);
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> list = new List<BaseActionType>(base.GetActions(userContext, types));
            if (DeclaredInterface != null)
            {
                list.Add(new EditObjectAction(typeof(DeclaredInterface), "Edit Design Pattern", "Edits definition", "Edit Design Pattern",
                    () => DeclaredInterface, (u, obj) =>
                    {
                        var definition = obj as DeclaredInterface;
                        if (definition != null)
                        {
                            definition.Store();
                        }
                    })
                { IsDefaultGridAction = true }
                );
                // Create actions target the interface's own folder from GetFolder, not this
                // record's folder.
                list.AddRange(DesignPatternActions.GetActionsToCreateFromPattern(this.DeclaredInterface, this.DeclaredInterface.GetFolder()));
            }

            return list.ToArray();
        }

        public static DesignerFolderDesignPattern Fetch(DeclaredInterface definition, string folderId)
        {
            // folderId is asserted before querying. The definition is also dereferenced for its
            // Id.
            folderId.AssertArgument(nameof(folderId));
            return orm.Fetch(
                new[]
                {
                    new FieldWhereCondition("declared_interface_id",
                        QueryMatchType.Equals, definition.Id),
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                }
                ).FirstOrDefault();
        }

        public static IEnumerable<DesignerFolderDesignPattern> FetchForInterface(DeclaredInterface definition, bool includeDeleted = false)
        {
            // Deleted records are included only when includeDeleted is true.
            return orm.Fetch(
                new[]
                {
                    new FieldWhereCondition("declared_interface_id",
                        QueryMatchType.Equals, definition.Id),
                },
                includeDeleted);
        }


        public static IEnumerable<DesignerFolderDesignPattern> FetchValidInFolder(string folderId)
        {
            // Records whose interface cannot be loaded are filtered out, and each check may
            // trigger a fetch.
            return orm.Fetch(
                new[]
                {
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                })
                .Where(df => df.DeclaredInterface != null);
        }
    }
}
