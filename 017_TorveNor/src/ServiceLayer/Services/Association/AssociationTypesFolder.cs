/*
 * Gives the system folder for association types its behaviour. It accepts only association types
 * and folder access rights, and it lets any entity be removed. It also offers an "Add Association
 * Type" form to accounts that can administrate the folder. On submit, the form's callback turns
 * the AssociationTypeParams into a primary AssociationType and, for a bidirectional request, a
 * linked inverse type with from and to swapped. It registers them in order through
 * AssociationService.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Association
{
    public class AssociationTypesFolder : SystemFolderBehavior
    {
        /// <summary>
        /// This value is the same string given to RestrictEntityFolder on AssociationType, and
        /// BeforeSave uses it as the default folder.
        /// </summary>
        public const string ASSOCIATION_TYPE_FOLDER_ID = "ASSOCIATION TYPE FOLDER";
        public const string FOLDER_NAME = "Association Types";

        /// <summary>
        /// A null entity throws instead of returning false; only AssociationType and
        /// AbstractFolderAccessRight instances may be added.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
            {
                throw new ArgumentNullException("folderEntity");
            }
            if (folderEntity is AssociationType 
                || folderEntity is AbstractFolderAccessRight)
            {
                return true;
            }
            return false;
        }
        
        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType [] types)
        {
            // A null result from the base is treated as an empty array, so the list below can
            // always be appended to.
            List<BaseActionType> result = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
            // Permission is checked against the account of the thread's current user context, not
            // a context passed in by the caller.
            if (FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanAdministrate))
            {
                // Submitting the form with a fresh AssociationTypeParams calls SaveAssociationType
                // with the filled object.
                result.Add(new EditObjectAction(typeof(AssociationTypeParams), "Add Association Type", "To add association type", "Add AssociationType", new AssociationTypeParams(), null, SaveAssociationType)
                               { DisplayType = ActionDisplayType.Primary, OkActionName = "SAVE", CancelActionName = null });
            }
            return result.ToArray();
        }

        public void SaveAssociationType(AbstractUserContext userContext, object associationTypeparams)
        {
            // The direct cast throws InvalidCastException if the callback receives any object
            // other than AssociationTypeParams.
            AssociationTypeParams aparams = (AssociationTypeParams) associationTypeparams; 
            AssociationType primaryType = new AssociationType
                                              {
                                                  RoleName = aparams.RoleName, 
                                                  FromTypeName = aparams.FromTypeName, 
                                                  LookFromTypeSubclasses = aparams.LookFromTypeSubclasses,
                                                  FromExtensionTypeName = aparams.FromExtensionTypeName, 
                                                  LookFromExtensionSubclasses = aparams.LookFromExtensionSubclasses,
                                                  ToTypeName = aparams.ToTypeName, 
                                                  LookForTypeSubclasses = aparams.LookForTypeSubclasses,
                                                  ToExtensionTypeName = aparams.ToExtensionTypeName, 
                                                  LookForExtensionSubclasses = aparams.LookForExtensionSubclasses,
                                                  EntityFolderID = ASSOCIATION_TYPE_FOLDER_ID
                                              };
            AssociationType inversedType = null;
            // SelfRelated is checked first, so the type becomes its own inverse even when
            // IsBidirectional is false, and no second type is built.
            if (aparams.SelfRelated)
            {
                primaryType.RelatedAssociationType = primaryType;
            }
            else if (aparams.IsBidirectional && !string.IsNullOrEmpty(aparams.InverseRoleName))
            {
                // The inverse type copies every type name and subclass flag from the opposite
                // side, so its from side is the primary's to side and the reverse.
                inversedType = new AssociationType
                                   {
                                       FromTypeName = aparams.ToTypeName, 
                                       LookFromTypeSubclasses = aparams.LookForTypeSubclasses,
                                       FromExtensionTypeName = aparams.ToExtensionTypeName, 
                                       LookFromExtensionSubclasses = aparams.LookForExtensionSubclasses,
                                       ToTypeName = aparams.FromTypeName, 
                                       LookForTypeSubclasses = aparams.LookFromTypeSubclasses,
                                       ToExtensionTypeName = aparams.FromExtensionTypeName, 
                                       LookForExtensionSubclasses = aparams.LookFromExtensionSubclasses
                                   };
                inversedType.RoleName = aparams.InverseRoleName;
                inversedType.EntityFolderID = ASSOCIATION_TYPE_FOLDER_ID;

                // Linking works before either object is saved because each already has a GUID from
                // its constructor; each one stores the other's ID.
                inversedType.RelatedAssociationType = primaryType;
                primaryType.RelatedAssociationType = inversedType;
            }
            
            // The primary is added before the inverse, and the inverse is added only when the
            // bidirectional branch created one.
            AssociationService.Instance.AddAssociationType(userContext, primaryType);
            if (inversedType != null)
            {
                AssociationService.Instance.AddAssociationType(userContext, inversedType);
            }
        }
        
        /// <summary>
        /// The folder takes its permissions from its parent instead of defining its own.
        /// </summary>
        public override FolderPermissionBehavior PermissionBehavior
        {
            get { return FolderPermissionBehavior.InheritPermissions; }
        }
    }
}
