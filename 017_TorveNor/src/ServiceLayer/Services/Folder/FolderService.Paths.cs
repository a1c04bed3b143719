/*
 * Works out folders and folder-related actions for a user. Path lookups split a path into names.
 * The root folder is found by name, and each child is found through GetFolderByParentIDAndName,
 * which reads and fills the static foldersByParent cache keyed by parent ID plus name. All of
 * these share the static folderOrm for existence checks, fetches, stores and counts. Permission
 * checks run only on the folder finally returned, because the walk itself uses SystemUserContext.
 * The file also builds the global action list, reparents folders, creates root folders with
 * default permissions, and reads or trims per-session folder registrations in the static
 * userFolders store.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        /// <summary>
        /// Starts from the GlobalActions singleton's list. It may then append an inline designer
        /// action, an account impersonation editor and a change-password editor. The result is
        /// filtered to the requested action types, stripped of designer-project folder creation on
        /// repository servers, and each remaining action is given a unique name built from its
        /// name, category and subcategory.
        /// </summary>
        public BaseActionType[] GetGlobalActions(AbstractUserContext userContext, EntityActionType[] actionTypes)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (actionTypes == null)
                throw new ArgumentNullException("actionTypes");
            log.Debug("getting global actions");

            var actions = TorveNor.ServiceLayer.Actions.GlobalActions.GetInstance().GetActions(userContext, actionTypes);
            if (actions == null)
            {
                // An empty array stands in for a null result so that the Concat calls below always
                // have a source to extend.
                actions = new BaseActionType[0];
            }

            //add inline designer action
            var designSettings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            var groups = userContext.GetAccount().GetGroupsForCurrentAccount();
            if (designSettings != null)
            {
                // The designer action is added when no restricted groups are configured (null or
                // empty), or when any configured name equals the EntityName of one of the
                // account's groups. Example: with restricted ["Designers"], an account in
                // Designers and Viewers gets it, but an account only in Viewers does not.
                if (designSettings.InlinePageEditingRestrictedGroups == null || designSettings.InlinePageEditingRestrictedGroups.Length == 0 ||
                    designSettings.InlinePageEditingRestrictedGroups.Any(x => groups.FirstOrDefault(g => g.EntityName == x) != null))
                {
                    actions = actions.Concat(new[] { new ShowInlineDesignerAction() }).ToArray();
                }
            }

            var portalsettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The edit object is seeded with the account's current AllowedImpersonations so the
            // form opens on the existing values. AddImpersonations later writes the edited list
            // back.
            var item = new AccountImpersonations { AllowedImpersonations = userContext.GetAccount().AllowedImpersonations };
            if (portalsettings.ShowAcctImpersonationAction)
            {
                actions = actions.Concat(new BaseActionType[] {
                new EditObjectAction(typeof(AccountImpersonations), "Account Impersonation"
                    , "Adds a account impersonation", null, "Add Account Impersonation"
                    , item, AddImpersonations)
                {
                    PortalActionSection = true,
                    OkActionName = "SAVE IMPERSONATION",
                    CancelActionName = null,
                    InvokeEntityType = typeof(AccountImpersonations).FullName

                }
            }).ToArray();
            }

            var userAcct = userContext.GetAccount();
            //add change password action
            if (userAcct.AccountID != Constants.GUEST_ACCOUNT_ID && userAcct.AuthenticationType == UserAuthenticationType.Password && !userAcct.IsSSOAccount())
            {
                if (PasswordCredentialsUserContext.PasswordHandler == null || PasswordCredentialsUserContext.PasswordHandler.PasswordsMaintainedInSystem)
                {
                    actions = actions.Concat(new BaseActionType[] {
                    new EditObjectAction(typeof(ChangePasswordEditObject), "Change Password", "Changes Password", null,
                        "Change Password", new ChangePasswordEditObject(userAcct.EmailAddress), SetNewPassword)
                    {
                        PortalActionSection = true,
                        OkActionName = "CHANGE PASSWORD",
                        CancelActionName = null
                    }
                }).ToArray();
                }
            }

            // Filtering runs after every append, so the designer, impersonation and password
            // actions are also dropped when their type was not requested.
            var filteredActionList = FilterActionListByType(actionTypes, actions);

            // On repository servers, CreateFolderAction and CreateRootFolderAction entries whose
            // BehaviorType is DesignerProjectFolder are removed. Other folder-creation actions are
            // kept.
            if (Settings.GetSettings().GetServerType() == ServerType.Repository)
                filteredActionList = filteredActionList.Where(r => !(r is CreateFolderAction createFolder && createFolder.BehaviorType == typeof(DesignerProjectFolder))
                    && !(r is CreateRootFolderAction createRootFolder && createRootFolder.BehaviorType == typeof(DesignerProjectFolder))).ToList();

            // Set Unique Action Headers
            foreach (var action in filteredActionList)
                action.ActionUniqueName = ActionIdentifierHelper.MakeGlobalActionUniqueName(action.Name, action.Category, action.SubCategory);

            return filteredActionList.ToArray();
        }

        /// <summary>
        /// Edit-action callback. The edited object replaces the account's AllowedImpersonations
        /// list wholesale, and the account is then persisted with Store.
        /// </summary>
        private void AddImpersonations(AbstractUserContext userContext, object obj)
        {
            var impersonations = obj as AccountImpersonations;
            userContext.GetAccount().AllowedImpersonations = impersonations.AllowedImpersonations;
            userContext.GetAccount().Store();
        }

        /// <summary>
        /// Edit-action callback. It sets the password on the current account's ID and passes a new
        /// SystemUserContext to AccountService rather than the caller's context. It does nothing
        /// when the context has no account.
        /// </summary>
        private void SetNewPassword(AbstractUserContext userContext, object obj)
        {
            var item = (ChangePasswordEditObject)obj;
            var account = userContext.GetAccount();
            if (account != null)
            {
                AccountService.Instance.SetPassword(new SystemUserContext(), account.AccountID, item.NewPassword);
            }

        }

        /// <summary>
        /// Projects each action from GetGlobalActions to its header data. An empty or null action
        /// list yields an empty array instead of null.
        /// </summary>
        public ActionHeader[] GetGlobalActionHeaders(AbstractUserContext userContext, EntityActionType[] actionTypes)
        {
            var actions = GetGlobalActions(userContext, actionTypes);
            if (!ArrayUtilities.IsEmpty(actions))
            {

                return actions.Select(item => item.GetHeaderData()).ToArray();
            }

            return new ActionHeader[0];
        }

        /// <summary>
        /// Attaches an existing folder under a parent by rewriting the child's EntityFolderID. The
        /// parent must exist and grant CanAdd; the child must exist and grant CanEdit. The parent
        /// existence check comes before its permission check, so a missing parent surfaces as
        /// FolderNotFoundException.
        /// </summary>
        public void AddSubFolder(AbstractUserContext userContext, string parentFolderId, string subFolderId)
        {
            if (parentFolderId == null)
                throw new ArgumentNullException("parentFolderId");
            if (subFolderId == null)
                throw new ArgumentNullException("subFolderId");

            //this first one is to see "CanAdd" permission on the parent folder
            if (!folderOrm.Exists(parentFolderId, false, false))
                throw new FolderNotFoundException() { FolderID = parentFolderId };
            EnsureUserContextPermissions(userContext, parentFolderId, FolderPermission.CanAdd);

            log.Debug("fetching folder '{0}'", subFolderId);
            Folder subFolder;
            try
            {
                // Any fetch failure is wrapped in a LoggedException naming the subfolder. A null
                // result is reported separately as FolderNotFoundException.
                subFolder = folderOrm.Fetch(subFolderId, false, false);
            }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error fetching folder '{0}'", subFolderId), ex);
            }
            if (subFolder == null)
                throw new FolderNotFoundException() { FolderID = subFolderId };

            //this one is for "CanEdit" on the subfolder
            EnsureUserContextPermissions(userContext, subFolderId, FolderPermission.CanEdit);

            log.Debug("setting EntityFolderID");
            // Reparenting is only this field change plus the Store below. Nothing on the parent
            // record is modified.
            subFolder.EntityFolderID = parentFolderId;

            log.Debug("saving folder '{0}'", subFolderId);
            // FolderException from Store is rethrown unchanged so callers can react to folder
            // rules. Every other failure is wrapped in a LoggedException.
            try
            {
                folderOrm.Store(subFolder);
            }
            catch (FolderException) { throw; }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error saving folder '{0}'", subFolderId), ex);
            }

            // Event sending is best effort. The move is already stored, so a failure to refetch
            // the parent is logged at Info and swallowed, and no event is sent.
            Folder parentFolder = null;
            try
            {
                parentFolder = folderOrm.Fetch(parentFolderId, false, false);
            }
            catch (Exception ex)
            {
                log.Info(ex, string.Format("error fetching folder to send events'{0}'", parentFolderId));
            }

            if (parentFolder != null)
            {
                var folderBehavior = parentFolder.GetFolderBehavior();
                if (folderBehavior != null)
                {
                    // The change event goes only to the acting account's ID, and only when the
                    // parent's behavior asks for events on adding.
                    if (folderBehavior.GetSendEventsOnAddingToFolder() == true)
                    {
                        ClientEventsService.SendEvent(userContext.GetAccount().AccountID, FolderMessage.FolderChangeEventId,
                            new FolderChangedMessage() { FolderId = parentFolderId });
                    }
                }
            }
        }

        /// <summary>
        /// Public variant: validates arguments, then delegates to the cached static lookup. It
        /// applies CanView to the child only when one is found, so a missing child returns null
        /// without any permission check.
        /// </summary>
        public Folder GetFolderByParentIDAndName(AbstractUserContext userContext, string parentFolderId, string folderName)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (folderName == null)
                throw new ArgumentNullException("folderName");

            if (parentFolderId == null)
                throw new ArgumentNullException("parentFolderId");

            Folder folder = GetFolderByParentIDAndName(parentFolderId, folderName);

            if (folder != null)
            {   //at this point we know the parent folder exists so this call can't throw not found - 
                //it will throw other exceptions we don't want to hide (permission denied)
                EnsureUserContextPermissions(userContext, folder.FolderID, FolderPermission.CanView);
            }

            return folder;
        }
        /// <summary>
        /// The cache key is plain concatenation: parent "abc" and name "Docs" give "abcDocs". The
        /// parent's existence is checked against the database even on a cache hit, so a cached
        /// child of a vanished parent still raises FolderNotFoundException. On a miss, the query
        /// results fill the cache. Misses that find nothing are not cached, so they query again
        /// every time.
        /// </summary>
        internal static Folder GetFolderByParentIDAndName(string parentFolderId, string folderName)
        {
            string cacheKey = parentFolderId + folderName;
            var folder = foldersByParent[cacheKey];

            //verify the cached item is still valid by seeing if the parent folder still exists
            if (!folderOrm.Exists(parentFolderId, false, false))
            {
                throw new FolderNotFoundException(string.Format("parent Folder with id '{0}' does not exist", parentFolderId))
                { FolderID = parentFolderId };
            }

            if (folder == null)
            {
                log.Debug("fetching folder by query");
                Folder[] results;
                try
                {
                    // Matches rows whose entity_folder_id equals the parent ID, using a
                    // KeyFieldConverter, and whose entity_name equals the name exactly as given.
                    results = folderOrm.Fetch(new WhereCondition[] { new AndWhereSet(
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, parentFolderId) { FieldConverter = new KeyFieldConverter() },
                        new FieldWhereCondition("entity_name", QueryMatchType.Equals, folderName)) }, false, false);
                }
                catch (Exception ex)
                {
                    throw new LoggedException("error fetching folder by query", ex);
                }
                if (results == null || results.Length == 0)
                    return null;
                // When several rows match, the first one returned is used and cached.
                folder = results[0];
                foldersByParent[cacheKey] = folder;
            }

            return folder;
        }

        /// <summary>
        /// Builds the key in the same parent-ID-plus-name form as the lookup, and returns early
        /// when that key is not cached.
        /// </summary>
        internal static void RemoveFolderFromParentFoldersCache(string parentFolderId, string folderName)
        {
            var cacheKey = parentFolderId + folderName;
            if (!foldersByParent.AllKeys.Contains(cacheKey))
            {
                return;
            }
            foldersByParent.Remove(cacheKey);
        }

        /// <summary>
        /// Answers existence with a count query that bypasses the foldersByParent cache. It adds
        /// the logical-delete condition from LogicalDeleteHelper to the same parent and name match.
        /// No folder permission is checked; the context is only tested for null.
        /// </summary>
        public bool ExistsFolderByParentIDAndName(AbstractUserContext userContext, string parentFolderId, string folderName)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (folderName == null)
                throw new ArgumentNullException("folderName");

            if (parentFolderId == null)
                throw new ArgumentNullException("parentFolderId");

            if (!folderOrm.Exists(parentFolderId, false, false))
                throw new FolderNotFoundException(string.Format("parent Folder with id '{0}' doesn't exist", parentFolderId)) { FolderID = parentFolderId };

            log.Debug("fetching folder by query");
            try
            {
                var whereSets = new AbstractWhereSet[] {
                    new AndWhereSet(
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, parentFolderId) { FieldConverter = new KeyFieldConverter() },
                        new FieldWhereCondition("entity_name", QueryMatchType.Equals, folderName),
                        LogicalDeleteHelper.GetDeletedWhere(null)) };
                // The statement targets the entity_folder table with an empty column list, since
                // only RunQueryForCount's result is used: any count above zero means true.
                var query = new SimpleSelectStatement("entity_folder", whereSets, new List<string>());

                var results = folderOrm.RunQueryForCount(query);
                return (results > 0);
            }
            catch (Exception ex)
            {
                throw new LoggedException("error runnign query to see if folder exists by parent id and name", ex);
            }
        }

        /// <summary>
        /// Returns null for an unknown name without a permission check. A found root must grant the
        /// caller CanView, otherwise the permission exception propagates.
        /// </summary>
        public Folder GetRootFolderByName(AbstractUserContext userContext, string folderName)
        {
            if (folderName == null)
                throw new ArgumentNullException("folderName");

            Folder folder = GetRootFolderByName(folderName);
            if (folder == null)
                return null;

            //this is ok - since we know the folder exists if we had the name, we can throw exceptions other 
            //than not found here
            EnsureUserContextPermissions(userContext, folder.FolderID, FolderPermission.CanView);

            return folder;
        }

        /// <summary>
        /// A root folder is one whose entity_folder_id is null. Query failures become a
        /// LoggedException naming the folder, and the first of several matches is returned.
        /// </summary>
        internal static Folder GetRootFolderByName(string folderName)
        {
            Folder[] results;
            try
            {
                results = folderOrm.Fetch(new WhereCondition[] { new AndWhereSet(new FieldWhereCondition("entity_folder_id", QueryMatchType.IsNull, null),
                    new FieldWhereCondition("entity_name", QueryMatchType.Equals, folderName)) }, false, false);
            }
            catch (Exception)
            {
                throw new LoggedException(string.Format("error fetching root folder by name '{0}'", folderName));
            }
            if (results == null || results.Length == 0)
                return null;
            return results[0];
        }


        /// <summary>
        /// The exact strings "Recent" and "Favorites" return in-memory folders with fixed IDs.
        /// These are neither read from the database nor permission-checked. Other paths lose
        /// leading and trailing '/' and are split on both '/' and '\'. Example: "/Root/Sub/Leaf/"
        /// becomes ["Root","Sub","Leaf"], while "Root//Sub" yields an empty part and throws
        /// InvalidPathFormatException. A path of only slashes trims to "", which splits into one
        /// empty part and fails the same per-part check.
        /// </summary>
        public Folder GetFolderByPath(AbstractUserContext userContext, string folderPath)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (folderPath == null)
                throw new ArgumentNullException("folderPath");

            if (folderPath == "Recent")
                return new Folder("RecentFolder", "Recent", string.Empty);
            if (folderPath == "Favorites")
                return new Folder("FavoritesFolder", "Favorites", string.Empty);

            //trim empty directories (which might exist because we added the 'x://' syntax up front)
            folderPath = folderPath.TrimStart('/').TrimEnd('/');
            var parts = folderPath.Split(new string[] { "\\", "/" }, StringSplitOptions.None);

            if (parts.Length == 0)
                throw new InvalidPathFormatException("empty path") { InvalidPath = folderPath };

            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part))
                    throw new InvalidPathFormatException() { InvalidPath = folderPath };
            }


            log.Debug("getting root folder '{0}'", parts[0]);

            Folder folder;
            // The root and every intermediate step are looked up with SystemUserContext, so the
            // caller needs no CanView on ancestors. A missing segment sets folder to null, stops
            // the walk and returns null. Only a fully resolved folder is checked with the caller's
            // context at the end.
            folder = GetRootFolderByName(new SystemUserContext(), parts[0]);
            if (folder == null)
            {
                log.Debug(string.Format("root folder with name '{0}' was not found", parts[0]));
            }
            else
            {
                for (int i = 1; i < parts.Length; i++)
                {
                    var parentFolderId = folder.FolderID;
                    log.Debug("looking for child folder with '{0}' in parent folder with id '{1}'", parts[i], parentFolderId);
                    folder = GetFolderByParentIDAndName(new SystemUserContext(), parentFolderId, parts[i]);
                    if (folder == null)
                    {
                        log.Debug(string.Format("folder with name '{0}' was not found as child of folder {1}", parts[i], parentFolderId));
                        break;
                    }
                }

                if (folder != null)
                    EnsureUserContextPermissions(userContext, folder.FolderID, FolderPermission.CanView);
            }

            return folder;
        }

        /// <summary>
        /// Resolves through GetFolderByPath, so the same permission rules and exceptions apply. A
        /// missing path gives null rather than a tree node.
        /// </summary>
        public FolderForTree GetFolderForTreeByPath(AbstractUserContext userContext, string folderPath)
        {
            var folder = GetFolderByPath(userContext, folderPath);

            if (folder == null)
                return null;

            return new FolderForTree(folder, folder.HasSubFolders, null);
        }

        /// <summary>
        /// Same wrapping as the path variant, but the folder is resolved by ID through GetByID with
        /// the caller's context.
        /// </summary>
        public FolderForTree GetFolderForTreeById(AbstractUserContext userContext, string folderId)
        {
            var folder = GetByID(userContext, folderId);

            if (folder == null)
                return null;

            return new FolderForTree(folder, folder.HasSubFolders, null);
        }
        /// <summary>
        /// Resolves the path under SystemUserContext, so no CanView exception can arise. It then
        /// applies a CanUse check through FolderPermissionHelper and reports a missing path or a
        /// denied account as null instead of throwing. An empty path or a context without an
        /// account throws ArgumentException.
        /// </summary>
        public Folder GetFolderByPathIfHaveAccess(AbstractUserContext userContext, string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentException("folderPath cannot be null nor empty", "folderPath");
            }

            var folder = GetFolderByPath(new SystemUserContext(), folderPath);
            if (folder == null)
            {
                log.Debug("path '{0}' does not exist", folderPath);
                return null;
            }

            var account = userContext.GetAccount();
            if (account == null)
            {
                throw new ArgumentException("account cannot be null");
            }

            if (!FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, account, FolderPermission.CanUse))
            {
                log.Debug("account '{0}' doesn't have CanUse access to folder '{1}'", account.EmailAddress ?? "", folderPath);
                return null;
            }
            return folder;
        }

        /// <summary>
        /// True exactly when GetFolderByPathIfHaveAccess returns a folder, so both a missing path
        /// and missing CanUse give false.
        /// </summary>
        public bool VerifyFolderPathExistsAndHaveAccess(AbstractUserContext userContext, string folderPath)
        {
            var folder = GetFolderByPathIfHaveAccess(userContext, folderPath);
            return folder != null;
        }

        /// <summary>
        /// Reports the requested permission as a bool instead of throwing. The folder ID is not
        /// checked for existence here, and a context without an account throws ArgumentException.
        /// </summary>
        public bool VerifyIHavePermissionToFolder(AbstractUserContext userContext, string folderId, FolderPermission permission)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException(nameof(folderId));
            }

            var account = userContext.GetAccount();
            if (account == null)
            {
                throw new ArgumentException("account cannot be null");
            }

            if (!FolderPermissionHelper.VerifyAccountPermission(folderId, account, permission))
            {
                log.Debug("account '{0}' doesn't have '{1}' access to folder with Id: '{2}'",
                    account.EmailAddress ?? "",
                    permission,
                    folderId);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches the folder under a DisposableUserContext wrapping a SystemUserContext, which is
        /// disposed when the block ends. The caller's account must then have CanUse. A missing
        /// folder, a denied account and a context with no account all return null rather than
        /// throwing.
        /// </summary>
        public string GetFolderPath(AbstractUserContext userContext, string folderId)
        {
            using (DisposableUserContext duc = new DisposableUserContext(new SystemUserContext()))
            {
                var folder = GetByID(duc, folderId);
                if (folder == null)
                {
                    log.Debug("Folder Id '{0}' does not exist", folderId);
                    return null;
                }

                var account = userContext.GetAccount();
                if (account != null)
                {
                    if (!FolderPermissionHelper.VerifyAccountPermission(folderId, account, FolderPermission.CanUse))
                    {
                        log.Debug("Account '{0}' doesn't have CanUse access to folder '{1}'", account.EmailAddress ?? "", folder.FullPath);
                        return null;
                    }
                    return folder.FullPath;
                }
                return null;
            }
        }

        /// <summary>
        /// Every fragment except the last must match a folder name case-insensitively at its level,
        /// starting from the caller's root folders. The last fragment is a case-insensitive prefix.
        /// Example: "Root/Sub/Le" walks Root, then Sub, then returns Sub's children starting with
        /// "le". Empty fragments are dropped, so "Root//Sub" acts like "Root/Sub".
        /// </summary>
        public SubFolderData[] GetFoldersByPath(AbstractUserContext userContext, string path)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (path == null)
                throw new ArgumentNullException("folderPath");

            var fragments = path.Split(new[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries);
            if (fragments.Length == 0)
                throw new InvalidPathFormatException("empty path") { InvalidPath = path };


            var folders = GetMyRootFolders(userContext);
            Folder parentFolder = null;
            for (var i = 0; i < fragments.Length - 1; i++)
            {
                // Takes the first folder whose name matches. No match throws
                // InvalidPathFormatException, with a message that speaks of ambiguous fragments.
                parentFolder = folders.Where(f => string.Compare(f.EntityName, fragments[i], true) == 0).FirstOrDefault();

                if (parentFolder == null)
                    throw new InvalidPathFormatException("Path contains ambiguous fragments") { InvalidPath = path };

                folders = GetSubFolders(userContext, parentFolder.FolderID);
            }

            // The count is compared with the limit right after each add, so the search stops once
            // it holds exactly that many. A limit of 0 or below never equals a positive count, so
            // no cap applies.
            var limit = PortalSettingsService.GetInternalPortalSettings().FolderSearchResultLimit;
            var result = new List<SubFolderData>();
            foreach (var folder in folders.Where(f => f.EntityName.StartsWith(fragments[fragments.Length - 1], StringComparison.InvariantCultureIgnoreCase)))
            {
                var hasPermission = true;
                try
                {
                    // Children of a resolved parent that throw UserNotAuthorizedException for
                    // CanView are skipped silently. Other exceptions still propagate.
                    if (parentFolder != null)    //null parentFolder is virtual root folder so always allowed
                        EnsureUserContextPermissions(userContext, folder.FolderID, FolderPermission.CanView);
                }
                catch (UserNotAuthorizedException) { hasPermission = false; }

                if (hasPermission)
                {
                    result.Add(new SubFolderData(folder));
                    if (result.Count == limit)
                        break;
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Requires a non-blank name and rejects a supplied ID that already exists. It also rejects
        /// a root with the same name, found through SystemUserContext so the caller's rights cannot
        /// hide it. A null or empty ID is replaced with a new SequentialGuid, and SetupRootFolder
        /// then stores the folder and grants default permissions.
        /// </summary>
        public string CreateRootFolder(AbstractUserContext userContext, string folderId, string name, string folderBehaviorType)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (name == null)
                throw new ArgumentNullException("name");

            if (name.Trim().Length == 0)
                throw new ArgumentException("folder name cannot be empty", "name");

            if (folderId != null && folderOrm.Exists(folderId, false, false))
                throw new EntityAlreadyExistsException() { EntityID = folderId };

            // The name is compared exactly as passed, untrimmed, so " Docs" and "Docs" count as
            // different names here.
            if (GetRootFolderByName(new SystemUserContext(), name) != null)
                throw new FolderAlreadyExistsException() { FolderName = name };

            if (string.IsNullOrEmpty(folderId))
                folderId = SequentialGuid.NewGuid().ToString();

            var folder = new Folder(folderId, name, "");
            folder.FolderBehaviorType = folderBehaviorType;
            SetupRootFolder(userContext, folder);
            return folder.FolderID;
        }
        /// <summary>
        /// Stores the folder first, then requires a FolderID to be set. It then reads the creating
        /// account and calls SetDefaultPermissions for that folder and account.
        /// BusinessRuleException and FrameworkException from Store pass through unchanged; anything
        /// else is wrapped.
        /// </summary>
        private void SetupRootFolder(AbstractUserContext userContext, Folder folder)
        {
            log.Debug("storing new root folder '{0}'", folder.EntityName);
            try
            {
                folderOrm.Store(folder);
            }
            catch (BusinessRuleException) { throw; }
            catch (FrameworkException) { throw; }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error storing new root folder '{0}'", folder.EntityName), ex);
            }

            if (folder.FolderID == null)
                throw new LoggedException(string.Format("FolderID not set after saving folder '{0}'", folder.EntityName));

            Account userAccount;
            try
            {
                userAccount = userContext.GetAccount();
                // This LoggedException is raised inside the try, so the catch below wraps it again
                // in a second LoggedException about fetching the account.
                if (userAccount == null)
                    throw new LoggedException("null account gotten from usercontext");
            }
            catch (Exception ex)
            {
                throw new LoggedException("error fetching account from usercontext", ex);
            }

            log.Debug("setting Default Permissions to folder '{0}'", folder.EntityName);
            try
            {
                SetDefaultPermissions(folder.FolderID, userAccount.AccountID);
            }
            catch (Exception ex)
            {
                throw new LoggedException(string.Format("error setting Default Permissions to folder '{0}", folder.EntityName), ex);
            }
        }
        /// <summary>
        /// Removes every registration with the given folder ID from the session's list in the
        /// static userFolders store, then assigns the list back under the same session key. An
        /// unknown session ID makes this a no-op.
        /// </summary>
        public static void RemoveFolderRegistration(AbstractUserContext userContext, string clientEventSessionId, string folderID)
        {
            var uf = userFolders[clientEventSessionId];
            if (uf != null)
            {
                uf.RemoveAll(f => f.FolderId == folderID);
                userFolders[clientEventSessionId] = uf;
            }
        }

        /// <summary>
        /// Returns an array copy of the session's registrations, so callers cannot change the
        /// stored list through it. An unknown session gives an empty array.
        /// </summary>
        public static FolderRegistrationData[] GetUserFolders(String clientEventSessionId)
        {
            var uf = userFolders[clientEventSessionId];
            if (uf != null)
            {
                return uf.ToArray();
            }
            return new FolderRegistrationData[0] { };

        }
    }
}
