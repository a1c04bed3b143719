using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Tells the client to check flow status later.
    /// </summary>
    [DataContract]
    [Writable]
    public class FlowRunningAsyncInstruction : FlowExecutionStateInstruction
    {
        /// <summary>
        /// Parameterless constructor for serialization; completed and stopped instructions derive
        /// from this, so the client can treat them as the async case.
        /// </summary>
        public FlowRunningAsyncInstruction()
        {
        }

        /// <summary>
        /// Makes a instruction to check for completed stepTracking later.
        /// </summary>
        /// <param name="flowTrackingId"></param>
        public FlowRunningAsyncInstruction(string flowTrackingId)
            : base(flowTrackingId)
        {
        }
    }
}
