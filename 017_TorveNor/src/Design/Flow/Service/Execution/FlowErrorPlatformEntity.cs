/*
 * Represents a failed flow as a platform entity and supplies the actions offered for it. The name
 * and description are empty strings. The flow registration is fetched again by the stored id on
 * each GetEntityActions call. An edit action is added only when the viewer is in the studio
 * portal, the flow exists, has a folder, and the viewer can edit that folder. A Close action is
 * always added.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Execution
{
    public class FlowErrorPlatformEntity : IPlatformEntity
    {
        
        /// <summary>
        /// Id used to fetch the ElementRegistration of the flow; a missing record only suppresses
        /// the edit action.
        /// </summary>
        private string flowId;
    
        

        public FlowErrorPlatformEntity(string flowId)
        {
            this.flowId = flowId;
        }


        public string GetEntityShortName()
        {
            return "";
        }

        public string GetEntityDescription()
        {
            return "";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {

            List<BaseActionType> returnValue = new List<BaseActionType>();
            var flow = new ORM<ElementRegistration>().Fetch(flowId);
            
            if (userContext.StudioPortal && flow != null && !string.IsNullOrEmpty(flow.EntityFolderID) && FolderService.Instance.VerifyIHavePermissionToFolder(userContext, flow.EntityFolderID, FolderPermission.CanEdit))
            {
                returnValue.Add(new EditFlowAction(flow.ComponentRegistrationId));
            }
            // Added unconditionally, so the result is never empty; its delegate does nothing when
            // chosen.
            returnValue.Add(new SimpleAction("Close", null, delegate () {
               
            }));

            return returnValue.ToArray();
        }  

    }
}
