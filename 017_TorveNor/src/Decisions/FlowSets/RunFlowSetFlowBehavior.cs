/*
 * Flow behavior for flows that run a flow set. It works like the default behavior, except that
 * users cannot pick it and the flow's inputs are hidden.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Utilities;


namespace Decisions.FlowSets
{
    public class RunFlowSetFlowBehavior : DefaultFlowBehavior
    {
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }
    }
}
