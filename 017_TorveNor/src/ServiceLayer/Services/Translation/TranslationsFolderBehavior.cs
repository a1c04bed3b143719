/*
 * Builds the action list for a translations system folder. It starts from the base folder actions,
 * keeps only the navigate-to-folder actions from the proposed set, and adds an "Add Language"
 * prompt when the current account may use it. The text entered in the prompt goes to the
 * translation service as the new language.
 */
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Administration;

namespace TorveNor.ServiceLayer.Services.Translation
{
    public class TranslationsFolderBehavior : SystemFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var actionList = new System.Collections.Generic.List<BaseActionType>();
            actionList.AddRange(base.GetFolderActions(folder, proposedActions, types));
            // A null or empty proposed array skips filtering, so the result then holds only the
            // base actions plus any add action.
            if (proposedActions != null && proposedActions.Length > 0)
            {
                foreach (var action in proposedActions)
                {
                    if (action is NavigateToFolderAction) // only interested in this action
                    {
                        // The category is cleared and the display type is set to None, so
                        // navigation stays in the list without its original grouping.
                        action.Category = null;
                        action.DisplayType = ActionDisplayType.None;
                        actionList.Add(action);
                    }
                }
            }
            
            AbstractUserContext usercontext = UserContextHolder.GetCurrent();

            // Either a portal administrator right or CanAdd permission on this folder is enough to
            // offer the add action.
            if (usercontext.GetAccount().GetUserRights<PortalAdministratorModuleRight>() != null 
                || FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, usercontext.GetAccount(), FolderPermission.CanAdd))
            {
                actionList.Add(new GetStringAction("Add Language", "Adds a language to system", AddLanguage, "New Language", "Name")
                {
                    OkActionName = "ADD LANGUAGE",
                    CancelActionName = null,
                    DisplayType = ActionDisplayType.Primary,
                });
            }
            return actionList.ToArray();

        }

        /// <summary>
        /// Called with the prompt's answer; entityid is not used, so the language is added
        /// system-wide rather than to this folder.
        /// </summary>
        private void AddLanguage(AbstractUserContext usercontext, string entityid, string answer)
        {
            TranslationService.Instance.AddLanguage( usercontext, answer);
        }
    }
}
