/*
 * Decides which actions the hosting databases folder offers and when it is shown. GetFolderActions
 * filters the proposed actions in three passes, so the result lists export, import and portal-URL
 * actions first, then folder-URL and home-page actions, then navigation and Open actions, and last
 * the Add Database action for accounts with edit rights. Users cannot assign this behavior, and
 * visibility follows HostingFolder.IsHostingVisible.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class HostingDatabasesFolderBehavior : DefaultFolderBehavior
    {
        #region Implementation

        /// <summary>
        /// The lookup runs under a new SystemUserContext but is made for the current account's ID,
        /// so the permission reflects that account on this folder.
        /// </summary>
        override public BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The permission read here gates the Add Database action below.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID,
                UserContextHolder.GetCurrent().GetAccount().AccountID);


            List<BaseActionType> actions = new List<BaseActionType>();
            // Any proposed action that matches none of the three passes is dropped from this
            // folder's list.
            actions.AddRange(proposedActions.Where(a =>
                    a.Name == "Export" ||
                    a.GetType() == typeof(ImportExport.ImportEntitiesAction) ||
                    a.GetType() == typeof(SendPortalUrlAction)
            ));
            actions.AddRange(proposedActions.Where(a =>
                    a.Name == "Get Folder Url" || a.Name == "Make this My Home Page"
            ));
            // Subtypes of NavigateToFolderAction are kept as well as exact matches, since
            // IsAssignableFrom is used instead of a type comparison.
            actions.AddRange(proposedActions.Where(a =>
                    typeof(NavigateToFolderAction).IsAssignableFrom(a.GetType()) || a.Category == "Open"
            ));

            // Add Database is appended only with Write permission, like the Add Flow entries in
            // the events folder.
            if ((permission & FolderPermission.CanEdit) == FolderPermission.CanEdit)
                actions.Add(new AddEntityAction(typeof(HostingDatabase), "Add Database", "Add Database", "Database Connection Information"));
            return actions.ToArray();
        }

        /// <summary>
        /// False keeps this behavior from being offered as a user choice for a folder.
        /// </summary>
        public override bool CanBeSetByUser()
        {
            return false;
        }


        /// <summary>
        /// The folder passed in is ignored; visibility depends only on
        /// HostingFolder.IsHostingVisible.
        /// </summary>
        public override bool IsVisible(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            return HostingFolder.IsHostingVisible();
        }

        #endregion Implementation
    }
}
