/*
 * Five folder behaviors for built-in system folders each decide which entities may be placed in
 * their folder and which actions and view pages that folder shows. Each CanAddEntity accepts
 * history folders before any type check, then applies its own list of allowed entity types. The
 * action builders in SecurityFolder, GroupsFolder and AccountsFolder read the current account's
 * effective permission on the folder through a new SystemUserContext and gate their actions on it.
 * FlowManagementFolder gates on edit rights and on whether the root user context's account is an
 * administrator. No state is kept between calls: every call builds fresh action and page lists.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Relations;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Folder behavior that accepts history folders, any folder and access rights, and offers
    /// admin-only maintenance actions for in-memory and stored flow data.
    /// </summary>
    [RunWithAppPrivileges]
    [DataContract(Namespace = DecisionsNamespace.Office)]
    [KnownType(typeof(FlowManagementFolder))]
    [DecisionsBrowsable(false)]
    internal class FlowManagementFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        /// <summary>
        /// The history check comes first, so a history folder is accepted whatever its type. Unlike
        /// the groups and accounts behaviors, any Folder is accepted here, whatever its behavior
        /// type.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            if (folderEntity is Folder) 
                return true;
            if (folderEntity is AbstractFolderAccessRight) 
                return true;
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;

        /// <summary>
        /// Ignores both the base actions and proposedActions and builds the list from scratch. Only
        /// the edit action and, for administrators, the two flow-data actions can ever appear.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {

            List<BaseActionType> resultActions = new List<BaseActionType>();

            if (LookAndFeelHelper.IsUserAllowedToEdit())
            {
                resultActions.Add(LookAndFeelHelper.GetEditAction(folder));
            }

            // Clear all memory data Action
            if (UserContextHolder.GetRootUserContext().GetAccount().IsAdministrator())
            {
                // After confirmation, every engine returned by GetFlowEngines(true) is cleared by
                // its tracking ID. This runs inline in the action's invoke, so the caller waits
                // until every engine has been cleared.
                resultActions.Add(new ConfirmAction("Clear All Memory Data", category: null, title: "Warning: Data Loss Possible", label: "Non Saved Flows May Lose State.  Continue?", simpleInvoke: new SimpleDelegate(() =>
                {
                    foreach (FlowEngine engine in FlowEngine.GetFlowEngines(true))
                        FlowEngine.ClearEngine(engine.FlowTrackingID, true);
                }))
                {
                    DisplayType = ActionDisplayType.Primary
                });

                resultActions.Add(new ConfirmAction("Pack Flow Data", category: null, title: "Warning: Data Loss Possible", label: "Database should be backed up and users should not be running flows. Continue?", simpleInvoke: new SimpleDelegate(() =>
                {
                    // Packing is not run inline but queued as a thread job named "Flow Engine
                    // Cleanup" with a start time of DateTime.Now. The confirm action therefore
                    // returns before PackAllFlows has finished.
                    ThreadJobService.AddToQueue(DateTime.Now, new DefaultThreadJob(new SimpleDelegate(() =>
                    {
                        FlowEngine.PackAllFlows();
                    })), "Flow Engine Cleanup");
                }))
                {
                    DisplayType = ActionDisplayType.Primary
                });
            }

            return resultActions.ToArray();
        }
    }

    /// <summary>
    /// Folder behavior for assignments and job schedules; apart from history folders it accepts no
    /// subfolders.
    /// </summary>
    [RunWithAppPrivileges]
    [DataContract(Namespace = DecisionsNamespace.Office)]
    [KnownType(typeof(FlowAssignmentsFolder))]
    [DecisionsBrowsable(false)]
    internal class FlowAssignmentsFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // A null entity throws here rather than falling through to the type checks below.
            if (folderEntity == null)
            {
                throw new ArgumentNullException(nameof(folderEntity));
            }

            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            // Only assignments, job schedules and access rights pass; every other type, including
            // plain folders, gets false.
            if (folderEntity is Assignment || folderEntity is JobSchedule || folderEntity is AbstractFolderAccessRight)
                return true;
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;
    }

    /// <summary>
    /// Folder behavior that admits only a fixed set of security-related subfolders and offers a
    /// rebuild of the Use In Security data.
    /// </summary>
    [RunWithAppPrivileges]
    [DataContract(Namespace = DecisionsNamespace.Office)]
    [KnownType(typeof(SecurityFolder))]
    [DecisionsBrowsable(false)]
    internal class SecurityFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        /// <summary>
        /// Starts from the base actions, with a null result treated as empty. It then adds the
        /// rebuild action when the current account passes any one of three checks on its permission
        /// or rights.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var result = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            var user = UserContextHolder.GetCurrent().GetAccount();  // current user 

            var sysContext = new SystemUserContext();
            // The permission is looked up through a new SystemUserContext, not the caller's own
            // context, for the current account's ID on this folder.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(sysContext, folder.FolderID, user.AccountID);

                // The three checks are alternatives. For example, a permission value with bit 64
                // clear still qualifies if the account has PortalAdministratorModuleRight or is an
                // administrator. With bit 64 set, neither right is needed.
                if ((64 == (64 & (int)permission)) || user.GetUserRights<PortalAdministratorModuleRight>() != null || user.IsAdministrator())
            {
                result.Add(new SimpleAction("Rebuild Use In Security", "Rebuilds Use In Security for All Folders", RebuildUseInSecurityActionCallBack)
                {
                    AllowGroupActions = false,
                    Message = "Use In Security column has been rebuilt",
                    DisplayType = ActionDisplayType.Primary
                });
            }
            return result.ToArray();
        }

        /// <summary>
        /// Ignores both userContext and entityId: the rebuild is run through FolderService for all
        /// folders, not just the one the action was invoked on.
        /// </summary>
        static void RebuildUseInSecurityActionCallBack(AbstractUserContext userContext, string entityId)
        {
            FolderService.RebuildUseInSecurity();
        }


        /// <summary>
        /// Only the listed folder IDs are accepted as child folders. Any other Folder skips the
        /// inner block and then fails the access-right check, so it gets false.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {

            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }
            if (folderEntity is Folder) {
                if ((folderEntity as Folder).FolderID == "GROUPS FOLDER" ||
                (folderEntity as Folder).FolderID == "ACCOUNTS FOLDER" ||
                (folderEntity as Folder).FolderID == "RELATIONS FOLDER" ||
                (folderEntity as Folder).FolderID == "NAMED_SESSION_FOLDER_ID" ||
                (folderEntity as Folder).FolderID == Constants.SECURITY_QUESTIONS_FOLDER_ID ) {

                    return true;
                }
            } 
            if (folderEntity is AbstractFolderAccessRight)
                return true;
            return false;

        }

        public override bool CanBeUnset()
        {
            return false;
        }
        public override bool CanBeRecent => true;
    }

    /// <summary>
    /// Folder behavior for the group hierarchy: groups, group relations, schedules, access rights
    /// and nested groups folders.
    /// </summary>
    internal class GroupsFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;
        /// <summary>
        /// Group creation and sub-folder creation need the CanAdd flag or bit 64 in the effective
        /// permission. The delete and ID actions, and the project add/remove action, do not depend
        /// on permission.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var result = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(
                new SystemUserContext(),
                folder.FolderID,
                UserContextHolder.GetCurrent().GetAccount().AccountID);

            // The mask comparison needs every bit of FolderPermission.CanAdd to be set, not just
            // some of them.
            bool canAdd = (permission & FolderPermission.CanAdd) == FolderPermission.CanAdd;
            bool canAdminister = 64 == (64 & (int)permission);

            if (canAdd || canAdminister)
            {
                result.Add(new AddEntityAction(typeof(Group), "Create Group", "Adds a new group", null, "Add Group")
                {
                    DisplayType = ActionDisplayType.Primary,

                });

                // The new sub folder gets GroupsFolder as its behavior, which matches the
                // behavior-type check in CanAddEntity below.
                result.Add(new CreateFolderAction(folder.FolderID, typeof(GroupsFolder))
                {
                    DisplayType = ActionDisplayType.Secondary,
                    Name = "Add Group Sub Folder",
                    ShowAddAtRoot = false,
                    CanCreateDesignerProject = false
                });
            }

            // The root groups folder never gets the delete or Get Folder ID actions. For other
            // folders, the delete action is reused from proposedActions by name, so it appears
            // only if the caller proposed one named "Delete Folder".
            if (folder.FolderID != "GROUPS FOLDER")
            {
                BaseActionType deleteFolderAction = proposedActions.FirstOrDefault(pa => pa.Name == "Delete Folder");
                if (deleteFolderAction != null)
                    result.Add(deleteFolderAction);

                // Shows the folder ID as short text in a dialog with only a DONE button, because
                // CancelActionName is null.
                result.Add(new GetStringAction("Get Folder ID", "", "Manage", null, "ID", "Folder ID", folder.FolderID,
                    GetTextType.ShortText, true)
                {
                    AllowGroupActions = false,
                    OkActionName = "DONE",
                    CancelActionName = null
                });

            }

            // typeName is the runtime type of the Folder object, not of this behavior. It is used
            // both for the module lookup and as flow input.
            var typeName = folder.GetType().FullName;
            var moduleResource =
    RenroNix.ModuleResource.GetModuleResources(folder.FolderID, typeName);

            // A non-null module resource means the folder already belongs to a project. The action
            // then offers removal, names the module, and refreshes the whole tree. Otherwise an
            // add action is offered instead, so exactly one of the two is added.
            if (moduleResource != null)
            {
                result.Add(new RunFlowWithDataAction(
                    "Remove from Project [" + moduleResource.ModuleName + "]", "Remove From Project", "Import/Export", "9a71c902-0861-11e6-bf74-2c56dc3a68d2",
                    new[] {
                    new DataPair("entityId", ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folder, false)),
                    new DataPair("typeName", typeName),
                    new DataPair("moduleName", moduleResource.ModuleName)
                    })
                {
                    RefreshScope = ActionRefreshScope.Tree,
                    Order = 1
                });
            }
            else
            {
                result.Add(new RunFlowWithDataAction(
                    "Add To Project", "Add To Project", "Import/Export", "ff663d06-2849-4c62-9d9e-15d85b7a576c",
                    new[] {
                    new DataPair("id", ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folder, false)),
                    new DataPair("typeName", typeName)
                    }
                    )
                {
                    Order = 1
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Throws on null, accepts history folders, then admits groups, access rights, job
        /// schedules and group relations.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {

            if (folderEntity == null)
            {
                throw new ArgumentNullException(nameof(folderEntity));
            }

            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            if (folderEntity is Group || folderEntity is AbstractFolderAccessRight
                || folderEntity is JobSchedule || folderEntity is GroupRelation)
                return true;
            // A subfolder passes only if its FolderBehaviorType is GroupsFolder's full type name.
            // For example, a folder whose behavior is AccountsFolder is rejected.
            if (folderEntity is Folder && (folderEntity as Folder).FolderBehaviorType == typeof(GroupsFolder).FullName)
                return true;
            return false;
        }

        /// <summary>
        /// Adds one HTML page at order 2 after whatever pages the base behavior supplies.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            var viewPages = new List<ViewPageData>(base.GetViewPages(folder));

            viewPages.Add(new SilverlightPortalPage()
            {
                ConfigurationStorageID = "ece63623-8bb4-11ea-b8e6-9cb6d0c72ddf",
                ViewPageName = "Group Accounts View",
                Order = 2,
                DisplayType = new[] { DisplayType.Html, DisplayType.HtmlTablet }
            });

            return viewPages.ToArray();
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;
        /// <summary>
        /// Blocks deletion only for the root groups folder ID; every other ID gets the base
        /// behavior's answer.
        /// </summary>
        public override bool CanDeleteFolder(string folderID)
        {
            if (folderID == "GROUPS FOLDER")
            {
                return false;
            }
            return base.CanDeleteFolder(folderID);
        }
    }

    /// <summary>
    /// Folder behavior for user accounts: account creation, invitations, sub folders and account
    /// audit pages.
    /// </summary>
    [RunWithAppPrivileges]
    [DataContract(Namespace = DecisionsNamespace.Office)]
    [DecisionsBrowsable(false)]
    [KnownType(typeof(AccountsFolder))]
    internal class AccountsFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override bool CanBeRecent => true;

        /// <summary>
        /// Unlike GroupsFolder, the project add/remove action sits inside the permission check, so
        /// users without CanAdd or bit 64 do not see it. The Invite User action also requires the
        /// portal's ShowInviteAction setting.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var user = UserContextHolder.GetCurrent();
            var list = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            var sysContext = new SystemUserContext();
            // As in the other behaviors, the lookup runs through a new SystemUserContext, while
            // the account ID comes from the current context.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(sysContext, folder.FolderID, user.GetAccount().AccountID);

             bool canAdd = (permission & FolderPermission.CanAdd) == FolderPermission.CanAdd;
            bool canAdminister = 64 == (64 & (int)permission);

            if (canAdd || canAdminister)
            {

                list.Add(new CreateFolderAction(folder.FolderID, typeof(AccountsFolder))
                {
                    DisplayType = ActionDisplayType.Secondary,
                    Name = "Add Account Sub Folder",
                    ShowAddAtRoot = false,
                    CanCreateDesignerProject = false
                });

                // Opens an editor on a new AddAccount built with this folder's ID. When the user
                // confirms, AddAccountCallback passes the edited object on to AccountService.
                list.Add(new EditObjectAction(typeof(AddAccount), "Create Account", "Adds a new user account", null, "Add Account", new AddAccount(folder.FolderID), AddAccountCallback)
                {
                    DisplayType = ActionDisplayType.Primary,
                    AllowGroupActions = false,
                    Order = 0,
                    PersistWindowSizeKey = "CreateAccount",
                    OkActionName = "CREATE ACCOUNT",
                    CancelActionName = null,
                });

                if (ModuleSettingsAccessor<Services.Portal.PortalSettings>.GetSettings().ShowInviteAction)
                {
                    list.Add(new Services.Folder.FolderUserActions.RunFolderFlowAction("Invite User", "Invite User", null, "e4044a5d-c222-45ac-8256-0d0f6c8b1a83")
                    {
                        RefreshScope = ActionRefreshScope.Self
                    });
                }

                var typeName = folder.GetType().FullName;
                var moduleResource =
                    RenroNix.ModuleResource.GetModuleResources(folder.FolderID, typeName);

                if (moduleResource != null)
                {
                    list.Add(new RunFlowWithDataAction(
                        "Remove from Project [" + moduleResource.ModuleName + "]", "Remove From Project", "Import/Export", "9a71c902-0861-11e6-bf74-2c56dc3a68d2",
                        new[] {
                            new DataPair("entityId", ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folder, false)),
                            new DataPair("typeName", typeName),
                            new DataPair("moduleName", moduleResource.ModuleName)
                        })
                    {
                        RefreshScope = ActionRefreshScope.Tree,
                        Order = 1
                    });
                }
                else
                {
                    list.Add(new RunFlowWithDataAction(
                        "Add To Project", "Add To Project", "Import/Export", "ff663d06-2849-4c62-9d9e-15d85b7a576c",
                        new[] {
                            new DataPair("id", ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folder, false)),
                            new DataPair("typeName", typeName)
                        }
                        )
                    {
                        Order = 1
                    });
                }
            }

            // The root accounts folder never offers deletion. Other folders get the proposed
            // "Delete Folder" action only if the caller supplied one.
            if (folder.FolderID != "ACCOUNTS FOLDER")
            {
                BaseActionType deleteFolderAction = proposedActions.FirstOrDefault(pa => pa.Name == "Delete Folder");
                if (deleteFolderAction != null)
                    list.Add(deleteFolderAction);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Throws on null, accepts history folders, then admits accounts, access rights, job
        /// schedules and account relations.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {

            if (folderEntity == null)
            {
                throw new ArgumentNullException(nameof(folderEntity));
            }

            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            if (folderEntity is Account || folderEntity is AbstractFolderAccessRight
                                        || folderEntity is JobSchedule || folderEntity is AccountRelation)
                return true;

            // Subfolders pass only if their behavior type is either the Active Directory account
            // folder behavior or AccountsFolder itself. Any other folder behavior is rejected.
            if (folderEntity is Folder)
            {
                var behaviorType = (folderEntity as Folder).FolderBehaviorType;
                if (behaviorType == typeof(Services.Accounts.ActiveDirectory.ActiveDirectoryAccountFolderBehavior).FullName ||
                    behaviorType == typeof(AccountsFolder).FullName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds two pages after the base pages: the accounts page at order 1 and the permission
        /// audit page at order 2. Each page has its own set of display types.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> viewPages = new List<ViewPageData>();
            viewPages.AddRange(base.GetViewPages(folder));

            viewPages.Add(new SilverlightPortalPage()
            {
                ConfigurationStorageID = "2709c5c8-0ac0-4132-8703-276000a6687b",

                ViewPageName = "Accounts Page",
                Order = 1,
                DisplayType = new[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }
            });
            viewPages.Add(new SilverlightPortalPage()
            {
                ConfigurationStorageID = "07d5aea1-1a01-11e9-b7d5-81c9f5df8a40",
                ViewPageName = "Account Permission Audit",
                Order = 2,
                DisplayType = new[] { DisplayType.Html, DisplayType.HtmlTablet }
            });

            return viewPages.ToArray();
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the editor returns anything other than an
        /// AddAccount.
        /// </summary>
        private static void AddAccountCallback(AbstractUserContext userContext, object addAccountData)
        {
            AccountService.AddAccountData(userContext, (AddAccount)addAccountData);
        }

        /// <summary>
        /// Reports every folder with this behavior as visible.
        /// </summary>
        public override bool IsVisible(Folder f)
        {
            return true;
        }
        /// <summary>
        /// Unlike GroupsFolder, every ID other than the root returns true directly without asking
        /// the base behavior.
        /// </summary>
        public override bool CanDeleteFolder(string folderID)
        {
            if (folderID == "ACCOUNTS FOLDER")
            {
                return false;
            }
            return true;
        }
    }
}
