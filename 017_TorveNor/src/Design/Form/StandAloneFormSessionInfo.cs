/*
 * Form session for a form that runs on its own. When an outcome is chosen without validations, it
 * may first pass the form data to an output flow, and it then tells the client to close the
 * session.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities;
using static TorveNor.Utilities.Data.Extenders;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form
{
    public class StandAloneFormSessionInfo : FormSessionInfo
    {
        public StandAloneFormSessionInfo()
        {
        }

        public StandAloneFormSessionInfo(FlowExecutionStateInstruction currentInstruction) : base(currentInstruction)
        {
            
        }

        protected override void ProcessNoValidations(string outcomeName)
        {
            Dictionary<string, object> formData = GetFormDataForOutcomeName(outcomeName);
            StandAloneFormInstruction instruction = CurrentInstruction as StandAloneFormInstruction;
            // The output flow runs only when an OutputFlowId is set and the outcome's form data is
            // non-null and passes IsNotEmpty.
            if (!string.IsNullOrEmpty(instruction.ExecutionData.OutputFlowId) && formData != null && formData.Select(x => x).ToArray().IsNotEmpty())
            {
                // The output flow is called before the close event is sent, and it receives the
                // form data as data pairs.
                FlowExecutionService.Instance.RunSyncFlowWithData(
                    ServiceLayer.Utilities.UserContextHolder.GetCurrent(),
                    instruction.ExecutionData.OutputFlowId,
                    formData.ToDataPairArray());
            }

            FlowExecutionStateInstruction closeSession = new CloseFormSessionInstruction();
            NextInstructionEvent serverEvent = new NextInstructionEvent(closeSession);

            // The close instruction is wrapped as the single event in a holder and sent to clients
            // keyed by FormSessionInfoID.
            ClientEventsService.SendEvent(
                FormSessionInfoID,
                new DranoFenControlEventsHolder(FormSessionInfoID, new DecisionsFormInfoServerEvent[] {serverEvent}));
        }
    }
}
