/*
 * Tells the root user's client-event session that a flow instruction is waiting, by sending an
 * InstructionWaitingEvent that carries the instruction's flow tracking id. SendInstruction only
 * forwards to the private check, so whether anything is sent depends on the conditions there.
 */
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.FrameworkUnitTests;

namespace TorveNor.Design.Flow
{
    public class InstructionStackCommunication
    {
        public void SendInstruction(FlowExecutionStateInstruction instruction)
        {
            SendInstructionWaitingFor(instruction);
        }

        private void SendInstructionWaitingFor(FlowExecutionStateInstruction instruction)
        {
            // An event goes out only when all five conditions hold: no result is expected, the
            // stack is not in background, no unit test is running, the instruction is a
            // form-in-session one, and the root context has a client event session id. Otherwise
            // the call does nothing.
            if (!InstructionStack.ExpectingResult &&
                !InstructionStack.IsBackground &&
                !UnitTestController.IsRunningTest &&
                instruction is BaseFormInSessionInstruction &&
                UserContextHolder.GetRootUserContext().ClientEventSessionId != null)
            {
                ClientEventsService.SendEvent(
                    UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                    UserContextHolder.GetRootUserContext().ClientEventSessionId,
                    new InstructionWaitingEvent(instruction.FlowTrackingId)
                );
            }
        }
    }

    /// <summary>
    /// The parameterless constructor and the settable DataMember property let DataContract
    /// serialization create and fill the event.
    /// </summary>
    [DataContract]
    public class InstructionWaitingEvent : IPlatformEvent
    {
        private string _flowTrackingId = null;

        public InstructionWaitingEvent() { }

        public InstructionWaitingEvent(string flowTrackingId)
        {
            this._flowTrackingId = flowTrackingId;
        }

        [DataMember]
        public string FlowTrackingId
        {
            get { return this._flowTrackingId; }
            set{ this._flowTrackingId = value; }
        }
    }
}
