using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data;
using TorveNor.Data.ORMapper;

using System.Security.Cryptography.X509Certificates;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities.AOP;
using TorveNor.Design.DataStructure;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Service methods pertaining to <see cref="Folder"/> objects.
    /// </summary>
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        #region Service Methods


        /// <summary>
        /// Gets all the folders that the passed account has use permission for.
        /// </summary>
        /// <param name="userContext">The user context of the current user.</param>
        /// <returns>An array of allowed folders.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the userContext passed is null.</exception>
        public Folder[] GetAllMyFolders(AbstractUserContext userContext)
        {
            String folderTable = ORMEntityAttribute.Of(typeof(Folder)).GetTableName(typeof(Folder));

            var select = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(folderTable) { AllFields = true });

            Account account = userContext.GetAccount();

            var permsTableDefinition = new CompositeSelectStatement.TableDefinition(VIEW_GETFOLDERPERMS)
            {
                AllFields = false
            };

            var where = new AndWhereSet(new List<WhereCondition>() {
                    new FieldWhereCondition(string.Format("{0}.{1}", permsTableDefinition.AliasName, "account_id"), QueryMatchType.Equals, account.AccountID){
                        FieldConverter = new KeyFieldConverter()
                    },
                   new FieldToFieldWhereCondition(
                        string.Format("{0}.{1}", folderTable, "security_folder_id"),
                        string.Format("{0}.{1}", permsTableDefinition.AliasName, "folder_id"),
                        QueryMatchType.Equals)
                }.ToArray());

            select.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, permsTableDefinition, where));

            return folderOrm.Fetch(select, false);
        }

        /// <summary>
        /// Deletes a folder.
        /// This function is mainly for testing site integrity and will be refactored to delete all the folder and it's children.
        /// Note that currently if the folder still has any children, the delete will fail.
        /// </summary>
        /// <param name="userContext">Internal user context for session.</param>
        /// <param name="id">Folder ID</param>
        public override void Delete(AbstractUserContext userContext, string id)
        {
            SortedFolderEntityInfo sortedEntityInfo = SortedFolderEntityInfo.GetSortedFolderEntities(userContext, folderOrm, id);

            // check if folder has any entities defined in folder
            if (sortedEntityInfo != null)
            {
                if (sortedEntityInfo.Errors?.Count() > 0)
                {
                    throw new BusinessRuleException(string.Join(Environment.NewLine, sortedEntityInfo.Errors));
                }

                if (sortedEntityInfo.SortedEntityInfos?.Count() > 0)
                {
                    foreach (var entity in sortedEntityInfo?.SortedEntityInfos)
                    {
                        Type t = TypeUtilities.FindTypeByFullName(entity.TypeName, false);

                        if (t != null && typeof(AbstractDataType).IsAssignableFrom(t))
                        {
                            if (entity.EntityHeaderData.FolderID == id || sortedEntityInfo.FolderIds.Contains(entity.EntityHeaderData.FolderID))
                            {
                                DefinedDataStructure.SkipDeleteCheck = true;
                            }
                        }
                        try
                        {
                            folderOrm.Delete(t, entity.Id);
                        }
                        catch (Exception e)
                        {
                            log.Debug(e);
                        }

                        DefinedDataStructure.SkipDeleteCheck = false;
                    }
                }
            }

            folderOrm.Delete(id);
        }

        /// <summary>
        /// Thyis deletes a folder based on the value of preserverSubFolders.  
        /// If true, all of the child folders and their attributes are maintained and the folder is moved up one dirctory to it's parent, if it exists. 
        /// If that folder does not have a parent, the folder is moved to the root and all permissions on the child folder are preserved.  
        /// If false, the whole tree down will be delted.
        /// </summary>
        /// <param name="userContext">The user context of the current user.</param>
        /// <param name="folderID">The ID of the folder being deleted.</param>
        /// <param name="preserveSubFolders">If true, child folders are reparented and maintained.  Ifn false, the entire folder tree including entities is deltedt.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the userContext passed is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the folderID passed is null.</exception>
        /// <exception cref="TorveNor.LoggedException">Thrown when an exception occurs and is logged within the function.</exception>
        public void DeleteFolder(AbstractUserContext userContext, string folderID, bool preserveSubFolders)
        {
            if (!folderOrm.Exists(folderID, false))
            {
                return; //If the desired folder already doesn't exist, don't keep going
            }

            EnsureUserContextPermissions(userContext, folderID, FolderPermission.CanDelete);      

            if (!preserveSubFolders)
            {
               Delete(userContext, folderID);
                return;
            }

            Folder folder = this.GetByID(userContext, folderID);

            if (folder == null)
                throw new LoggedException("Invalid Folder ID");

            Folder[] folderArray = GetSubFolders(userContext, folderID);

            if (!folder.IsSecurityFolder)
            {
                // Just move all the subfolders to the parent folder
                foreach (Folder childFolder in folderArray)
                {
                    MoveFolderToFolder(userContext, childFolder.FolderID, folder.EntityFolderID);
                }
            }
            else
            {
                // Move all the subfolders to the parent folder
                foreach (Folder childFolder in folderArray)
                {
                    if ((childFolder.IsSecurityFolder && childFolder.InheritPermissions) || !childFolder.IsSecurityFolder)
                    {
                        CopyFolderPermissions(folderID, childFolder.FolderID);
                    }

                    if (!folder.InheritPermissions)
                    {
                        // Set all subfolders to not be inheriting the parent security
                        childFolder.InheritPermissions = false;
                        folderOrm.Store(childFolder);
                    }

                    MoveFolderToFolder(userContext, childFolder.FolderID, folder.EntityFolderID);
                }

            }

            Delete(userContext, folderID);
        }

        /// <summary>
        /// This deletes a folder and all of its child folders and their attributes.
        /// </summary>
        /// <param name="userContext">The user context of the current user.</param>
        /// <param name="folderID">The ID of the folder being deleted.</param>
        public void DeleteFolderWithContent(AbstractUserContext userContext, string folderID)
        {
            EnsureUserContextPermissions(userContext, folderID, FolderPermission.CanDelete);
            Folder folder = folderOrm.Fetch(folderID, false);
            DeleteFolderWithContents(folder);
        }
        
        /// <summary>
        /// This deletes all the contents of a folder. Whether it be a subfolder, FW process/datalabel/ testcase/ service etc.,
        /// </summary>
        /// <param name="userContext">The user context of the current user.</param>
        /// <param name="folderID">The ID of the folder being cleared.</param>
        public void DeleteFolderContent(AbstractUserContext userContext, string folderID)
        {
            EnsureUserContextPermissions(userContext, folderID, FolderPermission.CanDelete);
            Folder folder = folderOrm.Fetch(folderID, false);
            DeleteFolderWithContents(folder, false);
        }
        
        /// <summary>
        /// This is a recursive method to delete all the contents of a folder and in it case 
        /// also deletes the folder if told so.
        /// The folders in the folders will be checked if it is empty, only if it is then the folder delete is called.
        /// this is to avoid an exception
        /// </summary>
        /// <param name="f">The folder</param>
        /// <param name="deleteFolder">By default true, deletes folder and its contents, else only folder contents.</param>
        private void DeleteFolderWithContents(Folder f, bool deleteFolder = true)
        {
            var folderEntities = folderOrm.Fetch(typeof(EntityHeaderData), new WhereCondition[]
            {
                new FieldWhereCondition(
                    "entity_folder_id",
                    QueryMatchType.Equals,
                    f.FolderID
                )
            });

            foreach (EntityHeaderData entityData in folderEntities)
            {
                Type entityType = TypeUtilities.FindTypeByFullName(entityData.TypeName, true);

                if (entityType == null)
                    continue;

                if (entityType == typeof(Folder))
                {
                    DeleteFolderWithContents(folderOrm.Fetch(entityData.Id as string, false));
                }
                else
                {
                    ((DynamicORM)folderOrm).Delete(folderOrm.Fetch(entityType, entityData.Id as string, false));
                }
            }

            if (deleteFolder)
            {
                f.Delete();
            }
        }

        /// <summary>
        /// Deletes a folder.
        /// </summary>
        /// <param name="userContext">The user context of the current user.</param>
        /// <param name="folderID">The ID of the folder being deleted.</param>
        /// <param name="newParentFolderID">The ID of the folder that should become the new parent folder of the child folder.
        /// Use this method to keep the folder and its permission settings, but move the child folders to a new parent.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the userContext passed is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the folderID passed is null.</exception>
        /// <exception cref="TorveNor.LoggedException">Thrown when an exception occurs and is logged within the function.</exception>
        public void DeleteFolderMoveChildFoldersToNewFolder(AbstractUserContext userContext, string folderID, string newParentFolderID)
        {
            EnsureUserContextPermissions(userContext, folderID, FolderPermission.CanDelete);

            Folder folder = this.GetByID(userContext, folderID);

            if (folder == null)
                throw new LoggedException("Invalid Folder ID");

            if (string.IsNullOrEmpty(newParentFolderID))
                throw new LoggedException("FolderID cannot be Null or Empty");

            if (newParentFolderID is not null && !folderOrm.Exists(newParentFolderID, false))
            {
                throw new FolderNotFoundException(string.Format("folder '{0}' was not found", newParentFolderID))
                {
                    FolderID = newParentFolderID
                };
            }

            Folder newParentFolder = folderOrm.Fetch(newParentFolderID, false);

            if (newParentFolder == null)
                throw new EntityNotFoundException(string.Format("folder '{0}' of type '{1}' was not found", newParentFolder.FolderID, typeof(Folder).FullName))
                {
                    EntityID = newParentFolder.FolderID,
                    EntityTypeName = typeof(Folder).FullName
                };
            
            Folder[] childFolders = GetByFolderID(userContext, folderID);

            if (!folder.IsSecurityFolder)
            {
                // Just move all the subfolders to the parent folder
                foreach (Folder childFolder in childFolders)
                {
                    // Move all the subfolders to the parent folder
                    if (!FolderParentXref.IsParent(folderID, newParentFolderID)) // check for circular dependency
                    {
                        MoveFolderToFolder(userContext, childFolder.FolderID, newParentFolderID);
                    }
                    else // Circular dependency identified
                    {
                        throw new LoggedException("Cannot move Child Folder to parent folder which is to be deleted");
                    }
                }
            }
            else
            {
                // Move all the subfolders to the parent folder
                foreach (Folder childFolder in childFolders)
                {
                    if (!FolderParentXref.IsParent(folderID, newParentFolderID)) // check for circular dependency
                    {
                        // Move all the subfolders to the parent folder
                        if ((childFolder.IsSecurityFolder && childFolder.InheritPermissions) || !childFolder.IsSecurityFolder)
                        {
                            CopyFolderPermissions(folderID, childFolder.FolderID);
                        }

                        if (!folder.InheritPermissions)
                        {
                            // Set all subfolders to not be inheriting the parent security
                            childFolder.InheritPermissions = false;
                            folderOrm.Store(childFolder);
                        }

                        MoveFolderToFolder(userContext, childFolder.FolderID, newParentFolderID);

                    }
                    else // Circular dependency identified
                    {
                        throw new LoggedException("Cannot move Child Folder to parent folder which is to be deleted");
                    }
                }
            }

            Delete(userContext, folderID);
        }

        private void CopyFolderPermissions(string sourceFolderID, string destinationFolderID)
        {
            Dictionary<string, FolderPermission> accountPermission = new Dictionary<string, FolderPermission>();

            Dictionary<string, FolderPermission> groupPermission = new Dictionary<string, FolderPermission>();

            foreach (AccountFolderAccessRight ac in FolderPermissionHelper.FetchAccountFolderAccessRights(destinationFolderID) ?? new AccountFolderAccessRight[0])
            {
                accountPermission.Add(ac.Account.AccountID, FolderPermissionHelper.GetPermission(ac));
            }

            foreach (AccountFolderAccessRight ac in FolderPermissionHelper.FetchAccountFolderAccessRights(sourceFolderID) ?? new AccountFolderAccessRight[0])
            {
                if (ac.Account != null)
                {
                    if (!accountPermission.ContainsKey(ac.Account.AccountID))
                    {
                        accountPermission.Add(ac.Account.AccountID, FolderPermissionHelper.GetPermission(ac));
                    }
                    else
                    {
                        accountPermission[ac.Account.AccountID] = accountPermission[ac.Account.AccountID] | FolderPermissionHelper.GetPermission(ac);
                    }
                }
            }

            foreach (GroupFolderAccessRight gc in FolderPermissionHelper.FetchGroupFolderAccessRights(destinationFolderID) ?? new GroupFolderAccessRight[0])
            {
                groupPermission.Add(gc.GroupValue.GroupId, FolderPermissionHelper.GetPermission(gc));
            }

            foreach (GroupFolderAccessRight gc in FolderPermissionHelper.FetchGroupFolderAccessRights(sourceFolderID) ?? new GroupFolderAccessRight[0])
            {
                if (gc.GroupValue != null)
                {
                    if (!groupPermission.ContainsKey(gc.GroupValue.GroupId))
                    {
                        groupPermission.Add(gc.GroupValue.GroupId, FolderPermissionHelper.GetPermission(gc));
                    }
                    else
                    {
                        groupPermission[gc.GroupValue.GroupId] = groupPermission[gc.GroupValue.GroupId] | FolderPermissionHelper.GetPermission(gc);
                    }
                }
            }

            log.Debug("setting inherited account permissions");
            foreach(string accountID in accountPermission.Keys)
            {
                SetAccountPermission(new SystemUserContext(), destinationFolderID, accountID, accountPermission[accountID]);

            }            

            log.Debug("setting inherited group permissions");
            foreach (string groupID in groupPermission.Keys)
            {
                SetGroupPermission(new SystemUserContext(), destinationFolderID, groupID, groupPermission[groupID]);
            }      
        }

        /// <summary>
        /// Searches for folders based on the given strings in both their Entity Name and Description fields.
        /// </summary>
        /// <param name="userContext">User Context</param>
        /// <param name="searchFor">Search Term</param>
        /// <returns>The array of folders from the search</returns>
        public override Folder[] Search(AbstractUserContext userContext, string searchFor, QueryMatchType matchType)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            log.Debug("searching folders...");

            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition("entity_folder", "folder")
            {
                AllFields = true
            };

            var dataToSearchFieldWhereSet = new OrWhereSet(new WhereCondition[]
            {
                new FieldWhereCondition("folder.entity_name", matchType, searchFor),
                new FieldWhereCondition("folder.entity_description", matchType, searchFor)
                {
                    FieldConverter = new TextFieldConverter()
                },
            });

            var queryStatement = BuildSelectFolderAndFolderSecurity(table);

            queryStatement.WhereConditions.WhereConditions.Add(dataToSearchFieldWhereSet);

            queryStatement.Top = MAX_SEARCH_RESULT;

            queryStatement.Distinct = true;

            Folder[] results = folderOrm.Fetch(queryStatement);

            return results;
        }

        /// <summary>
        /// Searches for folders based on the given strings in both their Entity Name and Folder Behaviour fields.
        /// </summary>
        /// <param name="userContext">User Context</param>
        /// <param name="searchFor">Search Term</param>
        /// <param name="folderBehaviorType">The behaviour type to search by</param>
        /// <returns>The array of folders from the search</returns>
        public Folder[] SearchForSameFolderBehaviorType(AbstractUserContext userContext, string searchFor, string folderBehaviorType, QueryMatchType matchType)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (folderBehaviorType == null)
            {
                throw new ArgumentNullException("folderBehaviorType");
            }

            if (searchFor == null)
            {
                throw new ArgumentNullException("searchFor");
            }

            log.Debug("searching folders...");

            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition("entity_folder", "folder")
            {
                AllFields = true
            };

            var dataToSearchFieldWhereSet = new OrWhereSet(new WhereCondition[]
            {
                new FieldWhereCondition("folder.entity_name", matchType, searchFor),
                new FieldWhereCondition("folder.folder_behavior_type", QueryMatchType.Equals, folderBehaviorType),
            });

            var queryStatement = BuildSelectFolderAndFolderSecurity(table);

            queryStatement.WhereConditions.WhereConditions.Add(dataToSearchFieldWhereSet);

            queryStatement.Top = MAX_SEARCH_RESULT;

            queryStatement.Distinct = true;

            Folder[] results = folderOrm.Fetch(queryStatement);

            return results;
        }

        /// <summary>
        /// Searches for subfolders based on the entity name and the folder id of the root folder.
        /// Will only return folders found that have a rootfolderId as their parent.
        /// </summary>
        /// <param name="userContext">User Context</param>
        /// <param name="searchFor">Search Term</param>
        /// <param name="rootfolderId">FolderId</param>
        /// <param name="matchType">How should the search be queried</param>
        /// <returns></returns>
        public Folder[] SearchSubFolders(AbstractUserContext userContext, string searchFor, string rootfolderId, QueryMatchType matchType)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (rootfolderId == null)
                throw new ArgumentNullException("rootfolderId");

            log.Debug("searching folders...");

            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition("entity_folder", "folder")
            {
                AllFields = true
            };

            var dataToSearchFieldWhereSet = new AndWhereSet(new WhereCondition[]
            {
                new FieldWhereCondition("folder.entity_name", matchType, searchFor),
                new FieldWhereCondition("folder.entity_folder_id", QueryMatchType.Equals, rootfolderId)
                {
                    FieldConverter = new KeyFieldConverter()
                },
            });

            var queryStatement = BuildSelectFolderAndFolderSecurity(table);

            queryStatement.WhereConditions.WhereConditions.Add(dataToSearchFieldWhereSet);

            queryStatement.Top = MAX_SEARCH_RESULT;

            queryStatement.Distinct = true;

            Folder[] results = folderOrm.Fetch(queryStatement);

            return results;
        }
        #endregion;

        #region Abstract Service Method Overrides

        /// <summary>
        /// Defines how save should function for folders specifically.
        /// </summary>
        /// <param name="userContext">User Context</param>
        /// <param name="entity">Folder to save</param>
        public override void Save(AbstractUserContext userContext, Folder entity)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (entity == null)
                throw new ArgumentNullException("entity");

            if (entity.FolderID == null || !GetORM().Exists(entity.FolderID, false))
            {
                // New Folder ..........................
                if (entity.EntityFolderID == null)
                {
                    log.Debug("Creating new root folder");

                    try
                    {
                        SetupRootFolder(userContext, entity);
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException("error creating new root folder", e);
                    }
                }
                else
                {
                    log.Debug("Creating new subfolder");
                    
                    try
                    {
                        SetupSubFolder(userContext, entity);
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException("error creating new subfolder", e);
                    }
                }
            }
            else
            {
                // Just update it
                base.Save(userContext, entity); 
            }

            // ClientEvents onload , on_complete message sent to page
            IFolderBehavior behavior = entity.GetFolderBehavior();
            if (behavior != null && behavior.GetSendEventsOnFolderOwnedDataSave().GetValueOrDefault())
            {
                ClientEventsService.SendEvent(userContext.GetAccount().AccountID, entity.FolderID,
                    new FolderChangedMessage
                    {
                        FolderId = entity.FolderID
                    });
            }

        }

        #endregion;

        #region Folder Permission Helpers

        /// <summary>
        /// Filters an array of folders based on the permission and the account in the user context.
        /// </summary>
        /// <param name="userContext">The user context with the account to check.</param>
        /// <param name="folders">The folders in question</param>
        /// <param name="folderPermission">The type of permissions we want to get</param>
        /// <returns></returns>
        private Folder[] FilterByPermission(AbstractUserContext userContext, Folder[] folders, FolderPermission folderPermission)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (folders == null)
                throw new ArgumentNullException("folders");

            Account account = userContext.GetAccount();

            if (account == null)
                throw new LoggedException("account cannot be null");

            List<Folder> filteredFolders = new List<Folder>();
            log.Debug("inspecting folders...");
            
            foreach (Folder folder in folders)
            {
                if (account.AccountID == "SYSTEM ACCOUNT" || FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, account, FolderPermission.CanUse))
                {
                    filteredFolders.Add(folder);
                }
                else
                {
                    log.Debug("folder '{0}' doesn't have '{2}' permission for account '{1}'", folder.FolderID, account.AccountID, folderPermission);
                }
            }
            return filteredFolders.ToArray();
        }

        public static void EnsureUserContextPermissions(AbstractUserContext userContext, string folderId, FolderPermission permissions)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (folderId == null)
                throw new ArgumentNullException("folderId");

            if (userContext is SystemUserContext)
                return;

            log.Debug("getting account from usercontext {0}", userContext);

            Account account;
            try
            {
                account = userContext.GetAccount();

                if (account == null)
                {
                    throw new LoggedException("null account returned from user context");
                }

                if (account.Deleted)
                {
                    throw new LoggedException("This account has been deleted");
                }
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new LoggedException(string.Format("error getting account from usercontext '{0}'", userContext), e);
            }

            if (account.AccountID == "SYSTEM ACCOUNT")
                return;

            log.Debug("verifying account permissions '{2}' for account {0} in folder {1}", account.AccountID, folderId, permissions);
            if (!FolderPermissionHelper.VerifyAccountPermission(folderId, account, permissions))
            {
                Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), folderId);
                string folderName = folder != null && !string.IsNullOrEmpty(folder.EntityName) ? folder.EntityName : "<NULL>";
                log.Info(string.Format("Account '{0}' does not have permission '{1}' on folder '{2}'", account.EmailAddress ?? "<NULL>", permissions, folderName));
                throw new FolderPermissionException(string.Format("Account '{0}' does not have permission '{1}' on folder '{2}'", account.EmailAddress ?? "<NULL>", permissions, folderName));
            }
        }

        /// <summary>
        /// Sets up default permissions
        /// </summary>
        private void SetDefaultPermissions(string folderId, string creatorId)
        {
            if (folderId == null)
            {
                throw new ArgumentNullException("folderId");
            }

            // if the folder has been created by a user and there are more than one folder
            // give the creator exclusive rights to the folder
            Folder folder = folderOrm.Fetch(folderId, false);

            if (folder == null)
            {
                throw new FolderNotFoundException(string.Format("folder '{0}' was not found", folderId))
                {
                    FolderID = folderId
                };
            }

            if (folder.EntityFolderID == null)
            {
                if (creatorId != "SYSTEM ACCOUNT")
                {
                    this.SetAccountPermission(new SystemUserContext(), folderId, creatorId, FolderPermission.All);
                }

                return;
            }

            // determine the behavior from the parent folder
            switch (folder.GetFolderBehavior().PermissionBehavior)
            {
                case FolderPermissionBehavior.CopyPermissions:
                    // fetch permissions from parent folder
                    if (!folderOrm.Exists(folder.EntityFolderID, false))
                    {
                        throw new FolderNotFoundException(string.Format("parent folder '{0}' was not found", folder.EntityFolderID))
                        {
                            FolderID = folder.EntityFolderID
                        };
                    }

                    foreach (AccountFolderAccessRight ac in FolderPermissionHelper.FetchAccountFolderAccessRights(folder.EntityFolderID))
                    {
                        this.SetAccountPermission(new SystemUserContext(), folderId, ac.Account.AccountID, FolderPermissionHelper.GetPermission(ac));
                    }

                    foreach (GroupFolderAccessRight gc in FolderPermissionHelper.FetchGroupFolderAccessRights(folder.EntityFolderID))
                    {
                        this.SetGroupPermission(new SystemUserContext(), folderId, gc.GroupValue.GroupId, FolderPermissionHelper.GetPermission(gc));
                    }
                    break;
                case FolderPermissionBehavior.SetCurrentUserAsOnlyPermission:
                    this.SetAccountPermission(new SystemUserContext(), folderId, creatorId, FolderPermission.All);

                    break;
            }
        }
        #endregion;

        #region Special Folder-Type Dependant Folder Functions

        /// <summary>
        /// Returns the Default Folder for the passed account.
        /// </summary>
        /// <param name="userContext">A user context</param>
        /// <param name="account">The account in question</param>
        /// <returns></returns>
        internal static string GetDefaultFolderForAccount(AbstractUserContext userContext, Account account, bool verifyExists = true)
        {
            if (!verifyExists)
            {
                if (!string.IsNullOrEmpty(account.DefaultFolderId))
                {
                    return account.DefaultFolderId;
                }

                log.Debug("no default folder is specified for account '{0}'", account.AccountID);

                // no default folder is specified for account
                // check if a default home folder is specified for the account group
                foreach (Group group in account.GetGroupsForCurrentAccount())
                {
                    if (!string.IsNullOrEmpty(group.DefaultFolderId))
                    {
                        return group.DefaultFolderId;
                    }

                    log.Debug("no default folder is specified for group '{0}'", group.GroupId);
                }

                log.Debug("no default folder is specified for any of the account's groups" );

                // no default folder is specified for any of the account's groups
                // check if a default home folder is specified in the portal settings
                PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();

                if (portalSettings != null && !string.IsNullOrEmpty(portalSettings.DefaultFolderId))
                {
                    return portalSettings.DefaultFolderId;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(account.DefaultFolderId))
                {
                    if (folderOrm.Exists(account.DefaultFolderId, false))
                    {
                        if (!FolderPermissionHelper.VerifyAccountPermission(account.DefaultFolderId, account, FolderPermission.CanView))
                        {
                            log.Debug("account '{0}' doesn't have CanView permission to it's default folder '{1}'. Clearing out account default folder.", account.AccountID, account.DefaultFolderId);
                            account.DefaultFolderId = null;
                            ((DynamicORM)folderOrm).Store(account);
                        }
                        else
                        {
                            return account.DefaultFolderId;
                        }
                    }
                }

                log.Debug("no default folder is specified for account '{0}'", account.AccountID);

                // no default folder is specified for account
                // check if a default home folder is specified for the account group
                foreach (Group group in account.GetGroupsForCurrentAccount())
                {
                    if (!string.IsNullOrEmpty(group.DefaultFolderId))
                    {
                        if (folderOrm.Exists(group.DefaultFolderId, false) && FolderPermissionHelper.VerifyAccountPermission(group.DefaultFolderId, account, FolderPermission.CanUse))
                        {
                            return group.DefaultFolderId;
                        }
                    }

                    log.Debug("no default folder is specified for group '{0}'", group.GroupId);
                }

                log.Debug("no default folder is specified for any of the account's groups");
                
                {
                    // no default folder is specified for any of the account's groups
                    // check if a default home folder is specified in the portal settings
                    PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();

                    if (portalSettings != null && !string.IsNullOrEmpty(portalSettings.DefaultFolderId))
                    {
                        if (folderOrm.Exists(portalSettings.DefaultFolderId, false) && FolderPermissionHelper.VerifyAccountPermission(portalSettings.DefaultFolderId, account, FolderPermission.CanUse))
                        {
                            return portalSettings.DefaultFolderId;
                        }
                    }
                }
            }

            log.Debug("no default folder is specified in portal settings.");

            return null;
        }

        /// <summary>
        /// Returns the Home folder of the passed account, if its found and the permission is there.
        /// </summary>
        /// <param name="userContext">A user context</param>
        /// <param name="accountId">The account in question</param>
        /// <returns></returns>
        public string GetHomeFolderIDForAccount(AbstractUserContext userContext, string accountId)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (accountId == null)
                throw new ArgumentNullException("accountId");

            Account account = folderOrm.Fetch(typeof(Account), accountId, false) as Account;

            if (account == null)
                throw new LoggedException("account cannot be null");

            return GetHomeFolderIDForAccount(userContext, account);
        }

        /// <summary>
        /// Returns the Home folder of the passed user context, if its found and the permission is there.
        /// </summary>
        /// <param name="userContext">A User Context. Checks the Account from here for the home Folder.</param>
        /// <returns></returns>
        public string GetMyHomeFolderID(AbstractUserContext userContext)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");


            Account account = userContext.GetAccount();

            if (account == null)
                throw new LoggedException("account cannot be null");

            return GetHomeFolderIDForAccount(userContext, account);
        }

        #endregion;

        /// <summary>
        /// Gets the home folder for a particular account.
        /// </summary>
        /// <param name="user">The account for which to get the Home folder for</param>
        /// <param name="account">The account for which to get the Home folder for</param>
        /// <returns>The folder, if it exists and has the permissions. Else null.</returns>
        private string GetHomeFolderIDForAccount(AbstractUserContext user, Account account)
        {
            if (!string.IsNullOrEmpty(account.HomeFolderID))
            {
                if (folderOrm.Exists(account.HomeFolderID, false))
                {
                    if (!FolderPermissionHelper.VerifyAccountPermission(account.HomeFolderID, account, FolderPermission.CanView))
                    {
                        log.Warn(
                            string.Format(
                                "account '{0}' doesn't have CanView permission to it's home folder '{1}'. Clearing out account default folder.",
                                account.AccountID, account.DefaultFolderId));
                    }
                    else
                    {
                        return account.HomeFolderID;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the subset of an entity at a given folder.
        /// </summary>
        /// <param name="T">The type of element to get.</param>
        /// <param name="folderID">The given folder.</param>
        /// <returns>All of the entities of that type that are in that folder.</returns>
        public static T[] GetFolderEntities<T>(string folderID) where T : AbstractFolderEntity
        {
            Folder folder = Instance.GetByID(new SystemUserContext(), folderID);
            IFolderBehavior behavior = folder.GetFolderBehavior();

            if (behavior != null)
                return behavior.GetFolderObjects<T>(folder, false, true);
            else
            {
                var orm = new ORM<T>();
                return orm.Fetch(new WhereCondition[]
                    {
                    new FieldWhereCondition(
                        "entity_folder_id",
                        QueryMatchType.Equals,
                        folderID
                        )
                    {
                    FieldConverter = new KeyFieldConverter()
                    }
                    });
            }
        }

        /// <summary>
        /// Gets the entities of a type that are in a particular folder.
        /// </summary>
        /// <param name="t">The type of entity to fetch</param>
        /// <param name="folderID">The particular folder.</param>
        /// <returns>An array of entities of that type.</returns>
        public static IORMEntity[] GetFolderEntities(Type t, string folderID)
        {
            var orm = new DynamicORM();
            return orm.Fetch(
                t,
                new WhereCondition[]
                {
                new FieldWhereCondition(
                    "entity_folder_id",
                    QueryMatchType.Equals,
                    folderID
                    )
                {
                FieldConverter = new KeyFieldConverter()
                }
                });
        }

        /// <summary>
        /// Rebuilds all the folder security to match the parent folder.
        /// </summary>
        public static void RebuildUseInSecurity()
        {
            log.Debug("rebuilding use in security for all folders");
            DynamicORM dynamicORM = new DynamicORM();
            dynamicORM.RunUpdateQuery(new ExecuteStoredProcedureNoReturn(SP_REBUILD_USE_IN_SECURITY));
        }
    }
}
