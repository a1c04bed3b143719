/*
 * Finishes an intercepted rule-set run when its flow is saved or completed, by clearing the
 * intercepted flag on the stored result for the tracking id.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;

namespace Decisions.FlowSets
{
    public class FlowSetCompleteAction : IFlowExecutionAction
    {
        public FlowSetCompleteAction(string flowTrackingId)
        {
            this.flowTrackingId = flowTrackingId;
        }

        string flowTrackingId;

        public string FlowTrackingId { get { return this.flowTrackingId; } }

        public ActionResult Run(ActionType typeOfAction)
        {
            // Only Save and Complete touch storage and return Remove. Any other action type leaves
            // the record alone and returns Keep.
            if (typeOfAction == ActionType.Save || typeOfAction == ActionType.Complete)
            {
                RuleSetResultData resultData = resultORM.Fetch(this.flowTrackingId, false, false);
                if (resultData != null)
                {
                    resultData.IsInterceptedState = false;
                    // Writes back only the is_intercepted_state column.
                    resultORM.Store(resultData, false, false, new string[] { "is_intercepted_state" });
                }
                return ActionResult.Remove;
            }
            return ActionResult.Keep;
        }

        static ORM<RuleSetResultData> resultORM = new ORM<RuleSetResultData>();
    }
}
