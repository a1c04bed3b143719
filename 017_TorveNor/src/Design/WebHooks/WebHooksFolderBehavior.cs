/*
 * Controls the top-level webhooks folder. Of the base actions only Import is kept, and a Create
 * WebHook editor is added. The editor starts from a new WebHookTrigger built with the
 * parameterless constructor and passes the result to WebHookService.SaveWebHookTrigger.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.WebHooks
{
    public class WebHooksFolderBehavior : DefaultFolderBehavior, ISystemFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null base result is treated as empty, and the list then holds only the create
            // action.
            return new List<BaseActionType>(
                    (base.GetFolderActions(folder, proposedActions, types) 
                     ?? new BaseActionType[]{})
                    .Where((a) => a.Name == "Import")
                    .ToArray()
                )
                {
                    new EditObjectAction(
                        typeof(WebHookTrigger),
                        "Create WebHook",
                        "",
                        null,
                        "Create WebHook",
                        new WebHookTrigger(),
                        CreateWebHookTrigger)
                    {
                        OkActionName = "Save",
                        CancelActionName = null,
                        DisplayType = ActionDisplayType.Primary
                    }
                }
                .ToArray();
        }

        private void CreateWebHookTrigger(AbstractUserContext usercontext, object obj)
        {
            // The edited object is cast back to WebHookTrigger and passed on with an empty string
            // as the second argument.
            WebHookService.SaveWebHookTrigger((WebHookTrigger)obj, "");
        }
    }
}
