/*
 * Supplies the actions offered for a flow open in a designer edit session. FlowEditEntityFetcher
 * registers itself for FlowEditEntity when Initialize runs, and it turns each requested id into an
 * entity that uses that id as the session id. GetEntityActions first adds the run-flow actions
 * registered for the flow designer behavior. It then adds a Validate action and a Dependencies
 * action, both bound to the flow loaded from that session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design
{
    public class FlowEditEntity : IPlatformEntity
    {
        /// <summary>
        /// This is the edit session id, received from the fetcher as the entity id; it keys both
        /// the run-flow action lookup and the flow lookup.
        /// </summary>
        String sessionId;

        public FlowEditEntity(String sessionId)
        {
            this.sessionId = sessionId;
        }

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
            List<BaseActionType> result = new List<BaseActionType>();

            
            // The ?? turns a null result into an empty array, so AddRange never receives null.
            result.AddRange(DesignerActionsExtensions.CreateRunFlowActions<FlowDesignerActionBehavior>(this.sessionId) ?? new BaseActionType[0]);

            // The flow is loaded once, when the actions are built; the Validate delegate captures
            // this instance and validates it rather than reading the session again when it runs.
            Flow.Flow myFlowInstance = BaseEditService<Flow.Flow, Flow.FlowStep>.GetFlowFromSession(sessionId, true);
            // Validate runs the validation, passes the issues through ProcessValidationIssues and
            // sends them to the session's client in an Update notification for this flow's id.
            result.Add(new SimpleAction("Validate", "", delegate()
            {
                myFlowInstance.RunFlowValidation(false);
                var issues = myFlowInstance.ProcessValidationIssues(myFlowInstance.GetValidationIssues(false, false));
                FlowServiceNotification notification = new FlowServiceNotification(myFlowInstance.Id, FlowServiceNotificationType.Update);
                notification.ValidationIssues = issues;
                ClientEventsService.SendEvent(sessionId, notification);
            }));

            // Dependencies are browsed for the flow id as an ElementRegistration, with no
            // category.
            result.Add(new BrowseDependenciesAction(typeof(ElementRegistration).FullName, myFlowInstance.Id)
            {
                Name = "Dependencies",
                Category = null
            });
            return result.ToArray();
        }
    }

    public class FlowEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The type argument is ignored, and each call creates a new entity for the id.
            return new FlowEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FlowEditEntity), this);
        }

        #endregion
    }
}
