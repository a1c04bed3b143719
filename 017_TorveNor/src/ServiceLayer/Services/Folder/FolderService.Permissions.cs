/*
 * Manages folder-level state for the folder service: which folders each client event session has
 * registered, folder settings such as default page and behavior type, sub-folder creation, and
 * per-account and per-group access rights. The static registration methods keep a shared
 * per-session list in userFolders and lock on the list object itself while editing it. Every
 * permission change goes through SetAccountPermission or SetGroupPermission. Those methods require
 * CanAdministrate on the folder and create, update or delete a single access-right record keyed by
 * folder and principal. They then clear the account-folder cache and push a FolderChangedMessage
 * to clients. The Add and Revoke wrappers first check whether that record already exists, and the
 * account variants also queue notification messages.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Data.Caching;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        /// <summary>
        /// Makes the registration list for one client event session match folderIds exactly.
        /// Entries for folders still listed are kept, and new ones are built from the caller's
        /// account, the current time and the caller's IP address. Example: with stored entries for
        /// A and B and folderIds {B, C}, B stays untouched with its original timestamp, A is
        /// dropped, and C is added if GetByID finds it.
        /// </summary>
        public static void SetUserFolders(AbstractUserContext userContext, string clientEventSessionId, string[] folderIds)
        {
            List<FolderRegistrationData> folders;
            // A null session id cannot key userFolders, so the call is ignored and nothing is
            // stored.
            if (clientEventSessionId == null)
            {
                return;
            }
            // This may be null when the session has no list yet; the branches below treat null as
            // needing a new list.
            List<FolderRegistrationData> folderUserInfo = userFolders[clientEventSessionId];
            // A null or empty folderIds clears the session: a new empty list replaces whatever was
            // stored, without locking the old one.
            if (folderIds == null || folderIds.Length == 0)
            {
                folderUserInfo = new List<FolderRegistrationData>();
            }
            else if (folderUserInfo == null)
            {
                // With no list yet, a fresh one is built. It stays local until it is stored at the
                // end, so it is not locked. This branch does no duplicate check, so a folder id
                // repeated in folderIds gives two entries.
                folderUserInfo = new List<FolderRegistrationData>();
                foreach (string id in folderIds)
                {
                    // Ids that GetByID resolves to null are skipped silently, so the list can end
                    // up shorter than folderIds.
                    TorveNor.ServiceLayer.Services.Folder.Folder f = Instance.GetByID(userContext, id);
                    if (f != null)
                    {
                        folders = folderUserInfo;
                        folders.Add(new FolderRegistrationData(
                            userContext.GetAccount().AccountID, 
                            userContext.GetAccount().EmailAddress, 
                            f.FolderID, 
                            f.ContainingFolderName, 
                            DateUtilities.Now(), 
                            UserContextHolder.GetCallerIpAddress()
                            ));
                    }
                }                
            } 
            else
            {
                // EnsureUserFolderRegistration locks this same list object, so the remove-and-add
                // merge on an existing list runs under that shared lock.
                lock (folderUserInfo)
                {
                    // Need to remove all folders not in folderIds
                    if (folderUserInfo.Count > 0)
                    {
                        // Keeps only entries whose FolderId appears in folderIds. The lambda scans
                        // the whole array for each entry, so the cost grows with entries times
                        // ids.
                        folderUserInfo.RemoveAll(delegate (FolderRegistrationData item)
                        {
                            bool found = false;
                            foreach (string folderId2 in folderIds)
                            {
                                if (folderId2 == item.FolderId)
                                {
                                    found = true;
                                }
                            }
                            return !found;
                        });
                    }
                    
                    // Adds a registration for each requested id not already present; existing
                    // entries keep their original timestamps, account and IP address.
                    foreach(string folderId in folderIds)
                    {
                        // The Count check skips the lookup for an empty list, and FirstOrDefault
                        // returns null when no entry has this FolderId. New entries are appended
                        // inside this loop, so here a repeated id in folderIds is added only once.
                        if (folderUserInfo.Count == 0 || System.Linq.Enumerable.FirstOrDefault<FolderRegistrationData>(folderUserInfo, (FolderRegistrationData item) => item.FolderId == folderId) == null)
                        {
                            // Ids that do not resolve are skipped here too, as in the branch that
                            // builds a new list.
                            TorveNor.ServiceLayer.Services.Folder.Folder f2 = Instance.GetByID(userContext, folderId);
                            if (f2 != null)
                            {
                                folders = folderUserInfo;
                                folders.Add(new FolderRegistrationData(
                                    userContext.GetAccount().AccountID, 
                                    userContext.GetAccount().EmailAddress, 
                                    f2.FolderID, 
                                    f2.EntityName, 
                                    DateUtilities.Now(), 
                                    UserContextHolder.GetCallerIpAddress()
                                    ));
                            }                               
                        }                           
                    }
                    
                }                
            }            
            // Stores the list back under the session id on every path with a non-null session.
            // This is how a newly built or cleared list becomes visible to later calls.
            userFolders[clientEventSessionId] = folderUserInfo;
        }
        /// <summary>
        /// Registers a single folder for the session, or refreshes its LastAccessTime if it is
        /// already registered; unlike SetUserFolders it never removes entries. The folder must be
        /// non-null, because its FolderID and EntityName are read.
        /// </summary>
        public static void EnsureUserFolderRegistration(AbstractUserContext userContext, string clientEventSessionId, TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            List<FolderRegistrationData> folderUserInfo = userFolders[clientEventSessionId];
            // A session without a list gets a new one, which is published to userFolders inside
            // the lock below.
            if (folderUserInfo == null)
            {
                folderUserInfo = new List<FolderRegistrationData>();
            }
            lock (folderUserInfo)
            {
                // Written back on every call: a list created above gets stored, and an existing
                // list is reassigned to the same key.
                userFolders[clientEventSessionId] = folderUserInfo;
                // An empty list cannot hold a match, so the lookup is skipped and the folder is
                // appended directly.
                if (folderUserInfo.Count == 0)
                {
                    folderUserInfo.Add(new FolderRegistrationData(
                        userContext.GetAccount().AccountID, 
                        userContext.GetAccount().EmailAddress, 
                        folder.FolderID, 
                        folder.EntityName, 
                        DateUtilities.Now(), 
                        UserContextHolder.GetCallerIpAddress()
                        ));
                }
                else
                {
                    // Matches on FolderId only. Account and IP address are not compared, so a
                    // second caller on the same session updates the existing entry instead of
                    // adding one.
                    FolderRegistrationData existingItem = System.Linq.Enumerable.FirstOrDefault<FolderRegistrationData>(folderUserInfo, (FolderRegistrationData f) => f.FolderId == folder.FolderID);
                    if (existingItem == null)
                    {
                        folderUserInfo.Add(new FolderRegistrationData(
                            userContext.GetAccount().AccountID, 
                            userContext.GetAccount().EmailAddress,
                            folder.FolderID, 
                            folder.EntityName,
                            DateUtilities.Now(), 
                            UserContextHolder.GetCallerIpAddress()
                            ));
                    }
                    else
                    {
                        // Only the access time changes; the stored account, email and IP address
                        // stay those of the first registration.
                        existingItem.LastAccessTime = DateUtilities.Now();
                    }
                }
            }
        }

        /// <summary>
        /// Sets and persists the folder's DefaultPageName. Both strings must be non-null, and a
        /// missing folder raises FolderNotFoundException carrying the requested id.
        /// </summary>
        public void SetDefaultPage(AbstractUserContext userContext, string folderId, string pageName)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (pageName == null)
            {
                throw new System.ArgumentNullException("pageName");
            }

            TorveNor.ServiceLayer.Services.Folder.Folder f = folderOrm.Fetch(folderId);
            if (f == null)
            {
                FolderNotFoundException ex = new FolderNotFoundException(string.Format("folder '{0}' was not found", folderId));
                ex.FolderID = folderId;
                throw ex;
            }

            f.DefaultPageName = pageName;
            log.Debug("updating folder '{0}'", folderId);
            folderOrm.Store(f);
            log.Debug("folder '{0}' was successfully updated.", folderId);
        }

        /// <summary>
        /// Points a folder at a behavior type given by full name, then refreshes the folder's short
        /// type name from that behavior. The type is resolved before the folder is fetched, so an
        /// unknown type name fails with ArgumentException even when the folder id is also invalid.
        /// </summary>
        public void SetFolderBehavior(AbstractUserContext userContext, string folderId, string folderBehaviorTypeName)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            Type type = TypeUtilities.FindTypeByFullName(folderBehaviorTypeName);
            if (type == null)
            {
                throw new System.ArgumentException(string.Format("folder behavior type '{0}' was not found", folderBehaviorTypeName));
            }

            log.Debug("fetching folder");
            TorveNor.ServiceLayer.Services.Folder.Folder folder = folderOrm.Fetch(folderId);
            if (folder == null)
            {
                FolderNotFoundException ex = new FolderNotFoundException(string.Format("Folder with id={0} does not exist", folderId));
                ex.FolderID = folderId;
                throw ex;
            }

            // Stores the resolved type's FullName. It is assigned before FolderTypeName is derived
            // from folder.GetFolderBehavior(), so the short name is computed with the new behavior
            // type already in place.
            folder.FolderBehaviorType = type.FullName;
            folder.FolderTypeName = folder.GetFolderBehavior().GetFolderShortTypeName(folder);
            
            log.Debug("updating folder");
            folderOrm.Store(folder);
        }   

        /// <summary>
        /// Creates a sub-folder under parentFolderId and returns its id. Checks run in this order:
        /// arguments, id collision, parent existence, name collision in the parent, then CanAdd on
        /// the parent for the caller. Only after all of them pass is the folder built and handed to
        /// SetupSubFolder.
        /// </summary>
        public string CreateSubFolder(AbstractUserContext userContext, string folderId, string name, string folderBehaviorType, string parentFolderId)
        {
            if (userContext == null)
            {
                throw new System.ArgumentNullException("userContext");
            }

            if (name == null)
            {
                throw new System.ArgumentNullException("name");
            }

            // Whitespace-only names are rejected as well as empty ones, but the name is stored
            // untrimmed.
            if (name.Trim().Length == 0)
            {
                throw new System.ArgumentException("folder name cannot be empty", "name");
            }

            // A parent is mandatory, so this path never creates a root folder.
            if (string.IsNullOrEmpty(parentFolderId))
            {
                throw new System.ArgumentException("parentFolderId cannot be null nor empty", "parentFolderId");
            }

            // A null folderId skips the collision check; SetupSubFolder then requires FolderID to
            // be set once the folder is stored.
            if (folderId != null && folderOrm.Exists(folderId))
            {
                throw new EntityAlreadyExistsException() { EntityID = folderId };
            }

            // check existance of parent folder
            if (!folderOrm.Exists(parentFolderId))
            {
                FolderNotFoundException ex = new FolderNotFoundException(string.Format("parent folder '{0}' was not found", parentFolderId));
                ex.FolderID = parentFolderId;
                throw ex;
            }

            // To avoid duplicate entity exception being thrown later, check name first
            if (this.GetFolderByParentIDAndName(new SystemUserContext(), parentFolderId, name) != null)
            {
                // Reached when a folder with this name is found under the same parent. The lookup
                // uses a new SystemUserContext rather than the caller's context.
                FolderAlreadyExistsException ex = new FolderAlreadyExistsException(
                    string.Format("folder named '{0}' already exists in folder '{1}'", name, parentFolderId));
                ex.FolderName = name;
                throw ex;
            }

            // The permission check comes after the existence and name checks. A caller lacking
            // CanAdd therefore still gets FolderNotFoundException or FolderAlreadyExistsException
            // in those cases.
            EnsureUserContextPermissions(userContext, parentFolderId, FolderPermission.CanAdd);

            Folder folder = new Folder(folderId, name, parentFolderId);

            // folderBehaviorType is stored exactly as given, without the type lookup that
            // SetFolderBehavior performs.
            folder.FolderBehaviorType = folderBehaviorType;

            SetupSubFolder(userContext, folder);
            
            // Read after SetupSubFolder, which throws if the store left FolderID null.
            return folder.FolderID;
        }

        /// <summary>
        /// Persists a new folder and, unless it inherits permissions, gives the creating account
        /// default permissions on it. Store failures are wrapped in a LoggedException naming the
        /// folder. BusinessRuleException and FrameworkException are the exceptions: they propagate
        /// with their original type.
        /// </summary>
        private void SetupSubFolder(AbstractUserContext userContext, Folder folder)
        {
            log.Debug("storing new subfolder '{0}'", folder.EntityName);
            try
            {
                folderOrm.Store(folder);
            }
            catch (BusinessRuleException)
            {
                // Rethrown as is, so callers can still catch business-rule and framework errors by
                // their own type.
                throw;
            }
            catch (FrameworkException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error storing new subfolder '{0}'", folder.EntityName), ex);
            }

            // Checked after the store because the id passed to CreateSubFolder may have been null.
            if (folder.FolderID == null)
            {
                throw new LoggedException(string.Format("FolderID not set after saving folder '{0}'", folder.EntityName));
            }

            Account account;

            try
            {
                // The account is fetched only after the folder is stored. A failure here therefore
                // leaves the stored folder in place without default permissions.
                account = userContext.GetAccount();
                if (account == null)
                {
                    // This throw sits inside the try, so the catch below wraps it again in a
                    // second LoggedException.
                    throw new LoggedException("null account gotten from usercontext");
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException("error fetching account from usercontext", ex);
            }

            // Folders that inherit permissions get no record of their own; only non-inheriting
            // folders get defaults for the creator's account.
            if (!folder.InheritPermissions)
            {
                log.Debug("setting Default Permissions to folder '{0}'", folder.EntityName);
                try
                {
                    SetDefaultPermissions(folder.FolderID, account.AccountID);
                }
                catch (Exception ex)
                {
                    throw new LoggedException(string.Format("error setting Default Permissions to folder '{0}", folder.EntityName), ex);
                }
            }
        }

        /// <summary>
        /// If the requested folder name exists in the parent folder, returns true. Else returns false.
        /// </summary>
        public bool EnsureFolderName(AbstractUserContext userContext, string parentFolderId, string name, bool isRootFolder)
        {
            // Returns true when the name is already taken. Both lookups run under a new
            // SystemUserContext, and the userContext argument is not used. For a root folder,
            // parentFolderId is ignored and the name is matched among root folders only.
            if (isRootFolder)
            {
                if (GetRootFolderByName(new SystemUserContext(), name) != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (this.GetFolderByParentIDAndName(new SystemUserContext(), parentFolderId, name) != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Grants an account a permission on a folder where it has no record yet, then queues the
        /// 'Account Permissions Created' notification. An existing record makes this method throw,
        /// so changing an existing grant has to go through SetAccountPermission.
        /// </summary>
        public void AddAccountPermission(AbstractUserContext userContext, string folderId, string accountId, FolderPermission permissionType)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (accountId == null)
            {
                throw new System.ArgumentNullException("accountId");
            }

            if (userContext == null)
            {
                throw new System.ArgumentNullException("userContext");
            }

            // Determine if permissions exist for the account + folder combination 
            string recordID = FolderPermissionHelper.MakeFolderAccessRightID(folderId, accountId);
            // MakeFolderAccessRightID(folderId, accountId) yields the same key
            // SetAccountPermission fetches and stores under, so there is one record per folder and
            // account.
            if (folderOrm.Exists(recordID))
            {
                throw new BusinessRuleException(
                    string.Format("{0}{1}{2}", 
                    "Selected account already has permission to this folder.", 
                    System.Environment.NewLine, 
                    "Use 'Manage Permissions' action to edit permission level"
                    ));
            }

            // Performs the CanAdministrate check and the store; if it throws, no notification is
            // sent.
            SetAccountPermission(userContext, folderId, accountId, permissionType);

            // Send out a notification that that permisions are created (added)
            SendNotificationAccountPermissionsCreated(permissionType, accountId, folderId);
        }

        /// <summary>
        /// Queues an HTML notification to accountId describing the new grant, but only when a
        /// notification type named 'Account Permissions Created' exists; otherwise nothing happens.
        /// The creator shown is the account from UserContextHolder.GetCurrent(), not a passed
        /// context. The account and folder are loaded under a new SystemUserContext.
        /// </summary>
        public void SendNotificationAccountPermissionsCreated(FolderPermission permissionInfo, string accountId, string folderId)
        {
            NotificationType messageType = NotificationService.Instance.GetNotificationTypeByName(UserContextHolder.GetCurrent(), "Account Permissions Created");

            if (messageType != null)
            {
                Account acc = AccountService.Instance.GetByID(new SystemUserContext(), accountId);

                NotificationMessage message = new NotificationMessage();
                // The account and folder must both exist, because their EntityName is read here
                // without null checks.
                message.Subject = string.Format("'Account Permissions Created for User {0} for the Folder {1}", acc.EntityName, FolderService.Instance.GetByID(new SystemUserContext(), folderId).EntityName);

                StringBuilder msgBuilder = new StringBuilder();
                msgBuilder.AppendLine("<html><body>");

                msgBuilder.Append("<p><span style=\"font-weight:bold\">Account Permissions Created by: </span><span>");
                msgBuilder.Append(UserContextHolder.GetCurrent().GetAccount().EmailAddress);
                msgBuilder.Append("</span></p>");

                msgBuilder.Append("<p><span style=\"font-weight:bold\">Permissions Assigned To: </span><span>");
                msgBuilder.Append(acc.EmailAddress);
                msgBuilder.Append("</span></p>");

                msgBuilder.Append("<p><span style=\"font-weight:bold\">With Permissions: </span><span>");
                // The FolderPermission value is appended in its ToString form.
                msgBuilder.Append(permissionInfo);
                msgBuilder.Append("</span></p>");

                msgBuilder.Append("</body></html>");

                message.FolderId = folderId;
                message.FolderPath = FolderService.Instance.GetByID(new SystemUserContext(), folderId).FullPath;
                message.ResponseUrl = FolderService.Instance.GetFolderUrl(new SystemUserContext(), folderId);
                message.Text = msgBuilder.ToString();

                // Queued with the notification type id, the recipient account and the folder;
                // delivery is left to NotificationService.
                NotificationService.Instance.QueueNotification(UserContextHolder.GetCurrent(), messageType.NotificationTypeID, accountId, folderId, message);
            }
        }

        /// <summary>
        /// Group counterpart of AddAccountPermission. It throws BusinessRuleException when the
        /// folder-group record already exists and otherwise delegates to SetGroupPermission. No
        /// notification is queued for groups.
        /// </summary>
        public void AddGroupPermission(AbstractUserContext userContext, string folderId, string groupId, FolderPermission permissionType)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (groupId == null)
            {
                throw new System.ArgumentNullException("groupId");
            }

            if (userContext == null)
            {
                throw new System.ArgumentNullException("userContext");
            }

            // Determine if permissions exist for the group + folder combination 
            string recordID = FolderPermissionHelper.MakeFolderAccessRightID(folderId, groupId);
            if (folderOrm.Exists(recordID))
            {
                throw new BusinessRuleException(
                    string.Format("{0}{1}{2}",
                    "Selected group already has permission to this folder.",
                    System.Environment.NewLine,
                    "Use 'Manage Permissions' action to edit permission level"
                    ));
            }

            SetGroupPermission(userContext, folderId, groupId, permissionType);
        }

        /// <summary>
        /// Removes an account's direct grant on a folder by setting it to None, which makes
        /// SetAccountPermission delete the record. It then queues an 'Account Permissions Revoked'
        /// notification when that notification type exists.
        /// </summary>
        public void RevokeAccountPermission(AbstractUserContext userContext, string folderId, string accountId)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (accountId == null)
            {
                throw new System.ArgumentNullException("accountId");
            }

            if (userContext == null)
            {
                throw new System.ArgumentNullException("userContext");
            }

            // Determine if permissions exist for the account + folder combination 
            string recordID = FolderPermissionHelper.MakeFolderAccessRightID(folderId, accountId);
            // Unlike AddAccountPermission, this existence check names the AccountFolderAccessRight
            // type. A missing record yields EntityNotFoundException carrying that record id and
            // type name.
            if (!folderOrm.Exists(typeof(AccountFolderAccessRight), recordID))
            {
                throw new Data.ORMapper.EntityNotFoundException()
                {
                    EntityID = recordID,
                    EntityTypeName = typeof(AccountFolderAccessRight).FullName,
                };
            }

            // Passing None takes the delete branch of SetAccountPermission, which also clears the
            // cache and sends the folder changed event.
            SetAccountPermission(userContext, folderId, accountId, FolderPermission.None);

            // Folder and account are loaded after the delete. The account lookup uses the caller's
            // context, while the folder comes straight from folderOrm.
            var folder = folderOrm.Fetch(folderId);
            var account = AccountService.Instance.GetByID(userContext, accountId);
            var service = NotificationService.Instance;
            NotificationType messageType = service.GetNotificationTypeByName(UserContextHolder.GetCurrent(), "Account Permissions Revoked");

            if (messageType != null)
            {
                NotificationMessage message = new NotificationMessage();
                message.Subject = string.Format("Account Permissions Revoked for User '{0}' for Folder '{1}'", account.EmailAddress, folder.EntityName);

                StringBuilder msgBuilder = new StringBuilder();
                msgBuilder.AppendLine("<html><body>");

                msgBuilder.Append("<p><span style=\"font-weight:bold\">Account Permissions Revoked by: </span><span>");
                // The revoker shown is the account of the passed userContext, whereas the created
                // notification uses UserContextHolder.GetCurrent().
                msgBuilder.Append(userContext.GetAccount().EmailAddress);
                msgBuilder.Append("</span></p>");

                msgBuilder.Append("</body></html>");

                message.Text = msgBuilder.ToString();
                message.FolderId = folderId;
			    message.FolderPath = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderId).FullPath;
                message.ResponseUrl = FolderService.Instance.GetFolderUrl(UserContextHolder.GetCurrent(), folderId);

                // Sent to the account whose grant was removed, so that account is still the
                // recipient after losing access.
                service.QueueNotification(UserContextHolder.GetCurrent(), messageType.NotificationTypeID, accountId, folderId, message);
            }
        }
        
        /// <summary>
        /// Group counterpart of RevokeAccountPermission. It verifies that the
        /// GroupFolderAccessRight record exists, then sets the permission to None so
        /// SetGroupPermission deletes it. No notification follows.
        /// </summary>
        public void RevokeGroupPermission(AbstractUserContext userContext, string folderId, string groupId)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (groupId == null)
            {
                throw new System.ArgumentNullException("groupId");
            }

            if (userContext == null)
            {
                throw new System.ArgumentNullException("userContext");
            }

            // Determine if permissions exist for the group + folder combination 
            string recordID = FolderPermissionHelper.MakeFolderAccessRightID(folderId, groupId);
            if (!folderOrm.Exists(typeof(GroupFolderAccessRight), recordID))
            {
                throw new Data.ORMapper.EntityNotFoundException()
                {
                    EntityID = recordID,
                    EntityTypeName = typeof(GroupFolderAccessRight).FullName,
                };
            }

            SetGroupPermission(userContext, folderId, groupId, FolderPermission.None);
        }

        /// <summary>
        /// Creates, updates or deletes the single AccountFolderAccessRight record for folderId and
        /// accountId, after checking that the folder and account exist and the caller holds
        /// CanAdministrate on the folder. No record with a non-None value creates one, and an
        /// existing record with a non-None value is updated. An existing record with None is
        /// deleted, and no record with None changes nothing. In every case the cache is cleared and
        /// a folder changed event is sent.
        /// </summary>
        public void SetAccountPermission(AbstractUserContext userContext, string folderId, string accountId, FolderPermission permissionType)
        {
            if (userContext == null)
            {
                throw new System.ArgumentNullException("userContext");
            }

            if (accountId == null)
            {
                throw new System.ArgumentNullException("accountId");
            }

            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (!folderOrm.Exists(folderId))
            {
                throw new FolderNotFoundException(){FolderID = folderId};
            }

            // Checked before the account is loaded, so a caller without CanAdministrate fails even
            // for an unknown account id.
            EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanAdministrate);

            Account account;
            try
            {
                // The account is fetched through folderOrm by type. A fetch error is wrapped,
                // while a missing account raises AccountNotFoundException below.
                account = (Account)folderOrm.Fetch(typeof(Account), accountId);
            }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error fetching account '{0}'", accountId), ex);
            }

            if (account == null)
            {
                throw new AccountNotFoundException() { AccountID = accountId };
            }

            string recordID = FolderPermissionHelper.MakeFolderAccessRightID(folderId, accountId);

            log.Debug("fetching AccountFolderAccessRight entity '{0}'", recordID);
            AccountFolderAccessRight folderAccessRight;

            try
            {
                folderAccessRight = (AccountFolderAccessRight)folderOrm.Fetch(typeof(AccountFolderAccessRight), recordID);
            }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error fetching AccountFolderAccessRight entity '{0}'", recordID), ex);
            }

            // No record exists yet for this folder and account.
            if (folderAccessRight == null)
            {
                if (permissionType != FolderPermission.None)
                {
                    log.Debug(string.Format("account '{0}' has no permission on folder '{1}'. adding folder permission '{2}'.", accountId, folderId, permissionType));

                    // New records are created with Hidden set to true and named after the
                    // account's email address, or an empty string when it has none.
                    folderAccessRight = new AccountFolderAccessRight();
                    folderAccessRight.UserAccessRightsId = recordID;
                    folderAccessRight.EntityName = account.EmailAddress ?? "";
                    folderAccessRight.Account = account;
                    folderAccessRight.EntityFolderID = folderId;
                    folderAccessRight.Hidden = true;

                    // FolderPermissionHelper writes the permission level into the record before
                    // the record is stored.
                    FolderPermissionHelper.SetPermission(folderAccessRight, permissionType);

                    log.Debug("storing AccountFolderAccessRight entity '{0}'", recordID);
                    try
                    {
                        folderOrm.Store(folderAccessRight);                                
                        // An audit message is posted only when the DefaultAuditSettings UserLogin
                        // setting is on, and the folder is fetched again to supply its FolderName.
                        if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                        {
                            var entity = folderOrm.Fetch(folderId);
                            AuditSteps.PostAuditMessageWithEntityName(typeof(AccountFolderAccessRight).FullName, folderId, entity.FolderName, Services.AuditService.ChangeType.Updated, $"Folder access right added for account {account.EntityName} ({accountId})");
                        }
                    }
                    catch (FolderException)
                    {
                        // A FolderException from the store or audit passes through unchanged;
                        // anything else becomes a LoggedException naming the record.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new LoggedException(string.Format("error storing AccountFolderAccessRight entity '{0}'", recordID), ex);
                    }
                }
                else
                {
                    log.Debug("permissionType == None so no permission was added");
                }
            }
            else if (permissionType != FolderPermission.None)
            {
                log.Debug(string.Format("setting user folder permission '{0}' = '{1}'.", recordID, permissionType));

                // The account reference is reassigned from the freshly fetched entity before the
                // permission is changed.
                folderAccessRight.Account = account;

                FolderPermissionHelper.SetPermission(folderAccessRight, permissionType);

                log.Debug("storing AccountFolderAccessRight entity '{0}'", recordID);
                try
                {
                    folderOrm.Store(folderAccessRight);                           
                    if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                    {
                        var entity = folderOrm.Fetch(folderId);
                        AuditSteps.PostAuditMessageWithEntityName(typeof(AccountFolderAccessRight).FullName, folderId, entity.FolderName, Services.AuditService.ChangeType.Updated, $"Folder access right added for account {account.EntityName} ({accountId})");
                    }
                }
                catch (FolderException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new LoggedException(string.Format("error storing AccountFolderAccessRight entity '{0}'", recordID), ex);
                }
            }
            else
            {
                // The record exists and permissionType is None, so the record is deleted; this is
                // how both revoke methods remove a grant.
                log.Debug("deleting AccountFolderAccessRight entity '{0}'", recordID);
                try
                {
                    folderOrm.Delete(typeof(AccountFolderAccessRight), recordID);
                    if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                    {
                        var entity = folderOrm.Fetch(folderId);
                        AuditSteps.PostAuditMessageWithEntityName(typeof(AccountFolderAccessRight).FullName, folderId, entity.FolderName,
                            Services.AuditService.ChangeType.Updated, $"Folder access right removed for account {account.EntityName} ({accountId})");
                    }
                }
                catch (FolderException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new LoggedException(string.Format("error deleting AccountFolderAccessRight entity '{0}'", recordID), ex);
                }
            }

            // Runs on every path, including the one that changes nothing. The call takes no key,
            // so it clears the whole account-folder cache rather than only entries for this
            // folder.
            Data.Caching.LocalCaches.AccountFolderXRefCache.RemoveAll();

            // Need to send a folder changed message
            ClientEventsService.SendEvent(folderId, new FolderChangedMessage() { FolderId = folderId, TreeStructureImpact = true });
        }

        /// <summary>
        /// Group counterpart of SetAccountPermission, with the same four outcomes on
        /// GroupFolderAccessRight records keyed by folderId and groupId. A missing folder raises
        /// LoggedException rather than FolderNotFoundException. The folder existence check also
        /// runs before the groupId null check.
        /// </summary>
        public void SetGroupPermission(AbstractUserContext userContext, string folderId, string groupId, FolderPermission permissionType)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (!this.GetORM().Exists(folderId))
            {
                throw new LoggedException("folder does not exist");
            }

            if (groupId == null)
            {
                throw new System.ArgumentNullException("groupId");
            }

            // The caller needs CanAdministrate on the folder before the group is even fetched.
            EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanAdministrate);

            Group group;
            try
            {
                group = (Group)folderOrm.Fetch(typeof(Group), groupId);
            }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error fetching group '{0}'", groupId), ex);
            }

            if (group == null)
            {
                // A missing group raises GroupNotFoundException with the requested id.
                throw new Services.Groups.GroupNotFoundException() { GroupID = groupId };
            }

            string recordID = FolderPermissionHelper.MakeFolderAccessRightID(folderId, groupId);

            log.Debug("fetching GroupFolderAccessRight entity '{0}'", recordID);
            GroupFolderAccessRight folderAccessRight;

            try
            {
                folderAccessRight = (GroupFolderAccessRight)folderOrm.Fetch(typeof(GroupFolderAccessRight), recordID);
            }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error fetching GroupFolderAccessRight entity '{0}'", recordID), ex);
            }

            if (folderAccessRight == null)
            {
                if (permissionType != FolderPermission.None)
                {
                    log.Debug(string.Format("group '{0}' has no permission on folder '{1}'. adding folder permission '{2}'.", groupId, folderId, permissionType));

                    folderAccessRight = new GroupFolderAccessRight();
                    folderAccessRight.GroupAccessRightsId = recordID;
                    // New group records are named after the group and hidden, mirroring the
                    // account path.
                    folderAccessRight.EntityName = group.EntityName ?? "";
                    folderAccessRight.GroupValue = group;
                    folderAccessRight.EntityFolderID = folderId;
                    folderAccessRight.Hidden = true;

                    FolderPermissionHelper.SetPermission(folderAccessRight, permissionType);

                    log.Debug("storing GroupFolderAccessRight entity '{0}'", recordID);
                    try
                    {
                        folderOrm.Store(folderAccessRight);                               
                        if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                        {
                            var entity = folderOrm.Fetch(folderId);
                            AuditSteps.PostAuditMessageWithEntityName(typeof(AccountFolderAccessRight).FullName, folderId, entity.FolderName, Services.AuditService.ChangeType.Updated, $"Folder access right added for group {group.EntityName} ({groupId})");
                        }
                    }
                    catch (FolderException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new LoggedException(string.Format("error storing GroupFolderAccessRight entity '{0}'", recordID), ex);
                    }
                }
                else
                {
                    log.Debug("permissionType == None so no permission was added");
                }
            }
            else if (permissionType != FolderPermission.None)
            {
                log.Debug(string.Format("setting group folder permission '{0}' = '{1}'.", recordID, permissionType));

                // The group reference is refreshed, then the new level overwrites the old one on
                // the existing record; this update path posts no audit message.
                folderAccessRight.GroupValue = group;

                FolderPermissionHelper.SetPermission(folderAccessRight, permissionType);

                log.Debug("storing GroupFolderAccessRight entity '{0}'", recordID);
                try
                {
                    folderOrm.Store(folderAccessRight);
                }
                catch (FolderException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new LoggedException(string.Format("error storing GroupFolderAccessRight entity '{0}'", recordID), ex);
                }
            }
            else
            {
                // The record exists and permissionType is None, so the record is deleted, as
                // RevokeGroupPermission relies on.
                log.Debug("deleting GroupFolderAccessRight entity '{0}'", recordID);
                try
                {
                    folderOrm.Delete(typeof(GroupFolderAccessRight), recordID);
                    if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                    {
                        var entity = folderOrm.Fetch(folderId);
                        AuditSteps.PostAuditMessageWithEntityName(typeof(AccountFolderAccessRight).FullName, folderId, entity.FolderName,
                            Services.AuditService.ChangeType.Updated, $"Folder access right deleted for group {group.EntityName} ({groupId})");
                    }
                }
                catch (FolderException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new LoggedException(string.Format("error deleting GroupFolderAccessRight entity '{0}'", recordID), ex);
                }
            }

            // The account-folder cache is cleared for group changes too, as in
            // SetAccountPermission.
            Data.Caching.LocalCaches.AccountFolderXRefCache.RemoveAll();

            // Need to send a folder changed message
            ClientEventsService.SendEvent(folderId, new FolderChangedMessage() { FolderId = folderId, TreeStructureImpact = true });
        }

        /// <summary>
        /// Returns the permission stored directly for accountId on folderId, or None when no record
        /// exists; group grants are not consulted here. Reading one's own permission needs CanUse,
        /// while reading another account's needs CanAdministrate.
        /// </summary>
        public FolderPermission GetAccountPermission(AbstractUserContext userContext, string folderId, string accountId)
        {
            if (folderId == null)
            {
                throw new System.ArgumentNullException("folderId");
            }

            if (accountId == null)
            {
                throw new System.ArgumentNullException("accountId");
            }

            if (userContext == null)
            {
                throw new System.ArgumentNullException("userContext");
            }

            if (!folderOrm.Exists(folderId))
            {
                throw new FolderNotFoundException() { FolderID = folderId };
            }

            // This is the caller's account, taken from userContext, while accountId names the
            // account being queried. A deleted caller account raises AccountNotFoundException
            // carrying the queried id.
            Account account = userContext.GetAccount();
            if (account.Deleted)
            {
                throw new AccountNotFoundException() { AccountID = accountId };
            }

            if (account == null)
            {
                throw new LoggedException("account gotten from AbstarctUserContext.GetAccount() is null");
            }

            log.Debug(string.Format("enforcing security for account '{0}' in folder '{1}'", account.AccountID, folderId));

            // Example: caller account X asking about X needs only CanUse on the folder, but asking
            // about account Y needs CanAdministrate.
            if (account.AccountID == accountId)
            {
                EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanUse);
            }
            else
            {
                EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanAdministrate);
            }

            string recordID = FolderPermissionHelper.MakeFolderAccessRightID(folderId, accountId);

            log.Debug("fetching AccountFolderAccessRight entity '{0}'", recordID);
            AccountFolderAccessRight folderAccessRight;
            try
            {
                folderAccessRight = (AccountFolderAccessRight)folderOrm.Fetch(typeof(AccountFolderAccessRight), recordID);
            }
            catch(Exception ex)
            {
                throw new LoggedException(string.Format("error fetching AccountFolderAccessRight entity '{0}'", recordID), ex);
            }

            if (folderAccessRight == null)
            {
                // An account without a direct record reads as None here even if one of its groups
                // grants access.
                return FolderPermission.None;
            }

            return FolderPermissionHelper.GetPermission(folderAccessRight);
        }

        /// <summary>
        /// Delegates to GetAccountEffectivePermissionInternal, whereas GetAccountPermission reads
        /// only the account's direct record.
        /// </summary>
        public FolderPermission GetAccountEffectivePermission(AbstractUserContext userContext, string folderId, string accountId)
        {
            return GetAccountEffectivePermissionInternal(userContext, folderId, accountId);
        }
    }
}
