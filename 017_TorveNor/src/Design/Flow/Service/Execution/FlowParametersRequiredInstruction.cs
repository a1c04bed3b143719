/*
 * Execution-state instruction whose only serialized payload is an array of DataDescription entries
 * named InputData.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Execution
{
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class FlowParametersRequiredInstruction : FlowExecutionStateInstruction
    {
        [System.Runtime.Serialization.DataMember]
        public DataDescription[] InputData { get; set; }
    }
}
