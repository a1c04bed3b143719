/*
 * Gathers the permission checks, name validation and creation steps for new folders. The
 * permission checks read the deployment lock, the server type and the portal settings.
 * GetValidationIssues reports name problems before a folder is made. CreateFolder then builds a
 * root folder or a subfolder through FolderService, attaches an optional look and feel, and sends
 * a folder-added event and a navigation event.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;



namespace TorveNor.ServiceLayer.Services.Folder
{
    public class CreateFolderHelper
    {
        /// <summary>
        /// The deployment lock or a repository server denies first. Otherwise, the any-user setting
        /// allows. Failing both, the result is true when any of the user's group names equals a
        /// configured group name. A null userContext falls back to the current one.
        /// </summary>
        internal static bool IsAllowedToCreateRootFolder(AbstractUserContext userContext = null)
        {
            if (userContext == null)
                userContext = Utilities.UserContextHolder.GetCurrent();

            if (Settings.GetSettings().DeploymentLockEnabled || Settings.GetSettings().GetServerType() == ServerType.Repository)
            {
                return false;
            }

            if(ModuleSettingsAccessor<PortalSettings>.Instance.AnyUserCreateRootFolder)
            {
                return true;
            }

            var userGroupsAllowed = false;
            var settingGroups = ModuleSettingsAccessor<PortalSettings>.GetSettings().GroupsAllowedToCreateRootFolder;

            var groups = userContext.GetAccount().GetGroupsForCurrentAccount();

            // The loops keep running after a match, which does not change the result. The name
            // comparison is case sensitive, so a configured "Admins" does not match a group named
            // "admins".
            foreach (var group in settingGroups)
            {
                foreach (var userGroup in groups)
                {
                    if (userGroup.EntityName == group)
                    {
                        userGroupsAllowed = true;
                    }
                }

            }

            return userGroupsAllowed;
        }

        internal static bool IsAllowedToCreateDesignerProject()
        {
            //prevent a user from creating a project if they don't have access to "Portal"
            if (!Utilities.UserContextHolder.GetCurrent().StudioPortal)
            {
                return false;
            }
            var settings = Settings.GetSettings();
            if (settings.DeploymentLockEnabled)
            {
                return false;
            }
            // A development server is refused only when the instance type is Control. Other
            // development instances pass.
            if (settings.GetServerType() == ServerType.Development && Settings.InstanceSettings.TypeOfInstance == InstanceType.Control)
            {
                return false;
            }
            if (settings.GetServerType() == ServerType.Repository)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The folder is created under the holder's current user context. The userContext parameter
        /// only supplies the account and session for the two events. A null or empty parentFolderId
        /// creates a root folder.
        /// </summary>
        public static string CreateFolder(string folderName, string parentFolderId, Type behaviorType, LookAndFeel lookAndFeel, Utilities.AbstractUserContext userContext)
        {
            var newFolderId = string.IsNullOrEmpty(parentFolderId) 
                ? FolderService.Instance.CreateRootFolder(Utilities.UserContextHolder.GetCurrent(), null, folderName, behaviorType.FullName) 
                : FolderService.Instance.CreateSubFolder(Utilities.UserContextHolder.GetCurrent(), null, folderName, behaviorType.FullName, parentFolderId);

            if (lookAndFeel != null)
            {
                // The new id is set before Store, so the look and feel is saved linked to the new
                // folder.
                lookAndFeel.EntityFolderID = newFolderId;
                lookAndFeel.Store();
            }

            ClientEventsService.SendEvent(
                userContext.GetAccount().AccountID,
                FolderMessage.FolderChangeEventId,
                new FolderAddedMessage
                {
                    FolderId = newFolderId,
                    ParentFolderId = string.IsNullOrEmpty(parentFolderId) ? null : parentFolderId,
                    TreeStructureImpact = true
                });

            // Unlike the folder-change event, this call also passes the client event session id.
            ClientEventsService.SendEvent(
                userContext.GetAccount().AccountID,
                userContext.ClientEventSessionId,
                "PortalNavigationEvent",
                new PortalNavigationMessage(newFolderId, null) 
                );

            return newFolderId;
        }

        /// <summary>
        /// Every issue found is collected rather than stopping at the first. For example, an empty
        /// name reports the empty-name issue and still runs the duplicate lookup, because "" is not
        /// null. The duplicate lookups use a new SystemUserContext rather than the caller's
        /// context.
        /// </summary>
        internal static ValidationIssue[] GetValidationIssues(string folderName, bool addAtRoot, string inFolderId, object source = null)
        {
            var issues = new List<ValidationIssue>();

            if (string.IsNullOrWhiteSpace(folderName))
                issues.Add(new ValidationIssue(source, "Folder Name can not be empty", null, BreakLevel.Fatal, "FolderName"));

            if (FolderUtilities.ContainsInvalidCharacters(folderName))
                issues.Add(new ValidationIssue(source, "Folder Name cannot contain '/', '\\', '<' or '>'", null, BreakLevel.Fatal, "FolderName"));

            if (folderName != null)
            {
                // The root lookup is used when addAtRoot is set, even if inFolderId is also given.
                if (addAtRoot || string.IsNullOrWhiteSpace(inFolderId))
                {
                    //check whether root folder has that name already
                    if (FolderService.Instance.GetRootFolderByName(new SystemUserContext(), folderName) != null)
                        issues.Add(new ValidationIssue(source, "Root folder of this name already exists", null, BreakLevel.Fatal, "FolderName"));
                }
                else
                {
                    //check whether folder with this name already exists
                    if (FolderService.Instance.GetFolderByParentIDAndName(new SystemUserContext(), inFolderId, folderName) != null)
                        issues.Add(new ValidationIssue(source, "Folder of this name already exists", null, BreakLevel.Fatal, "FolderName"));
                }

            }

            return issues.ToArray();
        }

        internal static bool ShouldBeCreatedByPrimaryAction(Type folderBehaviorType)
        {
            // DefaultFolderBehavior must match exactly, while DesignerProjectFolder matches itself
            // and any subclass.
            return folderBehaviorType == typeof(DefaultFolderBehavior) 
                || folderBehaviorType == typeof(DesignerProjectFolder) 
                || folderBehaviorType.IsSubclassOf(typeof(DesignerProjectFolder));
        }

        /// <summary>
        /// Returns true only when the current user may create root folders and the list holds no
        /// CreateFolderAction for DefaultFolderBehavior. This stops a second create-root-folder
        /// action from being added.
        /// </summary>
        internal static bool ShouldAddCreateRootFolderAction(List<TorveNor.ServiceLayer.Actions.BaseActionType> actions)
        {
            //Don't create if this permission doesn't allow it
            if (CreateFolderHelper.IsAllowedToCreateRootFolder())
            {
                //Don't create if this permission already exists from a different plugin
                if(!actions.Any(a => a is CreateFolderAction && ((CreateFolderAction)a).BehaviorType == typeof(DefaultFolderBehavior)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
