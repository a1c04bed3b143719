/*
 * Two plain data contracts with no behaviour. One groups a tracking id, flow id, context, unit
 * test and sample ids, input data pairs and two flags. The other is a platform event describing
 * one instruction by its flow and step tracking ids, the instruction's type name and any exception
 * message.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Execution
{
    [System.Runtime.Serialization.DataContract]
    public class FlowProfileParameters
    {
        [System.Runtime.Serialization.DataMember]
        public string TrackingId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string FlowId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] InputData { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ContextId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string UnitTestId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SampleId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool RememberToRecents { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool ForSession { get; set; }
    }

    /// <summary>
    /// Implements IPlatformEvent. InstructionTypeName holds the type name as text rather than the
    /// instruction itself, so the event serializes with only string members.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ProfileFlowDataEvent : TorveNor.ServiceLayer.Services.ClientEvents.IPlatformEvent
    {
        [System.Runtime.Serialization.DataMember]
        public string FlowTrackingId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string StepTrackingId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string InstructionTypeName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ExceptionMessage { get; set; }
    }
}
