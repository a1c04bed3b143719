/*
 * Execution-state instruction with no payload of its own; the type alone marks the state, and the
 * second constructor only hands the flow tracking id to the base.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Service.Execution
{
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class FlowPausedInstructions : FlowExecutionStateInstruction
    {
        public FlowPausedInstructions()
        { }

        public FlowPausedInstructions(string flowTrackingId)
            : base(flowTrackingId)
        {
        }
    }
}
