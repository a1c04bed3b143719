/*
 * Exposes a single step of a flow being edited as a platform entity whose actions come from
 * registrations in the designer actions folder. The constructor splits its input into the edit
 * session id and the step id. GetEntityActions then keeps registrations whose behavior type is
 * FlowStepDesignerActionBehavior and turns each into a RunFlowWithDataAction. Each action receives
 * the flow's stored registration, the session id, the flow id and the step id.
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
    public class FlowStepEditEntity : IPlatformEntity
    {
        private string sessionId = null;
        private string stepId = null;
        public FlowStepEditEntity(string sessionId)
        {
            // The id is expected as session and step joined by '+', e.g. "abc+7" gives sessionId
            // "abc" and stepId "7". Text after a second '+' is dropped, and an id with no '+'
            // yields a single part, so reading parts[1] throws IndexOutOfRangeException.
            string[] parts = sessionId.Split('+');
            this.sessionId = parts[0];
            this.stepId = parts[1];
        }

        #region IPlatformEntity Members

        public string GetEntityShortName()
        {
            return "FlowStep";
        }

        public string GetEntityDescription()
        {
            return "FlowStep";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // retrieve the flow step designer actions stored in the designer actions folder
            var actions = Folder.GetEntitiesInFolder<ElementRegistration>(TorveNor.ServiceLayer.Constants.DESIGNER_ACTIONS_FOLDER_ID)
                .Where(f => f.BehaviorType == typeof(FlowStepDesignerActionBehavior).FullName);

            if (actions.Count() > 0)
            {
                List<BaseActionType> actionsList = new List<BaseActionType>();
                Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(sessionId);
                ORM<ElementRegistration> mapper = new ORM<ElementRegistration>();
                // The flow is found through the session, not the step id, so all steps of one flow
                // share the same "FlowStorage" registration.
                ElementRegistration reg = mapper.Fetch(flow.Id, false, false);

                foreach (ElementRegistration reg2 in actions)
                {
                    actionsList.Add(new RunFlowWithDataAction(reg2.EntityName, null, 
                        "Actions", reg2.ComponentRegistrationId, 
                        new DataPair[] 
                {
                    new DataPair("FlowStorage", reg),
                    new DataPair("FlowEditSessionId", sessionId),
                    new DataPair("FlowId", flow.Id),
                    new DataPair("FlowStepId", stepId)
                }, false));
                }

                return actionsList.ToArray();
            }
            return new BaseActionType[0];
        }

        #endregion
    }
}
