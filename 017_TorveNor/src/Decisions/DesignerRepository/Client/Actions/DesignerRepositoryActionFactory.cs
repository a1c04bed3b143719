/*
 * Builds the context-menu actions for the designer repository on a platform entity, and returns an
 * empty array whenever a guard fails. Non-ORM targets get nothing, and neither do targets under an
 * active deployment lock, a non-studio portal without export visibility, or a place under the
 * repository root or a user home folder. Unless the server is a hosted development instance or
 * ShowRepositoryActions is on, only simple add or remove project actions are offered. Otherwise, a
 * folder entity the user may change, as a designer or admin, gets checkin, update, diff, revert,
 * dependency, checkout and server-link actions. Exceptions inside are swallowed and whatever was
 * collected is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Folder.FolderUserActions;
using TorveNor.ServiceLayer.Utilities;
using Decisions.DesignerRepository.Client.Service;
using RenroNix;

namespace Decisions.DesignerRepository.Client.Actions
{
    public class DesignerRepositoryActionFactory : IEntityActionFactory
    {
        public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId)
        {
            var actions = new List<BaseActionType>();

            // Every later step needs an ORM key or a folder, so other entities get no actions.
            if (!(target is BaseORMEntity))
                return actions.ToArray();
           
            // While a deployment lock is on, no repository action is offered at all.
            if(Settings.GetSettings().DeploymentLockEnabled)
                return actions.ToArray();

            // Outside the studio portal, actions appear only when ExportActions is
            // StudioAndUserPortal.
            if ((!userContext.StudioPortal && DesignerSettings.Instance.ExportActions != StudioVisibilityPolicy.StudioAndUserPortal))
                return actions.ToArray();

            // Set once a module resource is found in the simple branch. The catch block logs only
            // when it is true, so failures before that point pass silently.
            bool isInModule = false;
            try
            {
                // Entities already inside the repository server tree or in a user's home folder
                // are excluded from both branches below.
                if (TargetIsServerEntity(target) || TargetFromUserHomeFolder(target))
                    return actions.ToArray();

                // Both conditions must hold: a Development server type on a HostedInstance. Either
                // this or ShowRepositoryActions switches to the full repository menu.
                bool inHostedLocal = Settings.GetSettings().GetServerType() == ServerType.Development
                    && Settings.InstanceSettings.TypeOfInstance == InstanceType.HostedInstance;
                var clientSettings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
                if (!inHostedLocal && !clientSettings.ShowRepositoryActions)
                {
                    // Looks up whether this entity id and type are registered in a project; a
                    // non-null result means the entity already belongs to a module.
                    var moduleResource = ModuleResource.GetModuleResources(entityId, target.GetType().FullName);
                    if (moduleResource != null)
                    {
                        isInModule = true;
                        actions.Add(new RunFlowWithDataAction($"Remove from Project [{moduleResource.ModuleName}]", "Remove From Project", "Import/Export", "9a71c902-0861-11e6-bf74-2c56dc3a68d2",
                                new DataPair[] {
                                new DataPair("entityId", ORMPrimaryKeyFieldAttribute.GetKeyOnObject(target, false)), 
                                new DataPair("typeName",target.GetType().FullName),
                                new DataPair("moduleName",moduleResource.ModuleName) }, false)
                            {RefreshScope = ActionRefreshScope.Tree});
                        actions.Add(DesignerProjectFolder.GetCreateProjectDocForModuleAction(moduleResource.ModuleName, "Import/Export"));
                    }
                    else if (AllowAddToProject(target))
                    {
                        actions.Add(new RunFlowWithDataAction("Add To Project", "Add To Project", "Import/Export", "ff663d06-2849-4c62-9d9e-15d85b7a576c",
                                new DataPair[] {
                                new DataPair("id",ORMPrimaryKeyFieldAttribute.GetKeyOnObject(target, false)),
                                new DataPair("typeName",target.GetType().FullName) }, false)
                        );
                    }
                    // The simple menu ends here, and it needs neither a repository URL nor a
                    // permission check.
                    return actions.ToArray();
                }

                // Without a service location the repository actions cannot be built, so a warning
                // is logged and an empty array returned; no action has been added by this point.
                if (string.IsNullOrEmpty(clientSettings.ServiceLocation))
                {
                    log.Warn("Repository URL missing on Repository Settings");
                    return new BaseActionType[0];
                }

                // Only folder entities get the full menu; other targets fall through to an empty
                // result.
                var folderEntity = target as AbstractFolderEntity;
                if (folderEntity != null)
                {
                    string folderId;
                    // A Folder is itself the location, so its own FolderID is used; any other
                    // folder entity uses the folder that contains it.
                    if (folderEntity is Folder)
                        folderId = ((Folder) folderEntity).FolderID;
                    else
                        folderId = folderEntity.EntityFolderID;

                    FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(UserContextHolder.GetCurrent(), folderId,userContext.GetAccount().AccountID);
                    // Administrators pass outright, and others need bit 8 or bit 64 in the
                    // effective permission. Example: permission 72 gives 72 & 8 = 8, so true;
                    // permission 4 gives 0 for both masks, so false.
                    bool writeOrControl = (userContext.GetAccount().IsAdministrator() || (8 == ((int) permission & 8)) || (64 == ((int) permission & 64)));
                    // The account must also be in the designers or administrators group, and both
                    // this and the permission check must pass.
                    bool isDesignerOrAdmin = userContext.GetAccount().GetGroupsForCurrentAccount().Where(g => g.GroupId == "DESIGNERS GROUP" || g.GroupId == "ADMINISTRATORS GROUP").Any();
                    if (writeOrControl && isDesignerOrAdmin)
                    {
                        // Accounts qualify only when the folder id is CLIENT_REPOSITORY_FOLDER_ID;
                        // every other type qualifies in any folder.
                        if (folderId == "CLIENT_REPOSITORY_FOLDER_ID" || target.GetType() != typeof(Account))
                        {
                            // Actions that change a project are offered only for types
                            // WritableHelper reports as writable; the server link below does not
                            // depend on this check.
                            if (WritableHelper.IsWritable(target.GetType()))
                            {
                                // An empty module name means the entity is in no project yet, so
                                // only the two add actions are built.
                                string moduleName = DesignerRepositoryClientService.GetModuleNameForEntity(folderEntity.GetPrimaryKeyValue(false));
                                if (string.IsNullOrEmpty(moduleName))
                                {
                                    actions.Add(new RunFlowWithDataAction("Add To Project", "Add To Project", "Designer Repository", "ff663d06-2849-4c62-9d9e-15d85b7a576c", 
                                                                          new DataPair[] {
                                                                          new DataPair("id", folderEntity.GetPrimaryKeyValue(false)),
                                                                          new DataPair("typeName",target.GetType().FullName) }, false) 
                                                                            { RefreshScope = ActionRefreshScope.Self, Order = 1});
                                    actions.Add(new RunFolderFlowGroupAction("Add to Project","Add all to Project","Designer Repository","fdfbdff0-98ad-11e7-9bda-28f10e26f2c1"){AllowSingleActions = false});

                                }
                                else 
                                {
                                    // The branch is looked up per module for this user and passed
                                    // to each project action below, so all of them work on the
                                    // same branch.
                                    string branchName = DesignerRepositoryClientService.Instance.GetBranchForModule(userContext,moduleName);

                                    // Orders 1 to 7 fix the menu order of the project actions.
                                    actions.Add(new RunFlowWithDataAction($"Checkin Changes for Project [{moduleName}]", "Commit/Send Changes to Server", "Designer Repository", "5f548e9e-6777-11e5-bf2d-d850e6bbcdbe",
                                                            new DataPair[] {
                                                            new DataPair("moduleName", moduleName),
                                                            new DataPair("branchName", branchName) }, false) { Order = 1 });

                                    // Reuses the checkout flow id, but with module and branch
                                    // filled in, so the update targets this project.
                                    actions.Add(new RunFlowWithDataAction($"Checkout Updates for Project [{moduleName}] from Repository", "Update from Server", "Designer Repository","2fe4baff-522b-11e5-bf23-d850e6bbcdbe",
                                                            new DataPair[] {
                                                            new DataPair("parentFolderId", folderId),
                                                            new DataPair("moduleName", moduleName),
                                                            new DataPair("branchName", branchName) }, false) { Order = 2 });

                                    actions.Add(new RunFlowWithDataAction($"Show Project [{moduleName}] Differences", "Project Differences", "Designer Repository", "db45381a-771d-11e5-bf34-d850e6bbcdbe",
                                                            new DataPair[] {
                                                            new DataPair("moduleName", moduleName),
                                                            new DataPair("branchName", branchName) }, false) { Order = 3 });

                                    actions.Add(new RunFlowAction("Show All Recent Changes", "Designer Repository", "754578b6-396b-4e6f-868f-f34965d70af3", "Projects Differences") { Order = 4 });

                                    actions.Add(new RunFlowWithDataAction($"Revert Changes in Project [{moduleName}]", "Revert ", "Designer Repository", "7e730407-ac23-4247-9646-cdaeb406f611",
                                                            new DataPair[] {
                                                            new DataPair("moduleName", moduleName),
                                                            new DataPair("branchName", branchName),
                                                            new DataPair("folderId", folderId) }, false) { Order = 5 });

                                    actions.Add(new RunFlowWithDataAction($"Add Dependencies to [{moduleName}]", "Add Dependencies", "Designer Repository", "8796de6f-9078-422f-b131-3c7980d7d545",
                                                            new DataPair[] {
                                                            new DataPair("id", folderEntity.GetPrimaryKeyValue(false)),
                                                            new DataPair("typeName", target.GetType().FullName),
                                                            new DataPair("moduleName", moduleName),
                                                            new DataPair("branchName", branchName) }, false) { Order = 6 }); 
                                    
                                    // Uses the Tree refresh scope, as the removal in the simple
                                    // menu does.
                                    actions.Add(new RunFlowWithDataAction($"Remove from Project [{moduleName}]", "Remove From Project", "Designer Repository", "9a71c902-0861-11e6-bf74-2c56dc3a68d2", 
                                                            new DataPair[] {
                                                            new DataPair("entityId",ORMPrimaryKeyFieldAttribute.GetKeyOnObject(target, false)),
                                                            new DataPair("typeName", target.GetType().FullName),
                                                            new DataPair("moduleName", moduleName) }, false) { Order = 7 , RefreshScope = ActionRefreshScope.Tree}); 
                                }
                                // Added for every writable target, in a project or not; null
                                // module and branch run the same flow as the update action without
                                // a preset project.
                                actions.Add(new RunFlowWithDataAction("Checkout Project", "Checkout", "Designer Repository", "2fe4baff-522b-11e5-bf23-d850e6bbcdbe", 
                                                            new DataPair[] {
                                                            new DataPair("parentFolderId", folderId),
                                                            new DataPair("moduleName", null),
                                                            new DataPair("branchName",null) }, false) { Order = 8 });
                            }
                            
                            // Offered to any user who passed the permission checks, even for types
                            // that are not writable.
                            string repositoryURL = GetRepositoryURL(clientSettings.ServiceLocation, userContext);
                            if (repositoryURL != null)
                            {
                                actions.Add(new OpenUrlAction("Open Repository Server","Open Repository Server", "Designer Repository", repositoryURL) { Order = 9 });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {   
                // Only entities found in a project log errors: one warning filtered for
                // duplicates, with the exception itself at debug level. Actions added before the
                // failure are still returned.
                if (isInModule)
                {
                    log.WarnFilteredForDuplicates("Error getting Designer Repository URL or Credentials.  (Debug logging shows more detail)");
                    log.Debug(ex, "Error getting Designer Repository URL or Credentials.");
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Joins the configured location and the repository root id: a location X yields
        /// X/?FolderId= followed by ServiceRepositoryConstants.ROOT_FOLDER_ID.
        /// </summary>
        private string GetRepositoryURL(string serverLocation, AbstractUserContext userContext)
        {
            return $"{serverLocation}/?FolderId={ServiceRepositoryConstants.ROOT_FOLDER_ID}";
        }

        /// <summary>
        /// Walks up the parent folders and returns true if any ancestor is the repository root
        /// folder. Module settings count as server entities outright, and an entity with no folder
        /// id never does.
        /// </summary>
        private bool TargetIsServerEntity(IPlatformEntity target)
        {
            var entity = target as AbstractFolderEntity;
            if (entity == null)
                return false;

            if (entity.EntityFolderID == null)
                return false;

            if (entity is AbstractModuleSettings)
                return true;
            
            Folder parentFolder = entity.GetFolder();           
            while (parentFolder != null)
            {
                if (parentFolder.FolderID == ServiceRepositoryConstants.ROOT_FOLDER_ID)
                    return true;

                parentFolder = parentFolder.GetFolder();
            }
            return false;
        }

        /// <summary>
        /// The same upward walk, matching USERS HOME FOLDER at any depth, so items nested anywhere
        /// under a home folder are excluded.
        /// </summary>
        private bool TargetFromUserHomeFolder(IPlatformEntity target)
        {
            var entity = target as AbstractFolderEntity;
            if (entity == null)
                return false;

            if (entity.EntityFolderID == null)
                return false;

            Folder parentFolder = entity.GetFolder();
            while (parentFolder != null)
            {
                if (parentFolder.FolderID == "USERS HOME FOLDER")
                    return true;

                parentFolder = parentFolder.GetFolder();
            }
            return false;
        }

        private bool AllowAddToProject(object target)
        {
            if (target is Account)
                return false;

            return true;
        }

        /// <summary>
        /// One static logger shared by every instance of the factory.
        /// </summary>
        private static Log log = new Log(typeof(DesignerRepositoryActionFactory));
    }
}
