/*
 * Builds the actions for one step of a flow open in a designer session. The step is addressed by
 * an id that joins the flow session id and the step id with '+' or '|'. When the id splits into
 * two parts and the step is found, the result holds the wrapped step's own actions if that step is
 * a platform entity, the run-flow actions for the step designer behavior, a secondary step
 * template action and a secondary Delete action. FlowStepEditEntityFetcher registers itself when
 * Initialize runs and wraps each requested id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.Design.ToolboxFilter;

namespace TorveNor.Design
{
    public class FlowStepEditEntity : IPlatformEntity
    {
        String sessionId;

        public FlowStepEditEntity(String sessionId)
        {
            this.sessionId = sessionId;
        }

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
            List<BaseActionType> result = new List<BaseActionType>();

            // Splitting on both separators turns "s1|st7" into ["s1","st7"]. An id with no
            // separator, or with more than one, gives a part count other than two, so no step is
            // looked up and thisStep stays null.
            var split = this.sessionId.Split('+', '|');
            FlowStep thisStep = null;
            if (split.Length == 2)
            {
                // first part is the flow session id, last is the step id
                Flow.Flow currentFlow = BaseEditService<Flow.Flow, Flow.FlowStep>.GetFlowFromSession(split.First(), false);
                // A flow that is not in the session leaves thisStep null, so only the run-flow
                // actions are returned.
                if (currentFlow != null)
                {
                    thisStep = currentFlow.GetStepById(split.Last());
                    if (thisStep != null && thisStep.WrappedStep != null && thisStep.WrappedStep is IPlatformEntity)
                    {
                        result.AddRange(((IPlatformEntity)thisStep.WrappedStep).GetEntityActions(userContext, types) ?? new BaseActionType[0]);
                    }
                }
            }
            // The run-flow actions use the full combined id as the session id, so they are cached
            // per step id, not per flow.
            result.AddRange(DesignerActionsExtensions.CreateRunFlowActions<FlowStepDesignerActionBehavior>(this.sessionId) ?? new BaseActionType[0]);

            // Every action below needs a resolved step; without one the result holds only the
            // run-flow actions.
            if (thisStep != null)
            {
                if (split.Length >= 2)
                {
                    // The template action receives the flow session id and the step id taken from
                    // the two parts.
                    result.Add(new CreateStepTemplateAction(split.First(), split.Last())
                    {
                        DisplayType = ActionDisplayType.Secondary
                    });
                }

                if (thisStep.Flow != null)
                {
                    // The Delete delegate captures the step and removes it from its own flow when
                    // run; Order 425 places it among the other actions.
                    result.Add(new SimpleAction("Delete", "", delegate()
                    {
                        thisStep.Flow.RemoveStep(thisStep);
                    })
                    {
                        Order = 425,
                        DisplayType = ActionDisplayType.Secondary
                    });
                }
                if (thisStep.WrappedStep is IPlatformEntity)
                {
                    result.AddRange(((IPlatformEntity)thisStep.WrappedStep).GetEntityActions(userContext, types) ?? new BaseActionType[0]);
                }
            }

            return result.ToArray();
        }
    }



    public class FlowStepEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The type argument is ignored; the id, including its separator, becomes the entity's
            // session id as given.
            return new FlowStepEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FlowStepEditEntity), this);
        }

        #endregion
    }
}
