/*
 * Exposes a form open in the form designer as a platform entity whose actions come from
 * registrations in the designer actions folder. GetEntityActions keeps registrations whose
 * behavior type is FormDesignerActionBehavior and looks up the designer info for the stored
 * session id. It then turns each registration into a RunFlowWithDataAction that receives the
 * form's stored registration, the session id and the form's element id.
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
    public class FormEditEntity : IPlatformEntity
    {
        private string sessionId = null;
        public FormEditEntity(string sessionId)
        {
            this.sessionId = sessionId;
        }

        #region IPlatformEntity Members

        public string GetEntityShortName()
        {
            return "Form";
        }

        public string GetEntityDescription()
        {
            return "Form";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // retrieve the form designer actions stored in the designer actions folder
            var actions = Folder.GetEntitiesInFolder<ElementRegistration>(Constants.DESIGNER_ACTIONS_FOLDER_ID)
                .Where(f => f.BehaviorType == typeof(FormDesignerActionBehavior).FullName);

            // With no matching registrations the designer info is never looked up.
            if (actions.Count() > 0)
            {
                List<BaseActionType> actionsList = new List<BaseActionType>(); 
                FormDesignerInfo designer = FormDesignerService.GetFormDesignerInfo(sessionId);
                // If the session has no designer info, no actions are offered even though matching
                // registrations exist.
                if (designer == null)
                    return new BaseActionType[0];
                ORM<ElementRegistration> mapper = new ORM<ElementRegistration>();
                // The designer info's ElementId is the key of the form's stored registration and
                // is also passed on as "FormId".
                ElementRegistration reg = mapper.Fetch(designer.ElementId, false, false);

                foreach (ElementRegistration reg2 in actions)
                {
                    actionsList.Add(new RunFlowWithDataAction(reg2.EntityName, null, "Actions", reg2.ComponentRegistrationId, new DataPair[] 
                {
                    new DataPair("FormStorage", reg),
                    new DataPair("FormEditSessionId", sessionId),
                    new DataPair("FormId", designer.ElementId)
                }, false));
                }
                return actionsList.ToArray();
            }
            return new BaseActionType[0];
        }

        #endregion
    }
}
