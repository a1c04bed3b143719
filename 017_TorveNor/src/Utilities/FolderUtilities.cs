/*
 * Helpers for folders loaded through a shared ORM: fetching by id, validating names, creating
 * behavior objects and deciding visibility. Visibility starts in ShowFolderInSession, which
 * prefers a folder's explicit user-portal flag outside the studio portal and otherwise asks the
 * folder's behavior. IsVisibleInTreeView adds further exclusions on top of that, and
 * HasAccessToSubfolders applies it to a folder's children after consulting FolderService caches.
 * Several methods read the root or current user context, which must exist when they run.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Design;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;


namespace TorveNor.Utilities
{
    public static class FolderUtilities
    {
        private static Log log = new Log("Folder");

        /// <summary>
        /// One ORM instance is used by every method here for lookups, existence checks and the
        /// stored-procedure subfolder query.
        /// </summary>
        private static ORM<Folder> Orm = new ORM<Folder>();

        public const string EMPTY_NAME_ISSUE = "Folder Name can not be empty";
        public const string INVALID_CHARACTERS_ISSUE = @"Folder Name cannot contain '/', '\', '<' or '>'";

        /// <summary>
        /// A null or empty id and a missing folder both return null unless errorIfNotFound is set,
        /// in which case they throw ArgumentException and FolderNotFoundException respectively;
        /// includeDeleted goes straight to the ORM.
        /// </summary>
        internal static Folder Fetch(string id, bool includeDeleted = false, bool errorIfNotFound = false)
        {
            if (string.IsNullOrEmpty(id))
            {
                if (errorIfNotFound)
                {
                    throw (new ArgumentException(typeof(Folder).FullName + "'s id cannot be null nor empty.", "id"));
                }
                else
                {
                    return null;
                }
            }

            Folder temporary_Folder = Orm.Fetch(id, includeDeleted);
            if (null == temporary_Folder && errorIfNotFound)
            {
                throw (new FolderNotFoundException(id));
            }

            return temporary_Folder;
        }

        public static bool IsInvalidName(string name)
        {
            // Whitespace-only names pass, because they are not empty and ContainsInvalidCharacters
            // returns false for them; "a/b" and "" both fail.
            return string.IsNullOrEmpty(name) || ContainsInvalidCharacters(name);
        }

        public static bool ContainsInvalidCharacters(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;

            return name.Contains("\\") || name.Contains("/") || name.Contains("<") || name.Contains(">");
        }

        internal static IFolderBehavior CreateBehaviorInstance(Type behaviorType)
        {
            try
            {

                // An open generic type is only logged here; Activator.CreateInstance then throws
                // for it, and the catch turns that into a warning and a null result, as it does
                // for a type lacking a parameterless constructor or not implementing
                // IFolderBehavior.
                if (behaviorType.ContainsGenericParameters)
                    log.Debug("Cannot create FolderBehaviorType '{0}' because it uses generics.  Skipping.", behaviorType);


                var result = (IFolderBehavior)Activator.CreateInstance(behaviorType);

                return result;
            }
            catch (Exception ex)
            {
                log.Warn(ex, string.Format("error instantiating FolderBehaviorType '{0}'", behaviorType));
            }

            return null;
        }

        internal static bool ShowFolderInSession(Folder folder)
        {
            // Outside the studio portal a non-null ShowInUserPortal overrides the behavior; inside
            // it, or when the flag is null, the behavior's IsVisible decides.
            if(!UserContextHolder.GetRootUserContext().StudioPortal)
            {
                if(folder.ShowInUserPortal != null)
                {
                    return (bool)folder.ShowInUserPortal;
                }
            }
            return folder.GetFolderBehavior().IsVisible(folder);
        }
        internal static bool ShowFolderInSession(string folderId, bool throwException = true)
        {
            Folder folder = Orm.Fetch(folderId);
            if(folder == null && throwException)
            {
                throw new FolderNotFoundException("Folder Not Found");
            }
            return folder != null && ShowFolderInSession(folder);
        }

        /// <summary>
        /// Every check must pass: a resolvable behavior type, no explicit false from
        /// ShowInTreeView, visibility in the current portal, a behavior other than
        /// SearchFoldersFolderBehavior, and a resolvable MyType when one is set. The behavior-type
        /// check runs before any GetFolderBehavior call.
        /// </summary>
        public static bool IsVisibleInTreeView(Folder folder)
        {
            // check that behavior is not blank.
            if (string.IsNullOrEmpty(folder.FolderBehaviorType)
                || TypeUtilities.FindTypeByFullName(folder.FolderBehaviorType, true) == null)
            {
                return false;
            }
            
            // check behavior's ShowInTreeView property
            if (folder.GetFolderBehavior().ShowInTreeView() != null && !folder.GetFolderBehavior().ShowInTreeView().Value)
            {
                return false;
            }

            // check show in StudioPortal OR CustomerPortal based on which one we're in
            if (!ShowFolderInSession(folder))
            {
                return false; 
            }

            //skip SearchFoldersFolderBehavior
            if (folder.GetFolderBehavior() is SearchFoldersFolderBehavior)
            {
                return false;
            }

            //skip if folder's mytype is set but it can't find the actual type
            if (!string.IsNullOrEmpty(folder.extensionData.MyType) && TypeUtilities.FindTypeByFullName(folder.extensionData.MyType, true) == null)
            {
                return false;
            }

            return true;
        }

        internal static bool IsDesignerProject(this Folder folder)
        {
            return typeof(DesignerProjectFolder).IsAssignableFrom(folder.GetFolderBehavior().GetType());
        }

        /// <summary>
        /// Determines whether the current user has any subfolders in a folder.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        /// <returns>true if folderId has subfolders; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException">folderId</exception>
        /// <exception cref="LoggedException">account cannot be null</exception>
        /// <exception cref="FolderNotFoundException">If the folder doesn't exists.</exception>
        internal static bool HasAccessToSubfolders(string folderId)
        {
            if (folderId == null)
            {
                throw new ArgumentNullException("folderId");
            }

            // Uses the current user context; a context without an account raises LoggedException.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            // The key joins account id, a comma, the folder id and the StudioPortal flag with no
            // separator, e.g. account 7 and folder "F1" in the studio portal give "7,F1True". A
            // cached array answers by its length, so an empty one means no access.
            var folderForTreeArray = FolderService.childrenForId[account.AccountID + "," + folderId + userContext.StudioPortal];
            if (folderForTreeArray != null)
            {
                return folderForTreeArray.Length > 0;
            }

            // For the "RecentFolder" id, the cached recent list is checked for any non-deleted
            // folder, then the recent folders are reloaded and checked for behavior visibility; if
            // neither succeeds, control falls through to the checks below.
            if ("RecentFolder" == folderId)
            {
                var folderList = FolderService.recentFolders[userContext.GetAccount().AccountID + "_" + userContext.StudioPortal];
                if (folderList != null)
                {
                    if (folderList.Any(item => item.Folder != null && !item.Folder.Deleted))
                    {
                        return true;
                    }
                }

                //this isn't ideal but basically it is getting the user's most recent folders and checking if they are visible, as filtering out the folder might leave us with nothing.
                var recentFolders = FolderService.Instance.GetMyRecentFolders(userContext);
                if (recentFolders != null)
                {
                    if (recentFolders.Any(rf => rf.GetFolderBehavior().IsVisible(rf)))
                    {
                        return true;
                    }
                }
            }

            // Existence is checked before the subfolder query, so an unknown id throws rather than
            // returning false.
            if (!Orm.Exists(folderId))
            {
                throw (new FolderNotFoundException() { FolderID = folderId });
            }

            // Subfolders come from GetSubFoldersForTree for this account and folder; access means
            // at least one passes IsVisibleInTreeView.
            Folder[] temporary_folderArray = Orm.Fetch(new ExecuteStoredProcedureWithReturn("GetSubFoldersForTree", new ProcedureParam[] { new ProcedureParam("user_id_to_find", account.AccountID), new ProcedureParam("folder_id_to_find", folderId) }));
            //if the account is valid for any of those subfolders then yes they have access
            if (temporary_folderArray != null && temporary_folderArray.Any(IsVisibleInTreeView))
            {
                return true;
            }

            return false;
        }
    }
}
