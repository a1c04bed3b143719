/*
 * Base for designer-defined folder entities that builds Edit and Delete actions from the entity's
 * folder data structure and filters which actions are shown. GetActions fetches the structure by
 * this type's full name, checks the current account's effective permissions on the entity's
 * folder, and keeps the structure in a field. ShowAction reads that field, so its structure-based
 * Delete filtering applies only after GetActions has run and found a structure. Auto-attach on
 * export is always off.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using TorveNor.Design.EntityActions;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    [Exportable]
    public abstract class AbstractDefinedFolderEntity : AbstractFolderEntity, IPlatformEntityActionFilter, IConditionalAutoAttachExportable
    {
        public AbstractDefinedFolderEntity(string definitionId)
        {
        }
        public AbstractDefinedFolderEntity()
        {
        }

        /// <summary>
        /// Set only by GetActions when a structure with a data type name is found, and null before
        /// that.
        /// </summary>
        FolderEntityDataStructure structure;

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> list = new List<BaseActionType>();
            var ds = new ORM<FolderEntityDataStructure>().Fetch(this.GetType().FullName);
            // Permissions are read under a system context but for the current user's account, so
            // the result reflects that user's rights on this entity's folder.
            var folderPermissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
            var canEdit = (folderPermissions & FolderPermission.CanEdit) == FolderPermission.CanEdit;
            var canDelete = (folderPermissions & FolderPermission.CanDelete) == FolderPermission.CanDelete;
            // Without a structure or its data type name, or if that type cannot be found, the
            // returned array is empty.
            if (ds != null && !string.IsNullOrWhiteSpace(ds.DataTypeFullName))
            {
                structure = ds;

                var t = TypeUtilities.FindTypeByFullName(ds.DataTypeFullName, true);

                if (t != null)
                {
                    // Each action needs both the structure's switch and the matching permission
                    // bit. For example, ShowEditAction set without CanEdit gives no Edit action.
                    if(ds.ShowEditAction &&  canEdit) list.Add(new EditEntityAction(t, "Edit", "Edit"));
                    if(ds.ShowDeleteAction && canDelete) list.Add(new DeleteEntityAction(t, "Delete", "Delete"));
                }
            }
            return list.ToArray();
        }


        public bool ShowAction(IPlatformEntity entity, BaseActionType action)
        {
            // RunUserFlowWithDataAction instances are always shown, before any Delete filtering.
            if(typeof(RunUserFlowWithDataAction) == action.GetType())
            {
                return true; 
            }
            if((structure != null && !structure.ShowDeleteAction) && action.Name.StartsWith("Delete", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // An action named "Delete " followed by this entity's short name is hidden whatever
            // the structure says.
            if(action.Name == $"Delete {GetEntityShortName()}")
            {
                return false;
            }
            return true;
        }

        public bool IsAutoAttach()
        {
            return false;
        }
    }
}
