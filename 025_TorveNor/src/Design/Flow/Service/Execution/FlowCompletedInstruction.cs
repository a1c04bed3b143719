using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Signals to the client that the flow has completed and its results
    /// </summary>
    [DataContract]
    [Writable]
    public class FlowCompletedInstruction : FlowRunningAsyncInstruction
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public FlowCompletedInstruction()
        {
        }

        /// <summary>
        /// Makes a FlowCompletedInstruction with the given results
        /// </summary>
        /// <param name="flowTrackingId"></param>
        /// <param name="resultName"></param>
        /// <param name="resultData"></param>
        public FlowCompletedInstruction(string flowTrackingId, string resultName, DataPair[] resultData)
            : base(flowTrackingId)
        {
            // ResultName and ResultData are stored as given; either may be null and is sent to the
            // client as such.
            ResultName = resultName;
            ResultData = resultData;
        }

        /// <summary>
        /// Gets or sets the name of the result.
        /// </summary>
        /// <value>
        /// The name of the result.
        /// </value>
        [DataMember]
        [WritableValue]
        public string ResultName { get; set; }

        /// <summary>
        /// Gets or sets the result data.
        /// </summary>
        /// <value>
        /// The result data.
        /// </value>
        [DataMember]
        [WritableValue]
        public DataPair[] ResultData { get; set; }
    }
}
