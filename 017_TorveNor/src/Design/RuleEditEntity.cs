/*
 * Supplies the actions offered for a rule open in a designer edit session. RuleEditEntityFetcher
 * registers itself for RuleEditEntity when Initialize runs, and it turns each requested id into an
 * entity that holds the id as its session id. GetEntityActions returns the run-flow actions
 * registered for the rule designer behavior, followed by a Dependencies action for the rule loaded
 * from that session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Security.Principal;
using TorveNor.Design.ToolboxFilter;

namespace TorveNor.Design
{
    public class RuleEditEntity : IPlatformEntity
    {
        String sessionId;

        public RuleEditEntity(String sessionId)
        {
            this.sessionId = sessionId;
        }

        public string GetEntityShortName()
        {
            return "Rule";
        }

        public string GetEntityDescription()
        {
            return "Rule";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();
            // The ?? turns a null result into an empty array, so AddRange never receives null.
            result.AddRange(DesignerActionsExtensions.CreateRunFlowActions<RuleDesignerActionBehavior>(this.sessionId) ?? new BaseActionType[0]);

            // The rule comes from the generic edit service with Rule and RuleStep as type
            // arguments. Its Id is read without a null check, so the session must hold a rule.
            Flow.Rule myFlowInstance = BaseEditService<Flow.Rule, Flow.RuleStep>.GetFlowFromSession(sessionId, true);
            
            // Dependencies are browsed for the rule id as an ElementRegistration, with no
            // category.
            result.Add(new BrowseDependenciesAction(typeof(ElementRegistration).FullName, myFlowInstance.Id)
            {
                Name = "Dependencies",
                Category = null
            });
            return result.ToArray();
        }
    }

    public class RuleEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The type argument is ignored, and each call wraps the id in a new entity.
            return new RuleEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(RuleEditEntity), this);
        }
        #endregion

    }
}
