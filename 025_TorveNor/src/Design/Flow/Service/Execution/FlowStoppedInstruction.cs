using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Tells the client that the flow has been asked to stop
    /// </summary>
    [DataContract]
    [Writable]
    public class FlowStoppedInstruction : FlowRunningAsyncInstruction
    {
        /// <summary>
        /// Makes and Flow stopped instruction.
        /// </summary>
        public FlowStoppedInstruction()
        {
        }
        /// <summary>
        /// Makes and Flow stopped instruction.
        /// </summary>
        public FlowStoppedInstruction(string flowTrackingId)
            : base(flowTrackingId)
        {
        }
    }
}
