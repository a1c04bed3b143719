/*
 * Moves folders under a new parent or to the root, switches permission inheritance on and off,
 * creates folder chains from slash-separated paths, and reads, sets and clears default folders for
 * the current user, other accounts, groups and the portal. A folder move validates the request,
 * updates the parent link, stores the folder, then brings every descendant's full path and nesting
 * level up to date in storage and in the ORM cache. It then recomputes security, rebuilds
 * assignment cross references and queues a moved-to-folder notification. Turning inheritance off
 * walks up the ancestor chain and copies the gathered rights onto the folder as explicit rights.
 * The default-folder methods that act on another account, a group or the portal first require the
 * caller's own account to pass VerifyCanManageDefaultPages; the "My" methods act only on the
 * caller's own account.
 */
using TorveNor.Data.ORMapper;
using static TorveNor.Data.Caching.LocalCaches;
using TorveNor.Data.Messaging;
using TorveNor.Design;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        /// <summary>
        /// Move a Folder to another folder
        /// </summary>
        /// <param name="userContext">The user context</param>
        /// <param name="entityId">Child Folder Id</param>
        /// <param name="folderId">Destination folder Id</param>
        private void MoveFolderToFolder(AbstractUserContext userContext, string entityId, string folderId)
        {
            // A null destination stands for the root, so that case is handed to MoveAsRootFolder,
            // which does its own store, cache, security and notification work.
            if (folderId == null)
            {
                //If Folder Id is not passed then move the folder to Root
                MoveAsRootFolder(userContext, entityId);
            }

            // The existence check applies only to a non-null destination, and the thrown
            // FolderNotFoundException carries the missing ID in FolderID.
            if (folderId != null && !folderOrm.Exists(folderId, false, false))
            {
                throw new FolderNotFoundException(
                    String.Format("folder '{0}' was not found", folderId)
                ) { FolderID = folderId };
            }


            // The folder being moved is loaded only after the destination has been checked, so a
            // bad destination is reported before a bad entity ID.
            Folder folder = folderOrm.Fetch(entityId, false, false);
            if (folder == null)
            {
                throw new EntityNotFoundException(
                    String.Format("folder '{0}' of type '{1}' was not found", entityId, typeof(Folder).FullName)
                ) { EntityID = entityId, EntityTypeName = typeof(Folder).FullName };
            }


            // Guards against cycles: a folder may not become its own parent, and a destination
            // that FolderParentXref reports as lying below the moved folder is refused. For
            // example, moving A into A/B/C throws.
            if (entityId == folderId
                || (folderId != null && FolderParentXref.IsParent(entityId, folderId)))
            {
                throw new LoggedException("Moving folder into its child is not allowed");
            }

            // A move to the current parent returns early, before any store, cache update, security
            // change or notification.
            if (folder.EntityFolderID == folderId)
            {
                //already in folder
                return;
            }

            // Sibling names must be unique: if a folder with the same name already sits under the
            // destination, the move is refused. Folders with an empty name skip this check.
            if (!String.IsNullOrEmpty(folder.EntityName) && GetFolderByParentIDAndName(folderId, folder.EntityName) != null)
            {
                // The destination is loaded under a SystemUserContext rather than the caller's
                // context, and it only supplies the name shown in the error message.
                Folder parentFolder = Instance.GetByID(new SystemUserContext(), folderId);
                if (parentFolder != null)
                {
                    throw new BusinessRuleException(String.Format("Folder with name '{0}' already exists in the folder '{1}'", folder.EntityName, parentFolder != null ? parentFolder.EntityName : string.Empty));
                }
            }

            //Record prev folder id and new folder id 
            string prevParentFolderId = folder.EntityFolderID;
            // the parent it leaves lists its subfolders anew (for the current user, where there is one)
            if (UserContextHolder.GetCurrent() != null)
                ClearSubFoldersCache(prevParentFolderId);

            // The parent link changes in memory only here. It is persisted by the Store call after
            // the module step, and the previous parent ID has already been captured for the
            // notification subject.
            folder.EntityFolderID = folderId;

            // Include this module if the folder we are moving to is part of it.
            DesignerSettings designerSettings = null;
            // Designer settings are read only once SystemFolders reports that startup has reached
            // Initialized; before that designerSettings stays null and the module step below is
            // skipped.
            if (SystemFolders.StartupProgress == SystemFolders.StartupProgressData.Initialized)
            {
                designerSettings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            }
            // The folder is attached to the destination's export module only when all three
            // conditions hold: the auto-add setting is on, the moved folder belongs to no export
            // module yet, and the destination ID is not empty.
            if (designerSettings != null && designerSettings.AutoAddEntitiesToParentFolderModule
                && String.IsNullOrEmpty(ImportExportSteps.GetExportModuleForEntity(entityId))
                && !String.IsNullOrEmpty(folderId))
            {
                string moduleId = ImportExportSteps.GetExportModuleForEntity(folderId);
                if (!String.IsNullOrEmpty(moduleId))
                {
                    // If the destination folder belongs to no module, moduleId is empty and
                    // nothing is attached.
                    ImportExportSteps.AttachToModule(new ExportModuleData(folder), moduleId);

                    // Dependencies of the moved folder within that module follow it in. Entries
                    // with no class name are left out, and so are entries of the
                    // AccountFolderAccessRight class.
                    ExportModuleData[] dependants = ImportExportSteps.GetDependenciesForEntity(folder, moduleId, true);
                    if (dependants != null)
                    {
                        foreach (ExportModuleData d in dependants)
                        {
                            if (!String.IsNullOrEmpty(d.ClassName) &&
                                !d.ClassName.Equals("TorveNor.ServiceLayer.Services.Folder.AccountFolderAccessRight"))
                                ImportExportSteps.AttachToModule(d, moduleId);
                        }
                    }
                }
            }

            // The folder is stored before any descendant is recalculated, so the rebuild below
            // works from the new parent link.
            folderOrm.Store(folder);

            // Recomputes full paths and nesting levels for the subtree below the moved folder; the
            // loop that follows refreshes the cached copies.
            RebuildFullPathAndNestingLevelForChildren(entityId);

            // Children are visited shallowest first (ascending nesting level), so each one is
            // updated after its ancestors. The updated object is then written into the ORM cache
            // under its FolderID.
            foreach(Folder child in FolderParentXref.GetAllChildrenOrderbyNestingLevel(entityId, ORMResultOrder.Ascending))
            {
                child.UpdateNestingLevel();
                child.UpdateFullPath();
                folderOrm.UpdateCache(child.FolderID, child);
            }

            // Security is recomputed for the moved folder only after its new parent has been
            // stored.
            FolderSecurityHelper.UpdateSecurityOnMoveFolder(entityId);

            // A folder with a history folder moves that history folder into the same destination
            // through the generic MoveToFolder.
            if (!String.IsNullOrEmpty(folder.HistoryFolderID))
            {
                MoveToFolder(userContext, typeof(Folder).FullName, folder.HistoryFolderID, folderId);
            }

            log.Debug("send notification for moving entity '{0}'({1}) to folder '{2}'", entityId, typeof(Folder).FullName, folderId);

            // Rebuild the assignment cross references
            AssignmentService.RebuildCrossReferencesForFolder(entityId);

            // Only moves into a folder are notified here; moves to the root send their
            // notification from MoveAsRootFolder.
            if (folderId != null)
            {
                SendMovedToFolderNotification(userContext, folder, prevParentFolderId, folderId);
            }
        }


        /// <summary>
        /// Moves the Folder to Root
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        public void MoveAsRootFolder(AbstractUserContext userContext, string folderId)
        {
            // Null and empty IDs are both rejected with an ArgumentException.
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }

            Folder folder = folderOrm.Fetch(folderId, false, false);
            if (folder == null)
            {
                throw new FolderNotFoundException(
                    String.Format("folder '{0}' was not found", folderId)
                ) { FolderID = folderId };
            }

            // Root folder names must be unique: any existing root folder with the same name blocks
            // the move.
            if (GetRootFolderByName(folder.EntityName) != null)
            {
                throw new BusinessRuleException(String.Format("Folder with name '{0}' already exists in the Root", folder.EntityName));
            }

            // The subfolder cache of the parent being left is cleared only when a current user
            // context exists.
            if (UserContextHolder.GetCurrent() != null)
                ClearSubFoldersCache(folder.EntityFolderID);
            string prevParentFolderId = folder.EntityFolderID;
            // A root folder has no parent and acts as its own security folder. The old
            // SecurityFolderId is kept so that the old and new security folder IDs can both be
            // passed to UpdateSecurityForChildren.
            folder.EntityFolderID = null;
            string oldSecurityFolderId = folder.SecurityFolderId;
            folder.SecurityFolderId = folder.FolderID;
            folderOrm.Store(folder);
            
            // These are the same descendant path and nesting updates as in MoveFolderToFolder.
            // They run after Store so that the children see the folder as a root.
            RebuildFullPathAndNestingLevelForChildren(folderId);

            foreach (Folder child in FolderParentXref.GetAllChildrenOrderbyNestingLevel(folderId, ORMResultOrder.Ascending))
            {
                child.UpdateNestingLevel();
                child.UpdateFullPath();
                folderOrm.UpdateCache(child.FolderID, child);
            }
            // Descendants' security is updated from the previous security folder to this folder,
            // which is now its own security folder.
            FolderSecurityHelper.UpdateSecurityForChildren(folder.FolderID, oldSecurityFolderId, folder.SecurityFolderId);

            // Rebuild the assignment cross references
            AssignmentService.RebuildCrossReferencesForFolder(folder.FolderID);

            // A null destination is passed to the notification, which words the subject as "to
            // root" and files the message under the moved folder's own ID.
            log.Debug("send notification for moving entity '{0}'", folderId);
            // The previous parent is passed with no destination, which stands for the root.
            SendMovedToFolderNotification(userContext, folder, prevParentFolderId, null);
        }

        /// <summary>
        /// Loads the folder under the caller's context, overwrites its State string, and persists
        /// it through Save with the same context.
        /// </summary>
        public void SetFolderState(AbstractUserContext userContext, string folderId, string state)
        {
            var folder = GetByID(userContext, folderId);
            if (folder != null)
            {
                folder.State = state;
            }
            this.Save(userContext, folder);
        }

        public string GetFolderStateByProcessId(AbstractUserContext userContext, string processId)
        {
            // Empty strings are rejected too, and they also raise ArgumentNullException.
            if (string.IsNullOrEmpty(processId))
            {
                throw new ArgumentNullException(nameof(processId));
            }

            var trackingFolderDataORM = new ORM<FlowTrackingFolderData>();
            // Looks up the flow-tracking record whose flow_run_id equals the process ID. If
            // several records match, only the first one returned is used; its EntityId names the
            // folder whose State is returned.
            FlowTrackingFolderData trackingData = trackingFolderDataORM.Fetch(new WhereCondition[] { new FieldWhereCondition("flow_run_id", QueryMatchType.Equals, processId) }, false, false).FirstOrDefault();
            if (trackingData != null)
            {
                var folder = GetByID(userContext, trackingData.EntityId);
                if (folder == null)
                {
                    // A tracking record that points to a folder the caller cannot load is reported
                    // separately from a process ID with no tracking record at all.
                    throw new LoggedException($"Folder not found for Process Id {processId}");
                }

                return folder.State;
            }

            throw new LoggedException($"No data found for Process Id {processId}");
        }

        #region Private methods

        // Need to get AbstractFolderEntity for AccountFolder
        private void SendMovedToFolderNotification(AbstractUserContext userContext, AbstractFolderEntity entity, string presentFolderId, string folderId)
        {
            // Sending is skipped entirely when no notification type named "Entity Moved to Folder"
            // exists.
            var notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Entity Moved to Folder");

            if(notificationType != null)
            {
                NotificationMessage message = new NotificationMessage();

                // The subject is built in pieces. Moving "Reports" out of "Archive" to the root
                // gives "'Reports'  Moved from 'Archive' folder to root". If a previous parent ID
                // is set but that folder cannot be loaded, ", no longer orphaned" is used instead
                // of the "from" part.
                string subject = string.Format("'{0}'  Moved", entity.EntityName);
                if (presentFolderId != null)
                {
                    var presentFolder = GetByID(new SystemUserContext(), presentFolderId);
                    if (presentFolder != null)
                    {
                        subject += string.Format(" from '{0}' folder", presentFolder.EntityName);
                    }
                    else
                    {
                        subject += ", no longer orphaned";
                    }
                }
                else
                {
                    subject += " from root";
                }

                if (folderId != null)
                {
                    var folder = GetByID(new SystemUserContext(), folderId);
                    subject += string.Format(" to '{0}' folder", folder.EntityName);
                }
                else
                {
                    subject += " to root";
                }

                message.Subject = subject;

                StringBuilder builder = new StringBuilder();
                // The HTML body holds only the email address of the account that made the move,
                // taken from the caller's context.
                builder.AppendLine("<html><body>");
                builder.Append("<p><span style=\"font-weight:bold\">Moved by: </span><span>");
                builder.Append(userContext.GetAccount().EmailAddress);
                builder.Append("</span></p>");
                builder.Append("</body></html>");
                message.Text = builder.ToString();

                // The message is filed under the destination folder. For a move to the root, it is
                // filed under the moved folder itself, which is why the entity is cast to Folder.
                string targetFolderId = folderId ?? (entity as Folder)?.FolderID;
                message.FolderId = targetFolderId;
                // The folder path and response URL are resolved under a SystemUserContext, so they
                // do not depend on what the caller may see.
                message.FolderPath = GetByID(new SystemUserContext(), targetFolderId).FullPath;
                message.ResponseUrl = GetFolderUrl(new SystemUserContext(), targetFolderId);

                // The destination folder ID (or the moved folder's ID for a move to the root) is
                // passed both as the entity and as the folder the notification belongs to.
                NotificationService.Instance.QueueNotification(userContext, notificationType.NotificationTypeID, targetFolderId, targetFolderId, message);
            }
        }

        #endregion

        /// <summary>
        /// Enables Permissions Inheritance in the Folder
        /// </summary>
        /// <param name="userContext">The user context</param>
        /// <param name="folderId">The folder ID to enable inheritance</param>
        public void EnablePermissionInheritance(AbstractUserContext userContext, string folderId)
        {
            // Null and empty IDs are both rejected with an ArgumentException.
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }

            Folder folder = folderOrm.Fetch(folderId, false, false);
            if (folder == null)
            {
                throw new FolderNotFoundException(
                    String.Format("folder '{0}' was not found", folderId)
                ) { FolderID = folderId };
            }

            // A folder without a parent has nothing to inherit from, so root folders are refused.
            if (folder.EntityFolderID == null)
            {
                throw new LoggedException(
                    "You cannot enable Permissions Inheritance on a Root Folder"
                );
            }

            // The caller needs CanAdministrate on the folder. This check runs after the existence
            // and root checks.
            EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanAdministrate);

            // Changes are made only when inheritance is currently off. DisableSecurityFolder then
            // receives the updated folder, and the whole AccountFolderXRefCache is emptied so that
            // account-folder lookups are recomputed.
            if (!folder.InheritPermissions)
            {
                log.Debug("enabling permission inheritance in folder '{0}'", folderId);

                folder.InheritPermissions = true;

                FolderSecurityHelper.DisableSecurityFolder(folder);

                AccountFolderXRefCache.RemoveAll();
            }
            else
            {
                log.Debug("folder '{0}' already has permission inheritance enabled", folderId);
            }
        }


        /// <summary>
        /// Disables Permissions Inheritance in the Folder
        /// </summary>
        /// <param name="userContext">The user context</param>
        /// <param name="folderId">The folder ID to disable inheritance</param>
        public void DisablePermissionInheritance(AbstractUserContext userContext, string folderId)
        {
            // The context is required here because the gathered rights are applied through
            // SetAccountPermission and SetGroupPermission with the caller's context.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }

            // The caller needs CanAdministrate on the folder. Here this is checked before the
            // folder is loaded.
            EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanAdministrate);

            Folder folder = folderOrm.Fetch(folderId, false, false);
            if (folder == null)
            {
                throw new FolderNotFoundException(
                    String.Format("folder '{0}' was not found", folderId)
                ) { FolderID = folderId };
            }

            // If inheritance is already off, the method returns without touching rights, flags or
            // caches.
            if (!folder.InheritPermissions)
            {
                //permission inheritance in disabled already -> nothing to do here
                log.Debug("permission inheritance is not enabled in folder '{0}'", folderId);
                return;
            }

            // Keyed by account ID and by group ID; each value is the bitwise union of every
            // permission found for that key along the ancestor chain.
            Dictionary<string, FolderPermission> accountFolderPermissions = new Dictionary<string, FolderPermission>();
            Dictionary<string, FolderPermission> groupFolderPermissions = new Dictionary<string, FolderPermission>();

            //get inherited access rights
            Folder ancestor = folder;
            bool done;
            // The walk starts at the folder itself and climbs while the current folder inherits
            // and has a parent. It stops after including the first ancestor that does not inherit,
            // or the root. Example: C inherits from B, B inherits from A, A does not inherit, so
            // the rights of C, B and A are gathered.
            do
            {
                //compile account folder xrefs
                AccountFolderAccessRight[] accountFolderAccessRights = FolderPermissionHelper.FetchAccountFolderAccessRights(ancestor.FolderID) ?? new AccountFolderAccessRight[] { };
                foreach (AccountFolderAccessRight accountFolderAccessRight in accountFolderAccessRights)
                {
                    // Rights with no resolved account are skipped, and a null fetch result is
                    // treated as an empty array.
                    if (accountFolderAccessRight.Account != null)
                    {
                        if (!accountFolderPermissions.ContainsKey(accountFolderAccessRight.Account.AccountID))
                        {
                            accountFolderPermissions.Add(accountFolderAccessRight.Account.AccountID, FolderPermissionHelper.GetPermission(accountFolderAccessRight));
                        }
                        else
                        {
                            // An account granted rights at several levels gets them combined; for
                            // example, CanView on B and CanAdministrate on A give both flags.
                            accountFolderPermissions[accountFolderAccessRight.Account.AccountID] |= FolderPermissionHelper.GetPermission(accountFolderAccessRight);
                        }
                    }
                }

                // compile group folder xrefs
                var groupFolderAccessRights = FolderPermissionHelper.FetchGroupFolderAccessRights(ancestor.FolderID) ?? new GroupFolderAccessRight[] { };
                foreach (var groupFolderAccessRight in groupFolderAccessRights)
                {
                    // Group rights are merged the same way as account rights; entries with no
                    // group value are skipped.
                    if(groupFolderAccessRight.GroupValue != null)
                    {
                        if(!groupFolderPermissions.ContainsKey(groupFolderAccessRight.GroupValue.GroupId))
                        {
                            groupFolderPermissions.Add(groupFolderAccessRight.GroupValue.GroupId, FolderPermissionHelper.GetPermission(groupFolderAccessRight));
                        }
                        else
                        {
                            groupFolderPermissions[groupFolderAccessRight.GroupValue.GroupId] |= FolderPermissionHelper.GetPermission(groupFolderAccessRight);
                        }
                    }
                }

                // The loop continues only when the current folder both inherits and has a parent,
                // so a parent ID exists whenever the next ancestor is fetched.
                done =  !ancestor.InheritPermissions || ancestor.EntityFolderID == null;
                if (!done)
                {
                    if (ancestor.EntityFolderID == null)
                    {
                        ancestor = null;
                    }
                    else
                    {
                        ancestor = folderOrm.Fetch(ancestor.EntityFolderID, false, false);
                    }
                }
            } while (!done);

            // apply inherited access rights
            log.Debug("setting inherited account permissions");
            // The gathered rights become explicit rights on this folder, so it keeps its effective
            // access once it stops inheriting.
            foreach (string accountID in accountFolderPermissions.Keys)
            {
                SetAccountPermission(userContext, folderId, accountID, accountFolderPermissions[accountID]);
            }

            log.Debug("setting inherited group permissions");
            foreach(string groupId in  groupFolderPermissions.Keys)
            {
                SetGroupPermission(userContext, folderId, groupId, groupFolderPermissions[groupId]);
            }

            // The folder becomes a security folder of its own: inheritance is off and
            // SecurityFolderId points at itself. It is stored, and then the whole account-folder
            // cache is emptied.
            folder.InheritPermissions = false;

            folder.IsSecurityFolder = true;
            folder.SecurityFolderId = folderId;

            log.Debug("setting permission inheritance OFF in folder '{0}'", folderId);

            folderOrm.Store(folder);

            AccountFolderXRefCache.RemoveAll();
        }

        /// <summary>
        /// Splits on both '/' and '\' and drops empty entries, so "/A//B\C/" becomes A, B, C. The
        /// first name is resolved or created as a root folder with a new sequential GUID, and the
        /// rest are handled by CreateSubPath. The ID of the deepest folder is returned.
        /// </summary>
        public static string CreatePath(AbstractUserContext userContext, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentException("path cannot be null nor empty", "path");
            }

            string[] folderNames = path.Split(new char[]{'/', '\\'}, StringSplitOptions.RemoveEmptyEntries);
            string folderId;

            Folder rootFolder = Instance.GetRootFolderByName(userContext, folderNames[0]);
            if (rootFolder != null)
            {
                folderId = rootFolder.FolderID;
            }
            else
            {
                folderId = SequentialGuid.NewGuid().ToString();
                log.Debug("creating root folder '{0}'", folderNames[0]);
                Instance.CreateRootFolder(userContext, folderId, folderNames[0], null);
            }

            if(folderNames.Length > 1)
            {
                // The remaining names are joined again with '/'; CreateSubPath splits them once
                // more.
                return CreateSubPath(userContext, folderId, string.Join("/", folderNames, 1, folderNames.Length - 1));
            }

            return folderId;
        }

        /// <summary>
        /// Same as the full overload, with no folder behavior type for the folders it creates.
        /// </summary>
        public static string CreateSubPath(AbstractUserContext userContext, string rootFolderID, string path)
        {
            return CreateSubPath(userContext, rootFolderID, path, null);
        }

        public static string CreateSubPath(AbstractUserContext userContext, string rootFolderID, string path, string folderBehaviorType)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentException("path cannot be null nor empty", "path");
            }

            // The path is split the same way as in CreatePath, so leading, trailing and doubled
            // separators are ignored.
            string[] folderNames = path.Split(new char[]{'/', '\\'}, StringSplitOptions.RemoveEmptyEntries);
            string folderID = rootFolderID;

            int subfolderIndex;
            // Descends through folders that already exist, matching by name under the caller's
            // context, until the first missing name. subfolderIndex ends as the number of levels
            // found. Example: root R already holds A, and the path is "A/B/C", so A is found, B is
            // missing, and the index is 1.
            for (subfolderIndex = 0; subfolderIndex < folderNames.Length; subfolderIndex++)
            {
                Folder folder = Instance.GetFolderByParentIDAndName(userContext, folderID, folderNames[subfolderIndex]);
                if (folder == null)
                {
                    break;
                }

                //->this is an existing subfolder
                folderID = folder.FolderID;
            }

            // Every remaining name is created beneath the previous one. In the example, B is
            // created under A, then C under B, each with a fresh sequential GUID.
            for (int j = subfolderIndex; j < folderNames.Length; j++)
            {
                string parentFolderId = folderID;
                // The new ID is generated before creation, so it serves both as the created
                // folder's ID and as the parent for the next level.
                folderID = SequentialGuid.NewGuid().ToString();
                log.Debug("adding new subfolder " + folderNames[j]);
                try
                {
                    log.Debug("creating sub folder '{0}'", folderNames[j]);
                    Instance.CreateSubFolder(userContext, folderID, folderNames[j], folderBehaviorType, parentFolderId);

                }
                catch (Exception e)
                {
                    // A failure is wrapped in a LoggedException naming the folder. Folders created
                    // by earlier iterations are not removed here.
                    throw new LoggedException("error adding new subfolder " + folderNames[j], e);
                }
            }

            // Returns the deepest folder's ID. When every level already exists, that is the
            // existing folder's ID and nothing is created.
            return folderID;
        }

        /// <summary>
        /// Get Default FolderViewData for Account
        /// </summary>
        public FolderViewData GetDefaultFolderViewDataForAccount(AbstractUserContext userContext, string accountId, EntityActionType[] actionTypes)
        {
            // This is an administrative view of another account's default folder. The caller's own
            // account must pass VerifyCanManageDefaultPages before the target account is loaded.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (accountId == null)
            {
                throw new ArgumentNullException("accountId");
            }

            Account acct = userContext.GetAccount();
            if (acct == null)
            {
                throw new LoggedException("account cannot be null");
            }

            if (!PortalAdministratorModuleRight.VerifyCanManageDefaultPages(acct))
            {
                throw new UserNotAuthorizedException(
                    String.Format("account '{0}' cannot manage default folders", acct.AccountID)
                );
            }

            // The target account is fetched through folderOrm by type; a missing account raises
            // AccountNotFoundException with its ID attached.
            Account account = (Account)folderOrm.Fetch(typeof(Account), accountId, false, false);
            if (account == null)
            {
                throw new AccountNotFoundException(
                    String.Format("account '{0}' was not found", accountId)
                ) { AccountID = accountId };
            }

            // If the account has no default folder, null is returned instead of view data.
            string folderId = GetDefaultFolderForAccount(userContext, account, true);
            if (folderId == null)
            {
                return null;
            }

            return GetFolderViewData(userContext, folderId, actionTypes);
        }


        /// <summary>
        /// Gets the Default Folder ID for Account
        /// </summary>
        public string GetDefaultFolderIDForAccount(AbstractUserContext userContext, string accountId)
        {
            // Same checks as GetDefaultFolderViewDataForAccount, but only the folder ID is
            // returned, and it may be null.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (accountId == null)
            {
                throw new ArgumentNullException("accountId");
            }

            Account acct = userContext.GetAccount();
            if (acct == null)
            {
                throw new LoggedException("account cannot be null");
            }

            if (!PortalAdministratorModuleRight.VerifyCanManageDefaultPages(acct))
            {
                throw new UserNotAuthorizedException(
                    String.Format("account '{0}' cannot manage default folders", acct.AccountID)
                );
            }

            Account account = (Account)folderOrm.Fetch(typeof(Account), accountId, false, false);
            if (account == null)
            {
                throw new AccountNotFoundException(
                    String.Format("account '{0}' was not found", accountId)
                ) { AccountID = accountId };
            }

            return GetDefaultFolderForAccount(userContext, account, true);
        }


        /// <summary>
        /// Get Default FolderViewData for current user
        /// </summary>
        public FolderViewData GetMyDefaultFolderViewData(AbstractUserContext userContext, EntityActionType[] actionTypes)
        {
            // Needs no management right, because it reads only the caller's own account.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            string folderId = GetDefaultFolderForAccount(userContext, account, true);
            if (folderId == null)
            {
                return null;
            }

            return GetFolderViewData(userContext, folderId, actionTypes);
        }

        /// <summary>
        /// Get Default FolderID for current user
        /// </summary>
        public string GetMyDefaultFolderID(AbstractUserContext userContext)
        {
            // Returns the caller's own default folder ID, or null if none applies, without any
            // management right check.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            return GetDefaultFolderForAccount(userContext, account, true);
        }

        /// <summary>
        /// Set the default folder for the current user
        /// </summary>
        public void SetMyDefaultFolder(AbstractUserContext userContext, string folderId)
        {
            // Before anything is saved, the folder must exist, its behavior must allow it to be a
            // default folder, and the caller must be able to view it.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }

            Folder folder = folderOrm.Fetch(folderId, false, false);
            if (folder == null)
            {
                throw new FolderNotFoundException(
                    String.Format("folder '{0}' was not found", folderId)
                ) { FolderID = folderId };
            }

            if (!folder.GetFolderBehavior().CanBeDefaultFolder)
            {
                throw new LoggedException(
                    "folder behavior doesn't allow this folder to be default folder"
                );
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException(
                    "account cannot be null"
                );
            }

            EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanView);
            
            // The account object from the caller's context is changed and stored directly.
            account.DefaultFolderId = folderId;

            log.Debug("updating account");
            folderOrm.Store(account);

            // Two events announce the new home folder: one sent to this account, and an
            // instance-aware event whose ID carries the ".FOR_INSTANCE" suffix and which holds
            // both the folder and account IDs.
            ClientEventsService.SendEvent(account.AccountID, HomePageChangedMessage.HomePageChangedEventId, new ObjectPlatformEvent(account.DefaultFolderId));
            InstanceAwareClientEventHelper.SendEvent(
                $"{HomePageChangedMessage.HomePageChangedEventId}.FOR_INSTANCE",
                new InstanceAwareEventData(account.DefaultFolderId, account.AccountID), false);
        }


        /// <summary>
        /// Set the default folder for an account
        /// </summary>
        public void SetAccountDefaultFolder(AbstractUserContext userContext, string accountId, string folderId)
        {
            // Only the caller's right to manage default pages and the target account's existence
            // are checked. The folder ID is stored as given, and no client event is sent.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }
            if (String.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("accountId cannot be null nor empty", "accountId");
            }

            Account acct = userContext.GetAccount();
            if (acct == null)
            {
                throw new LoggedException("account cannot be null");
            }

            if (!PortalAdministratorModuleRight.VerifyCanManageDefaultPages(acct))
            {
                throw new UserNotAuthorizedException(
                    String.Format("account '{0}' cannot manage default folders", acct.AccountID)
                );
            }

            Account account = (Account)folderOrm.Fetch(typeof(Account), accountId, false, false);
            if (account == null)
            {
                throw new AccountNotFoundException(
                    String.Format("account '{0}' was not found", accountId)
                ) { AccountID = accountId };
            }

            account.DefaultFolderId = folderId;

            folderOrm.Store(account);
        }


        /// <summary>
        /// Set the default folder for a user group
        /// </summary>
        public void SetGroupDefaultFolder(AbstractUserContext userContext, string groupId, string folderId)
        {
            // Works the same way as SetAccountDefaultFolder, but for a group, which is fetched
            // through folderOrm and reported with GroupNotFoundException when missing.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }
            if (String.IsNullOrEmpty(groupId))
            {
                throw new ArgumentException("groupId cannot be null nor empty", "groupId");
            }
            
            Account acct = userContext.GetAccount();
            if (acct == null)
            {
                throw new LoggedException("account cannot be null");
            }

            if (!PortalAdministratorModuleRight.VerifyCanManageDefaultPages(acct))
            {
                throw new UserNotAuthorizedException(
                    String.Format("account '{0}' cannot manage default folders", acct.AccountID)
                );
            }

            Accounts.Group group = (Accounts.Group)folderOrm.Fetch(typeof(Accounts.Group), groupId, false, false);
            if (group == null)
            {
                throw new GroupNotFoundException(
                    String.Format("group '{0}' was not found", groupId)
                ) { GroupID = groupId };
            }

            group.DefaultFolderId = folderId;

            folderOrm.Store(group);
        }


        /// <summary>
        /// Set the Portal default folder
        /// </summary>
        public void SetPortalDefaultFolder(AbstractUserContext userContext, string folderId)
        {
            // After the management-right check, the folder ID is written into the internal
            // PortalSettings record, which is then stored.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }
            
            Account acct = userContext.GetAccount();
            if (acct == null)
            {
                throw new LoggedException("account cannot be null");
            }

            if (!PortalAdministratorModuleRight.VerifyCanManageDefaultPages(acct))
            {
                throw new UserNotAuthorizedException(
                    String.Format("account '{0}' cannot manage default folders", acct.AccountID)
                );
            }

            PortalSettings settings = PortalSettingsService.GetInternalPortalSettings();

            settings.DefaultFolderId = folderId;
            folderOrm.Store(settings);
        }


        /// <summary>
        /// Clear the default folder for current user
        /// </summary>
        public void ClearMyDefaultFolder(AbstractUserContext userContext)
        {
            // Clears and stores the caller's own default folder without a management right check
            // or any client event.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            //set Default folder ID
            account.DefaultFolderId = null;

            folderOrm.Store(account);
        }

        /// <summary>
        /// Clear the default folder for a group
        /// </summary>
        public void ClearGroupDefaultFolder(AbstractUserContext userContext, string groupId)
        {
            // Requires the management right, then sets the group's default folder to null and
            // stores the group.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            
            Account acct = userContext.GetAccount();
            if (acct == null)
            {
                throw new LoggedException("account cannot be null");
            }

            if (!PortalAdministratorModuleRight.VerifyCanManageDefaultPages(acct))
            {
                throw new UserNotAuthorizedException(
                    String.Format("account '{0}' cannot manage default folders", acct.AccountID)
                );
            }

            Accounts.Group group = (Accounts.Group)folderOrm.Fetch(typeof(Accounts.Group), groupId, false, false);
            if (group == null)
            {
                throw new GroupNotFoundException(
                    String.Format("group '{0}' was not found", groupId)
                ) { GroupID = groupId };
            }

            group.DefaultFolderId = null;

            folderOrm.Store(group);
        }

        /// <summary>
        /// Clear the default folder for an account
        /// </summary>
        public void ClearAccountDefaultFolder(AbstractUserContext userContext, string accountId)
        {
            // Requires the management right, then clears the target account's default folder and
            // stores the account.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account acct = userContext.GetAccount();
            if (acct == null)
            {
                throw new LoggedException("account cannot be null");
            }

            if (!PortalAdministratorModuleRight.VerifyCanManageDefaultPages(acct))
            {
                throw new UserNotAuthorizedException(
                    String.Format("account '{0}' cannot manage default folders", acct.AccountID)
                );
            }

            Account account = (Account)folderOrm.Fetch(typeof(Account), accountId, false, false);
            if (account == null)
            {
                throw new AccountNotFoundException(
                    String.Format("account '{0}' was not found", accountId)
                ) { AccountID = accountId };
            }

            account.DefaultFolderId = null;

            folderOrm.Store(account);
        }

        /// <summary>
        /// The entity is fetched through orm rather than folderOrm, and the result is passed to the
        /// overload that takes the entity.
        /// </summary>
        public ParentFolderData[] GetParentFolders(AbstractUserContext userContext, string id)
        {
            return GetParentFolders(userContext, orm.Fetch(id, false, false));
        }
    }
}
