using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Tells the client that the flow has been paused
    /// </summary>
    [DataContract]
    [Writable]
    public class FlowPausedInstructions : FlowExecutionStateInstruction
    {
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public FlowPausedInstructions()
        {
        }

        /// <summary>
        /// Makes a flow paused instruction.
        /// </summary>
        /// <param name="flowTrackingId"></param>
        public FlowPausedInstructions(string flowTrackingId)
            : base(flowTrackingId)
        {
        }
    }
}
