/*
 * Flow behaviour that keeps every input declared by FlowExecutionExtensionActionsFlowBehavior and
 * adds one more string input named "State".
 */
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.Design.EntityActions
{
    public class  FlowExecutionExtensionTransitionFlowBehavior: FlowExecutionExtensionActionsFlowBehavior     
    {
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            // Concat keeps the inherited order, so "State" always comes last, in a newly built
            // array.
            return base.ProcessInputDeclaration(flow, inputData).Concat(new[]{new DataDescription(typeof(string), "State") }).ToArray();
        }
    }
}
