/*
 * Folder behavior for the modules folder. It inherits permissions, can appear among recent
 * folders, and cannot be set, unset or made a root folder by users. Portal administrators and
 * accounts that can administrate the folder get a Clear Module action. Only subfolders and folder
 * access rights can be added to the folder. Two feature pages are appended to the base view pages,
 * and the second of them is the default page.
 */
using System;
using System.Collections.Generic;
using TorveNor.LicensingCore;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix;
using RenroNix.Modules;

namespace TorveNor.ServiceLayer.Services.Modules
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// Defines the behaviors for the modules folder
    /// </summary>
    public class ModulesFolderBehavior : SystemFolderBehavior
    {
        /// <summary>
        /// Determines how this folders permissions are handled
        /// </summary>
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override bool CanBeRecent => true;

        /// <summary>
        /// Provides a string for the folder type based on the folder object itself
        /// </summary>
        public override string GetFolderShortTypeName(Folder f)
        {
            return "Modules";
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Starts from the base class actions and treats a null base result as no actions.
            List<BaseActionType> result = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
            Account currentAccount = UserContextHolder.GetCurrent().GetAccount();
            // Clear Module is offered only when the current account holds the portal administrator
            // module right or has CanAdministrate permission on this folder.
            if (currentAccount.GetUserRights<PortalAdministratorModuleRight>() != null
                || FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, currentAccount, FolderPermission.CanAdministrate))
            {
                // Shows a drop-down of every module name from ModuleResource and passes the chosen
                // name to ClearModule as its answer argument.
                result.Add(new MakeStringSelectionAction("Clear Module", null, ClearModule, MakeSelectionType.DropDown, "Clear Module Entities", "Module Name",
            "Clear", null, ModuleResource.AllModuleNames)
                {
                    DisplayType = ActionDisplayType.Primary
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Deletes each resource recorded for the chosen module, one at a time. The entityid
        /// argument is not used, and a null resource list means there is nothing to delete.
        /// </summary>
        private void ClearModule(AbstractUserContext usercontext, string entityid, string answer)
        {
            ModuleResource[] moduleResources = ModuleResource.GetAllModuleResources(answer);
            if (moduleResources == null)
            {
                return;
            }
            foreach (var moduleResource in moduleResources)
            {
                moduleResource.Delete();
            }
        }
        /// <summary>
        /// Only subfolders can be removed from this folder; any other entity is refused, and a null
        /// entity throws.
        /// </summary>
        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
                throw new ArgumentNullException("folderEntity");
            return folderEntity is Folder;
        }

        /// <summary>
        /// Subfolders and folder access rights can be added; every other entity type is refused,
        /// and a null entity throws.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
                throw new ArgumentNullException("folderEntity");
            if (folderEntity is Folder || folderEntity is AbstractFolderAccessRight)
                return true;
            return false;


        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }


        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> configurationList = new List<ViewPageData>();
            // Keeps every base page and appends two feature pages. "Installed Features" has Order
            // -200 and "Decisions Features" has Order -100, so the first has the lower order
            // value.
            configurationList.AddRange((IEnumerable<ViewPageData>)base.GetViewPages(folder));
            configurationList.Add((ViewPageData)new SilverlightPortalPage()
            {
                ConfigurationStorageID = "ebeed62f-d4ab-410b-9529-51a98bf5c306",
                ViewPageName = "Installed Features",
                DisplayType = new DisplayType[3]
        {
          DisplayType.Silverlight,
          DisplayType.Html,
          DisplayType.HtmlWithSilverlight
        },
                Order = -200
            });
            configurationList.Add((ViewPageData)new SilverlightPortalPage()
            {
                ConfigurationStorageID = "07096cbd-d26d-11ea-9c00-28f10e26f2c1",
                ViewPageName = "Decisions Features",
                DisplayType = new DisplayType[3]
        {
          DisplayType.Silverlight,
          DisplayType.Html,
          DisplayType.HtmlWithSilverlight
        },
                Order = -100
            });
            return configurationList.ToArray();
        }

        public override string GetDefaultPageName(Folder folder)
        {
            // The name matches the ViewPageName of the second page added in GetViewPages, so that
            // page is the one opened by default.
            return "Decisions Features";
        }
    }
}
