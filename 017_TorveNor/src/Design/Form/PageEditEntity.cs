/*
 * Exposes a page open in the form designer as a platform entity whose actions come from
 * registrations in the designer actions folder. GetEntityActions keeps registrations whose
 * behavior type is PageDesignerActionBehavior and reads the designer info for the stored session
 * id. Each registration becomes a RunFlowWithDataAction that receives, under Page-prefixed keys,
 * the page's stored registration, the session id and the page's element id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form
{
    public class PageEditEntity : IPlatformEntity
    {
        private string sessionId = null;
        public PageEditEntity(string sessionId)
        {
            this.sessionId = sessionId;
        }

        #region IPlatformEntity Members

        public string GetEntityShortName()
        {
            return "Page";
        }

        public string GetEntityDescription()
        {
            return "Page";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // retrieve the page designer actions stored in the designer actions folder
            var actions = Folder.GetEntitiesInFolder<ElementRegistration>(Constants.DESIGNER_ACTIONS_FOLDER_ID)
                .Where(f => f.BehaviorType == typeof(PageDesignerActionBehavior).FullName);

            // With no matching registrations the designer session is not read and an empty array
            // is returned.
            if (actions.Count() > 0)
            {
                List<BaseActionType> actionsList = new List<BaseActionType>(); 
                FormDesignerInfo designer = FormDesignerService.GetFormDesignerInfo(sessionId);
                ORM<ElementRegistration> mapper = new ORM<ElementRegistration>();
                // The designer info is dereferenced directly, so the session id must belong to an
                // open designer here. Its ElementId keys the page's stored registration and is
                // passed on as "PageId".
                ElementRegistration reg = mapper.Fetch(designer.ElementId, false, false);

                foreach (ElementRegistration reg2 in actions)
                {
                    actionsList.Add(new RunFlowWithDataAction(reg2.EntityName, null, 
                        "Actions", reg2.ComponentRegistrationId, new DataPair[] 
                {
                    new DataPair("PageStorage", reg),
                    new DataPair("PageEditSessionId", sessionId),
                    new DataPair("PageId", designer.ElementId)
                }, false));
                }
                return actionsList.ToArray();
            }
            return new BaseActionType[0];
        }

        #endregion
    }
}
