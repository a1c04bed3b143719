/*
 * Configures folders that hold named sessions. They inherit permissions, can appear among recent
 * items, can't be unset, use the memory cache for every type, and show one fixed "Named Sessions"
 * page, which is also the default page. GetFolderActions keeps only the navigation actions from
 * those proposed. It adds an "Add Named Session" action when the current account's effective
 * permission on the folder includes CanAdd.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.ServiceLayer.Utilities
{
    internal class NamedSessionFolder : SystemFolderBehavior
    {

        public override FolderPermissionBehavior PermissionBehavior { get { return FolderPermissionBehavior.InheritPermissions; } }

        public override bool CanBeRecent { get { return true; } }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> ret = new List<BaseActionType>();
            
            ret.AddRange (proposedActions.Where(a => a is NavigateToFolderAction));
            // The permission is read through a system context but for the current account's ID.
            // The mask comparison passes only when every CanAdd bit is present.
            if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID) & FolderPermission.CanAdd) == FolderPermission.CanAdd)
            {
                // The add action is shown as a primary action.
                ret.Add(new AddEntityAction(typeof(NamedSession), "Add Named Session", "", "Add Named Session") { DisplayType = ActionDisplayType.Primary });
            }

            return ret.ToArray();

        }

        public override bool CanBeUnset()
        {
            return false;
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            return new ViewPageData[] { new SilverlightPortalPage { ConfigurationStorageID = "a2b262e4-5692-11eb-9c03-28f10e26f2c1", ViewPageName = "Named Sessions", DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight, DisplayType.HtmlTablet, DisplayType.HtmlMobile } } };
        }

        public override string GetDefaultPageName(Folder folder)
        {
            // Same string as the ViewPageName of the single page returned by GetViewPages.
            return "Named Sessions";
        }

    }
}
