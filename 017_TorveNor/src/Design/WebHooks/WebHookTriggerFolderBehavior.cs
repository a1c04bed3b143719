/*
 * Sets the actions and caching for the folder of a single webhook, whose extension data is the
 * WebHookTrigger. From the base actions it keeps only navigation, Delete Folder, Get Folder ID and
 * the Open and Import/Export categories. It then appends actions to create a WebHookAction, to
 * edit the trigger and to view its request data format.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.WebHooks
{
    public class WebHookTriggerFolderBehavior : DefaultFolderBehavior, ISystemFolderBehavior
    {
        /// <summary>
        /// WebHookAction entities use the Default.MemoryCache configuration; every other type keeps
        /// the base class's choice.
        /// </summary>
        protected override string GetCacheConfigurationNameForType(System.Type t)
        {
            if (t == typeof(WebHookAction))
            {
                return "Default.MemoryCache";
            }
            return base.GetCacheConfigurationNameForType(t);
        }
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {

            // A null base result is treated as empty. The three added actions come after the kept
            // ones because the collection initializer appends them.
            return new List<BaseActionType>(
                (base.GetFolderActions(folder, proposedActions, types) 
                 ?? new BaseActionType[]{})
                .Where((a) => typeof(NavigateToFolderAction).IsAssignableFrom(a.GetType())
                             || a.Name == "Delete Folder"
                             || a.Name == "Get Folder ID"
                             || a.Category == "Open"
                             || a.Category == "Import/Export"
                ).ToArray()
                )
                {
                    new AddEntityAction(
                        typeof(WebHookAction),
                        "Create WebHook Action",
                        null,
                        "Create WebHook Action")
                    {
                        DisplayType = ActionDisplayType.Primary,
                    },
                    new EditObjectAction(
                        typeof(WebHookTrigger),
                        "Edit",
                        "",
                        "Edit WebHook",
                        () => WebHookHelper.GetTrigger(folder.FolderID, true),
                        (AbstractUserContext userContext, object trigger) =>
                        {
                            // On save the folder is fetched fresh and the edited trigger becomes
                            // its extension data. The folder's name is set to the trigger name, so
                            // renaming the webhook also renames its folder.
                            WebHookTrigger hook = (WebHookTrigger)trigger;
                            Folder hookFolder = new TorveNor.Data.ORMapper.ORM<Folder>().Fetch(folder.FolderID, false, false);
                            hookFolder.ExtensionData = hook;
                            hookFolder.EntityName = hook.Name;
                            FolderService.Instance.Save(UserContextHolder.GetCurrent(), hookFolder);
                        })
                    {
                        OkActionName = "SAVE",
                        CancelActionName = null,
                        DisplayType = ActionDisplayType.Primary
                    },
                    new DisplayHtmlTextAction("View Request Data", null, (AbstractUserContext context, string entityId) => {
                        // The format is built on each request from the folder's current trigger,
                        // so it reflects the latest saved definitions.
                        return WebHookHelper.GetTrigger(folder.FolderID, true).GetDataFormat();
                    })
                    {
                        DisplayType = ActionDisplayType.Primary
                    }
                }
                .ToArray();
        }
    }
}
