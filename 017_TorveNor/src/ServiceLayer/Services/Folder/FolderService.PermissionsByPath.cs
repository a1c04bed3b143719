/*
 * Resolves folder paths to folders and hands permission, user and group queries to the matching
 * folder-ID methods. It also walks a folder's parent chain, stopping at the first folder the
 * caller may not view, and renames folders and refreshes the cached full paths of their
 * descendants. Other members store or delete user-defined folder types, filter an entity's actions
 * by search text, and create or reuse history folders for folder entities. Tag searches and a
 * permission-filtered folder query are built as joined select statements and run through
 * folderOrm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.Caching;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using System.IO;
using System.IO.Compression;
using TorveNor.Utilities.Profiler;
using System.ServiceModel;
using System.Reflection;
using Account = TorveNor.ServiceLayer.Services.Accounts.Account;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        #region IFolderSevice Members

        /// <summary>
        /// Returns the chain of folders above forFolder, nearest first and top-most last. Each
        /// folder is reached through GetFolder, which loads the folder named by EntityFolderID. The
        /// walk ends at the top folder or at the first folder the caller's account cannot view, and
        /// folders above that point are left out. A folder with a null EntityFolderID yields an
        /// empty array.
        /// </summary>
        public static ParentFolderData[] GetParentFolders(AbstractUserContext userContext, Folder forFolder)
        {
			using(ProfilerService.StartProfile(ProfilerType.Method, "GetParentFolders", null, 0))
			{
				DynamicORM forOrm = new DynamicORM();

				if (userContext == null)
					throw new ArgumentNullException("userContext");

				string securityFolderId = null;

				var listFolders = new List<ParentFolderData>();
				// A folder with no containing folder has no parents to return, so the walk is
				// skipped.
				if (forFolder.EntityFolderID == null)
					return listFolders.ToArray(); // orphaned folder


				Folder currentFolder = forFolder.GetFolder();
				while (currentFolder != null)
				{
					// Skips the permission check when this folder uses the same security folder as
					// the last one recorded. Example: parent P and grandparent G both use security
					// folder S, and S differs from P. At P the remembered value is null, so
					// CanView is checked on S and S is remembered. At G, and at S itself, the
					// check is skipped. A failed check ends the loop.
					if (securityFolderId != currentFolder.SecurityFolderId && !FolderPermissionHelper.VerifyAccountPermission(currentFolder.SecurityFolderId, userContext.GetAccount(), FolderPermission.CanView))
						currentFolder = null;
					else
					{
						// Only a folder that takes its security from another folder updates the
						// remembered id. A folder that is its own security folder keeps the
						// previous value.
						if (currentFolder.SecurityFolderId != currentFolder.FolderID)
							securityFolderId = currentFolder.SecurityFolderId;
						listFolders.Add(new ParentFolderData(currentFolder, currentFolder.ShowInTree));

						if (currentFolder.EntityFolderID == null)
							currentFolder = null; // this was the top folder, the loop is done
						else
							currentFolder = currentFolder.GetFolder(); // the get folder call is cached so recursion is not too bad
					}
				}

				return listFolders.ToArray();
			}
        }
        #endregion

        /// <summary>
        /// Renames a folder and sets its description, then stores it. Descendant full paths are
        /// rebuilt only when the name actually changed.
        /// </summary>
        public void SetNameAndDescription(AbstractUserContext userContext, string folderId, string name, string description)
        {
            if (folderId == null)
                throw new ArgumentNullException("folderId");

            // Both null and empty names are rejected here. The next check rejects names containing
            // the path separators and angle brackets.
            if (String.IsNullOrEmpty(name))
                throw new LoggedException("folder name cannot be empty");

            if (FolderUtilities.ContainsInvalidCharacters(name))
                throw new BusinessRuleException("Folder Name cannot contain '/', '\\', '<' or '>'");

            Folder folder = folderOrm.Fetch(folderId);
            if (folder == null)
                throw new FolderNotFoundException(String.Format("folder '{0}' was not found", folderId) ) { FolderID=folderId };

            // The old name is read before it is overwritten, so the comparison below can tell
            // whether descendant paths need rebuilding.
            string oldName = folder.EntityName;

            folder.EntityName = name;
            folder.EntityDescription = description;

            folderOrm.Store(folder);

            // This is a case-sensitive comparison, so renaming "Docs" to "docs" still rebuilds the
            // paths, while changing only the description does not.
            if (oldName != name)
            {
                // After the stored paths are rebuilt, every descendant is reloaded from shallowest
                // to deepest nesting level. Each one has its full path recomputed and is written
                // back into the folderOrm cache, so each child is handled after its ancestors.
                RebuildFullPathForChildren(folderId);

                var allChildren = FolderParentXref.GetAllChildrenOrderbyNestingLevel(folderId, ORMResultOrder.Ascending);

                foreach (var child in allChildren)
                {
                    child.UpdateFullPath();
                    folderOrm.UpdateCache(child.FolderID, child);
                } 
               
            }
        }
                		
		/// <summary>
		/// typeData must be a UserPagesFolderType; any other object makes the cast throw before
		/// anything is stored. The type is stored first and its folder behavior is generated
		/// afterwards from the stored entity.
		/// </summary>
		public static void SaveUserPagesFolderTypeCallback(AbstractUserContext userContext, object typeData)
		{
            UserPagesFolderType userDefinedFolderType = (UserPagesFolderType)typeData;

			ORM<UserPagesFolderType> orm = new ORM<UserPagesFolderType>();
            
			//need to "hard code"(practically) this id, becuase the type's storage parent folder should be elsewhere.
			userDefinedFolderType.EntityFolderID = "USER DEFINED_FOLDER_TYPES";

			orm.Store(userDefinedFolderType);

			UserPagesFolderBehaviorGenerator.GenerateUserPagesFolderBehavior(userDefinedFolderType);

		}

        /// <summary>
        /// Deletes a stored user-defined folder type and then removes its generated behavior. An
        /// unknown id throws EntityNotFoundException before anything is deleted.
        /// </summary>
        public static void DeleteUserPagesFolderTypeCallback(AbstractUserContext userContext, string id)
        {
            if (String.IsNullOrEmpty(id))
                throw new ArgumentException("id cannot be null nor empty","id");

			ORM<UserPagesFolderType> orm = new ORM<UserPagesFolderType>();

			UserPagesFolderType userDefinedFolderType = orm.Fetch(id);
            if (userDefinedFolderType == null)
                throw new EntityNotFoundException(String.Format("UserPagesFolderType '{0}' was not found", id)) { EntityTypeName = typeof(UserPagesFolderType).FullName, EntityID = id };

			log.Debug("removing UserPagesFolderType entity '{0}'", id);

			orm.Delete(userDefinedFolderType);
			
			log.Debug("removing folderbehavior code");

			UserPagesFolderBehaviorGenerator.Deleted(userDefinedFolderType);

        }

		#region Account/Group To Folder Permissions Helpers and Security

        /// <summary>
        /// Every ByPath method follows one pattern: reject a null path, resolve the path to a
        /// folder, throw PathNotFoundException if nothing matches, then call the folder-ID overload
        /// with the caller's userContext. Only null is rejected up front; an empty string goes on
        /// to the path lookup.
        /// </summary>
        public FolderPermission GetAccountPermissionByPath(AbstractUserContext userContext, string path, string accountId)
        {
            if (path == null)
                throw new ArgumentException("path cannot be null nor empty","path");

            // The path is resolved under a new SystemUserContext rather than the caller's context.
            // The caller's userContext is passed only to the ID-based call that produces the
            // result.
            Folder folder = GetFolderByPath(new SystemUserContext(), path);
            if (folder == null)
                throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

            return GetAccountPermission(userContext, folder.FolderID, accountId);
        }

        public FolderPermission GetAccountEffectivePermissionByPath(AbstractUserContext userContext, string path, string accountId)
        {
            if (path == null)
                throw new ArgumentException("path cannot be null nor empty","path");

            Folder folder = GetFolderByPath(new SystemUserContext(), path);
            if (folder == null)
                throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

            return GetAccountEffectivePermission(userContext, folder.FolderID, accountId);
        }

        public FolderPermission GetGroupPermissionByPath(AbstractUserContext userContext, string path, string groupId)
        {
            if (path == null)
                throw new ArgumentException("path cannot be null nor empty","path");

            Folder folder = GetFolderByPath(new SystemUserContext(), path);
            if (folder == null)
                throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

            return GetGroupPermission(userContext, folder.FolderID, groupId);
        }

        public FolderPermission GetGroupEffectivePermissionByPath(AbstractUserContext userContext, string path, string groupId)
        {
            if (path == null)
                throw new ArgumentException("path cannot be null nor empty","path");

            Folder folder = GetFolderByPath(new SystemUserContext(), path);
            if (folder == null)
                throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

            return GetGroupEffectivePermission(userContext, folder.FolderID, groupId);
        }

		/// <summary>
		/// This method and its IDs counterpart below resolve the path the same way. They differ
		/// only in whether the ID-based call returns Account objects or account id strings.
		/// </summary>
		public Account[] GetAllUsersWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllUsersWithAccess(userContext, folder.FolderID, permission);
		}

		public string[] GetAllUsersIDsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllUsersIDsWithAccess(userContext, folder.FolderID, permission);
		}

		public Account[] GetAllEffectiveUsersWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllEffectiveUsersWithAccess(userContext, folder.FolderID, permission);
		}

		public string[] GetAllEffectiveUsersIDsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllEffectiveUsersIDsWithAccess(userContext, folder.FolderID, permission);
		}

		/// <summary>
		/// Takes no permission argument, so the ID-based call receives only the folder id.
		/// </summary>
		public Account[] GetAllEffectiveUsersByPath(AbstractUserContext userContext, string path)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllEffectiveUsers(userContext, folder.FolderID);
		}

		public string[] GetAllEffectiveUsersIDsByPath(AbstractUserContext userContext, string path)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllEffectiveUsersIDs(userContext, folder.FolderID);
		}

		/// <summary>
		/// The group queries mirror the account queries above: with a permission filter here,
		/// without one in GetAllGroupsByPath.
		/// </summary>
		public Group[] GetAllGroupsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllGroupsWithAccess(userContext, folder.FolderID, permission);
		}

		public string[] GetAllGroupsIDsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllGroupsIDsWithAccess(userContext, folder.FolderID, permission);
		}

		public Group[] GetAllGroupsByPath(AbstractUserContext userContext, string path)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllGroups(userContext, folder.FolderID);
		}

		public string[] GetAllGroupsIDsByPath(AbstractUserContext userContext, string path)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllGroupsIDs(userContext, folder.FolderID);
		}

		public Account[] GetAllUsersByPath(AbstractUserContext userContext, string path)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllUsers(userContext, folder.FolderID);
		}

		public string[] GetAllUsersIDsByPath(AbstractUserContext userContext, string path)
		{
			if (path == null)
				throw new ArgumentException("path cannot be null nor empty","path");

			Folder folder = GetFolderByPath(new SystemUserContext(), path);
			if (folder == null)
				throw new PathNotFoundException(String.Format("path '{0}' was not found", path)) { Path = path };

			return GetAllUsersIDs(userContext, folder.FolderID);
		}
		#endregion

		/// <summary>
		/// Fetches the entity's actions first and then keeps those that match any of the search
		/// terms under the chosen search type. The result follows the order of the fetched actions.
		/// An action is added once for each term it matches, so the terms ["Edit", "Ed"] with
		/// Contains add an action named "Edit" twice. Null or empty terms never match.
		/// </summary>
		public BaseActionType[] SearchForActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, 
			string typeName, string entityID, string[] searchActionTextList, ActionSearchType searchType)
		{
			// Runs before the null check on the term list, so a null list is reported only after
			// the actions have been fetched.
			BaseActionType[] actions = GetActionsForAnyEntity(userContext, actionTypes, typeName, entityID);

			if (searchActionTextList == null)
				throw new ArgumentNullException("searchActionText");

			List<BaseActionType> searchedActions = new List<BaseActionType>();

			if (searchActionTextList != null)
				foreach (BaseActionType action in actions)
				foreach(var searchActionText in searchActionTextList)
				{
					// Contains and Matches are case-sensitive and test both the name and, when
					// present, the category; Name tests the name only and Type the action's type name.
					if (searchType == ActionSearchType.Contains && !String.IsNullOrEmpty(searchActionText))
						if (action.Name.Contains(searchActionText) || (!string.IsNullOrEmpty(action.Category) && action.Category.Contains(searchActionText)))
							searchedActions.Add(action);
					// Matches uses whole-string equality on the name or the category. For example,
					// "Edit" does not match a name of "Edit Page".
					if (searchType == ActionSearchType.Matches && !String.IsNullOrEmpty(searchActionText))
						if (action.Name.Equals(searchActionText) || (!string.IsNullOrEmpty(action.Category) && action.Category.Equals(searchActionText)))
							searchedActions.Add(action);
					if (searchType == ActionSearchType.Name && !String.IsNullOrEmpty(searchActionText))
						if (action.Name.Equals(searchActionText))
							searchedActions.Add(action);
					// Accepts either the short type name or the namespace-qualified full name of
					// the action's runtime type.
					if (searchType == ActionSearchType.Type && !String.IsNullOrEmpty(searchActionText))
						if (action.GetType().Name.Equals(searchActionText) || action.GetType().FullName.Equals(searchActionText))
							searchedActions.Add(action);
				}
						
			return searchedActions.ToArray();
		}

		/// <summary>
		/// The id is URL-encoded so that characters such as spaces, '&amp;' or '=' stay inside the
		/// one query value. For example, "a b&amp;c" becomes "?folderId=a+b%26c".
		/// </summary>
		public static string GetFolderRelativeUrl(string folderId)
		{
			if (String.IsNullOrEmpty(folderId))
				throw new ArgumentException("folderId cannot be null nor empty","folderId");

			return "?folderId=" + System.Web.HttpUtility.UrlEncode(folderId);
		}

		/// <summary>
		/// Finds the entity's runtime type from its full name, requires that type to derive from
		/// AbstractFolderEntity, and loads the entity through folderOrm by that type. The stored
		/// HistoryFolderID is returned as is, so it may be null or empty when no history folder was
		/// set. userContext is only checked for null.
		/// </summary>
		public string GetHistoryFolderId(AbstractUserContext userContext, string entityId, string entityTypeName)
		{
			if (userContext == null)
				throw new ArgumentNullException("userContext");

			if (String.IsNullOrEmpty(entityId))
				throw new ArgumentException("entityId cannot be null or empty","entityId");

			if (String.IsNullOrEmpty(entityTypeName))
				throw new ArgumentException("entityTypeName cannot be null or empty","entityTypeName");

			Type entityType = TypeUtilities.FindTypeByFullName(entityTypeName);
			if (entityType == null)
				throw new EntityTypeNotFoundException(String.Format("entity type '{0}' was not found", entityTypeName) ) { EntityTypeName=entityTypeName };

			if (!typeof(AbstractFolderEntity).IsAssignableFrom(entityType))
				throw new LoggedException(String.Format("type '{0}' is not a subclass of AbstractFolderEntity", entityTypeName));

			AbstractFolderEntity entity = (AbstractFolderEntity)folderOrm.Fetch(entityType, entityId);
			if (entity == null)
				throw new EntityNotFoundException(String.Format("entity '{0}' of type '{1}' was not found", entityId, entityTypeName) ) { EntityID = entityId, EntityTypeName = entityTypeName };

			return entity.HistoryFolderID;
		}

		/// <summary>
		/// Throws the same exceptions as GetHistoryFolderId. It returns true only when an id is
		/// recorded and that folder exists. The &amp;&amp; skips the Exists call when no id is set.
		/// </summary>
		public bool HasHistoryFolder(AbstractUserContext userContext, string entityId, string entityTypeName)
		{
			string historyFolderId = GetHistoryFolderId(userContext, entityId, entityTypeName);
			return !String.IsNullOrEmpty(historyFolderId) && Exists(userContext, historyFolderId);
		}

		public string CreateHistoryFolder(AbstractUserContext userContext, string entityId, string entityTypeName, string folderBehaviorType)
		{
			// A new sequential GUID string becomes the id of the folder if one has to be created.
			return CreateHistoryFolderWithId(userContext, entityId, SequentialGuid.NewGuid().ToString(), entityTypeName, folderBehaviorType);
		}

		/// <summary>
		/// Creates or reuses a history folder next to the entity, inside the entity's own parent
		/// folder, then records the folder's id on the entity and stores the entity. The id
		/// returned is the one recorded, which differs from historyFolderId when an existing folder
		/// is reused. When the entity has no existing parent folder, a warning is logged and null
		/// is returned instead of throwing.
		/// </summary>
		public string CreateHistoryFolderWithId(AbstractUserContext userContext, string entityId, string historyFolderId, string entityTypeName, string folderBehaviorType)
		{
			if (userContext == null)
				throw new ArgumentNullException("userContext");

			if (String.IsNullOrEmpty(entityId))
				throw new ArgumentException("entityId cannot be null or empty","entityId");

			if (String.IsNullOrEmpty(entityTypeName))
				throw new ArgumentException("entityTypeName cannot be null or empty","entityTypeName");

			if (String.IsNullOrEmpty(folderBehaviorType))
				throw new ArgumentException("folderBehaviorType cannot be null or empty","folderBehaviorType");

			Type entityType = TypeUtilities.FindTypeByFullName(entityTypeName);
			if (entityType == null)
				throw new EntityTypeNotFoundException(String.Format("entity type '{0}' was not found", entityTypeName) ) { EntityTypeName=entityTypeName };

			if (!typeof(AbstractFolderEntity).IsAssignableFrom(entityType))
				throw new LoggedException(String.Format("type '{0}' is not a subclass of AbstractFolderEntity", entityTypeName));

			AbstractFolderEntity entity = (AbstractFolderEntity)folderOrm.Fetch(entityType, entityId);
			if (entity == null)
				throw new EntityNotFoundException(String.Format("entity '{0}' of type '{1}' was not found", entityId, entityTypeName) ) { EntityID = entityId, EntityTypeName = entityTypeName };

			// This check comes after the fetch, so for a Folder type a missing id reports
			// EntityNotFoundException and an existing folder reports this error.
			if (entityType == typeof(Folder))
				throw new LoggedException("Folder can't have history folder");

			//find the type assoc'd with folderBehaviorType
			Type behaviorType = TypeUtilities.FindTypeByFullName(folderBehaviorType);

			if (behaviorType == null)
				throw new EntityTypeNotFoundException(String.Format("behavior type '{0}' was not found", folderBehaviorType) );
			
			// The behavior type must be HistoryFolderBehavior or a subclass of it. The name string
			// itself is stored on a newly created folder below.
			if (!typeof(HistoryFolderBehavior).IsAssignableFrom(behaviorType))
				throw new LoggedException(String.Format("type '{0}' is not a subclass of HistoryFolderBehavior", folderBehaviorType));

			// Exists is checked with the caller's context, so a parent folder that this context
			// does not find is handled the same as no parent.
			if (String.IsNullOrEmpty(entity.EntityFolderID) || !Exists(userContext, entity.EntityFolderID))
			{
				log.Warn(String.Format("Can not create a History folder for the entity without parent folder: {0}/{1}", entity.GetEntityId(), entity.GetType()));
				return null;
			}
			
			// The name is derived from the entity name. Two entities with the same name in the
			// same parent folder therefore share one candidate folder name.
			string folderName = "History Folder Of " + entity.EntityName;
			Folder historyFolder = null;

			// A same-named folder under the parent is reused only when its behavior is a
			// HistoryFolderBehavior. A same-named folder with any other behavior is ignored, and a
			// new folder with that same name is created.
			Folder deletedFolderAttempt = FolderService.Instance.GetFolderByParentIDAndName(userContext, entity.EntityFolderID, folderName);

			//check like deleted Folders
			if (deletedFolderAttempt != null)
			{
				IFolderBehavior deletedBehavior = deletedFolderAttempt.GetFolderBehavior();
				
				if (deletedBehavior is HistoryFolderBehavior)
				{
					historyFolder = deletedFolderAttempt;
				}
			}

			//create new historyfolder
			if (historyFolder == null)
			{
				// New history folders inherit permissions from the parent and are hidden and kept
				// out of the tree.
				historyFolder = new Folder(historyFolderId, folderName, entity.EntityFolderID);

				historyFolder.InheritPermissions = true;
				historyFolder.ShowInTree = false;
				historyFolder.Hidden = true;
				historyFolder.FolderBehaviorType = folderBehaviorType;

				try
				{
					folderOrm.Store(historyFolder);
				}
				catch (FrameworkException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new LoggedException(String.Format("error storing new history folder '{0}'", historyFolder.EntityName), ex);
				}
			}

			// Set on both the reuse and the create path, so the entity always points at the folder
			// whose id is returned.
			entity.HistoryFolderID = historyFolder.FolderID;

			try
			{
				((DynamicORM)folderOrm).Store(entity);
			}
			catch(FrameworkException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new LoggedException(String.Format("error storing entity '{0}'", entity.EntityName), ex);
			}

			return historyFolder.FolderID;
		}

		public string CreateDefaultHistoryFolder(AbstractUserContext userContext, string entityId, string entityTypeName)
		{
			// Passes the base HistoryFolderBehavior type, which always satisfies the behavior
			// subclass check.
			return CreateHistoryFolder(userContext, entityId, entityTypeName, typeof(HistoryFolderBehavior).FullName);
		}

		/// <summary>
		/// Returns the root folders that the given user can create from the context of the Home folder
		/// </summary>
		public BaseActionType[] GetCreateRootFolderActions(AbstractUserContext userContext, EntityActionType[] actionTypes)
		{
			// Uses exact Type equality, so only actions that add a Folder itself are kept; an
			// action adding a subclass of Folder is left out.
			return TorveNor.ServiceLayer.Actions.GlobalActions.GetInstance().GetActions(userContext, actionTypes).Where(a => a.ActionAddsType != null && a.ActionAddsType == typeof(Folder)).ToArray();
		}

		/// <summary>
		/// Returns the subfolders that the given user can create from the context of the given folder
		/// </summary>
		public BaseActionType[] GetCreateSubFolderActions(AbstractUserContext userContext, EntityActionType[] actionTypes, string folderId)
		{
			// Applies the same exact-Folder filter to the actions available on the given folder.
			return Instance.GetActionsForAnyEntity(userContext, actionTypes, typeof(Folder).FullName, folderId).Where(a => a.ActionAddsType != null && a.ActionAddsType == typeof(Folder)).ToArray();
		}

		public void CommitAdditionalFolderData(AbstractUserContext userContext, string folderId, DataPair[] data)
		{
			// The folder's behavior receives the data; when the folder has no behavior, nothing is
			// committed and no event is sent.
			Folder folder = GetByID(userContext, folderId);
			IFolderBehavior behavior = folder.GetFolderBehavior();
			if (behavior != null)
			{
				behavior.CommitAdditionalFolderData(folder, data);

				// The change event is sent only after the commit returns, and only when the
				// behavior asks for it. It goes to the current account with the folder id.
				if (behavior.GetSendEventsOnFolderOwnedDataSave() == true)
				{
					ClientEventsService.SendEvent(userContext.GetAccount().AccountID, folderId,
						new FolderChangedMessage() { FolderId = folderId });
				}
			}
        }

		/// <summary>
		/// Given a tag, returns all the entities that has that tag
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="tagToSearch"></param>
		/// <returns></returns>
		public EntityHeaderData[] SearchTaggedEntities(AbstractUserContext userContext, string tagToSearch)
		{
			// Matches tags that contain the search text, ignoring case.
			return SearchTaggedEntities(userContext, tagToSearch, QueryMatchType.ContainsWithoutCase);
		}

        /// <summary>
        /// Given a tag, returns all the entities that has exactly that tag
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public EntityHeaderData[] GetTaggedEntities(AbstractUserContext userContext, string tagName)
        {
            // Exact tag match, in contrast to the contains match above.
            return SearchTaggedEntities(userContext, tagName, QueryMatchType.Equals);
        }

        /// <summary>
        /// Given a tag, returns all the entities that are tagged with one that matches the search.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="tagToSearch"></param>
        /// <returns></returns>
        private EntityHeaderData[] SearchTaggedEntities(AbstractUserContext userContext, string tagToSearch, QueryMatchType matching)
        {
			// Joins entity headers to tag rows on both the object id and the type name. Only
			// tag_data's own tag field is filtered, with the given match type.
			TableDefinition tagTable = new TableDefinition("tag_data", "tagdata");
			tagTable.AllFields = false; // should save us from fetching 10+ fields that aren't needed
			CompositeSelectStatement stmt = new CompositeSelectStatement(new TableDefinition("entity_header_data", "header") { AllFields = true });
			stmt.JoinList.Add(new CompositeSelectStatement.JoinDefinition(JoinType.InnerJoin, tagTable, new AndWhereSet(
				new FieldWhereCondition("header.id", QueryMatchType.EqualsToOtherField, "tagdata.object_id") { FieldConverter = new KeyFieldConverter() },
				// the object id will match for all children folders. must also check type name
				new FieldWhereCondition("header.entity_type_name", QueryMatchType.EqualsToOtherField, "tagdata.type_name"))));
			
			// Distinct collapses the several join rows an entity produces when more than one of
			// its tags match. For example, an entity tagged "report" and "reports" matches a
			// contains search for "report" twice but is returned once.
			stmt.WhereConditions.WhereConditions.Add(new FieldWhereCondition("tagdata.tag", matching, tagToSearch));
            stmt.Distinct = true;

			return (EntityHeaderData[])folderOrm.Fetch(typeof(EntityHeaderData), stmt);
		}

        /// <summary>
        /// Builds a select over folderTable for the account in the ambient UserContextHolder, not a
        /// context passed in. Administrators get the plain table select with no join. Other
        /// accounts get an inner join to the permission view on the folder's security folder and
        /// their own account id, filtered to can_view true. Folders with no permission row for the
        /// account therefore drop out of the result.
        /// </summary>
        private CompositeSelectStatement BuildSelectFolderAndFolderSecurity(TableDefinition folderTable)
        {
            // Must read FOLDER for EVERY folder in ALL folders table
            // PERMISSION columns will depend on Account ONLY
            // MUST JOIN!

            TableDefinition folderSecurityTable = new TableDefinition(FolderService.VIEW_GETFOLDERPERMS, "xref");

            CompositeSelectStatement stmt = new CompositeSelectStatement(folderTable);
            if (!UserContextHolder.GetCurrent().GetAccount().IsAdministrator())
            {
                string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;
                stmt.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, folderSecurityTable,
                    new AndWhereSet(
                        //Join Folder Table with Folder Xref table as Security
                        new FieldWhereCondition((folderTable.AliasName ?? folderTable.TableName) + ".security_folder_id", QueryMatchType.EqualsToOtherField, (folderSecurityTable.AliasName ?? folderSecurityTable.TableName) + ".folder_id"),
                        //Only on the account you're searching for
                        new FieldWhereCondition((folderSecurityTable.AliasName ?? folderSecurityTable.TableName) + ".account_id", QueryMatchType.Equals, accountId) { FieldConverter = new KeyFieldConverter() }
                    )));
                //Filter by Can View
                stmt.WhereConditions.WhereConditions.Add(new AndWhereSet(new FieldWhereCondition((folderSecurityTable.AliasName ?? folderSecurityTable.TableName) + ".can_view", QueryMatchType.Equals, true)));
            }

            return stmt;
        }
	}
}
