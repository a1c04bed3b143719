/*
 * Flow behaviour for folder behaviours. It adds a string "State" input after the inherited inputs.
 * When a flow ends, it stores a FlowExecutionRecord for the current user before running the
 * inherited end handling.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.EntityActions
{
    public class FolderBehaviorTransitionFlowBehavior: FolderBehaviorActionFlowBehavior
    {
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            return base.ProcessInputDeclaration(flow, inputData).Concat(new[]{new DataDescription(typeof(string), "State") }).ToArray();
        }

        public override void OnFlowEnded(Flow.Flow f, PrimaryFlowTrackingData data, AbstractResultState result)
        {
            // Reads the email address of the account in the current user context. It is used only
            // in the record's name.
            var user = UserContextHolder.GetCurrent().GetAccount().EmailAddress;
            var flowExecutionRecord = new FlowExecutionRecord(f, user);
            flowExecutionRecord.Store();
            base.OnFlowEnded(f, data, result);
        }
    }
}
