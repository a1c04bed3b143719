/*
 * Exposes a flow that is open in an edit session as a platform entity whose actions come from
 * registrations in the designer actions folder. GetEntityActions keeps only registrations whose
 * behavior type is FlowDesignerActionBehavior and turns each into a RunFlowWithDataAction that
 * receives the flow's stored registration, the edit session id and the flow id. The session id
 * given to the constructor is the only state and is what links the entity to the flow being
 * edited.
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

namespace TorveNor.Design.Flow.Service
{
    public class FlowEditEntity : IPlatformEntity
    {
        private string sessionId = null;
        public FlowEditEntity(string sessionId)
        {
            this.sessionId = sessionId;
        }

        #region IPlatformEntity Members

        public string GetEntityShortName()
        {
            return "Flow";
        }

        public string GetEntityDescription()
        {
            return "Flow";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // retrieve the flow designer actions stored in the designer actions folder
            var actions = Folder.GetEntitiesInFolder<ElementRegistration>(TorveNor.ServiceLayer.Constants.DESIGNER_ACTIONS_FOLDER_ID)
                .Where(f => f.BehaviorType == typeof(FlowDesignerActionBehavior).FullName);

            // When no registration matches, the edit session is never read and an empty array is
            // returned.
            if (actions.Count() > 0)
            {
                List<BaseActionType> actionsList = new List<BaseActionType>();
                Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);
                ORM<ElementRegistration> mapper = new ORM<ElementRegistration>();
                // Fetched by the flow's id, so each action's "FlowStorage" value is the flow's own
                // stored element.
                ElementRegistration reg = mapper.Fetch(flow.Id, false, false);

                foreach (ElementRegistration reg2 in actions)
                {
                    actionsList.Add(new RunFlowWithDataAction(reg2.EntityName, null, 
                        "Actions", reg2.ComponentRegistrationId, new DataPair[] 
                {
                    new DataPair("FlowStorage", reg),
                    new DataPair("FlowEditSessionId", sessionId),
                    new DataPair("FlowId", flow.Id)
                }, false));
                }

                return actionsList.ToArray();
            }
            return new BaseActionType[0];
        }

        #endregion
    }
}
