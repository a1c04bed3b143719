/*
 * Folder behavior for a client's app store folders. It always allows forms, inherits permissions,
 * may appear among recent items and cannot be unset. GetFolderActions starts from the base actions
 * and adds an install-from-store flow action unless deployment lock is on. It then brings over
 * chosen proposed actions by name or category. On the "SERVICE CATALOG FOLDER" folder it also
 * offers Create Folder without the option to create designer projects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.EntityActions;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DesignerRepository
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// Defines the folder behavior for Client's appstore folders
    /// </summary>
    public class ClientAppStoreFolderBehavior : SystemFolderBehavior
    {
		public override bool IsFormAvailableInDisplayType(Folder folder, DisplayType type)
		{
            return true;
		}
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {

                return FolderPermissionBehavior.InheritPermissions;
            }
        }
        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null base result is treated as an empty list.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
            AbstractUserContext ctx = UserContextHolder.GetCurrent();
            var effectivePerm = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, ctx.GetAccount().AccountID);

            if (!Settings.GetSettings().DeploymentLockEnabled)
            {
                actions.Add(new RunUserFlowWithDataAction("Application and Template Store", "Install a new application", "Import/Export", "7e425437-0a07-4371-8227-252534049c53", new DataPair[] { new DataPair("targetFolderId", folder.FolderID) }, false));
            }
            // Each filter skips actions already in the list, so an action matched by base or by an
            // earlier filter is not added twice.
            actions.AddRange(proposedActions.Where(a => a.Name == "Export" && (!actions.Contains(a))));
            actions.AddRange(proposedActions.Where(a => a.Name.Contains("Permission") && (!actions.Contains(a))));
            actions.AddRange(proposedActions.Where(a => a.Name.Contains("Pinned") && (!actions.Contains(a))));
            actions.AddRange(proposedActions.Where(a => a.SubCategory != null && a.SubCategory.Contains("Integration") && (!actions.Contains(a))));
            actions.AddRange(proposedActions.Where(a => a.Category != null && a.Category.Contains("Repository") && (!actions.Contains(a))));
            foreach (BaseActionType action in proposedActions)
            {
                CreateFolderAction cfa = action as CreateFolderAction;
                // Only a plain "Create Folder" with a blank category qualifies, and only on that
                // one folder id. The proposed action itself is changed, so that it refreshes the
                // owning folder and reports that it adds a Folder.
                if (cfa != null && action.Name == "Create Folder" && string.IsNullOrWhiteSpace(action.Category) && folder.FolderID == "SERVICE CATALOG FOLDER")
                {
                    cfa.CanCreateDesignerProject = false;
                    action.RefreshScope = ActionRefreshScope.OwningFolder;
                    action.ActionAddsType = typeof(Folder);
                    actions.Add(action);
                }
            }
            return actions.ToArray();
        }

        public override bool CanBeUnset()
        {
            return false;
        }
        public override DataPair[] GetAdditionalFolderViewData(Folder f)
        {
            // Returns the base data unchanged as a new array.
            List<DataPair> collection = new List<DataPair>(base.GetAdditionalFolderViewData(f));
            return collection.ToArray();
        }
    }
}
