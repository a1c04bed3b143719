/*
 * Data contracts for flow progress: a per-flow envelope holds an array of step records whose
 * concrete types derive from FlowStepProgressData. The KnownType attributes let
 * DataContractSerializer write and read those subclasses through the base-typed Progress array.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [DataContract]
    public sealed class FlowProgressData
    {
        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public string FlowTrackingId { get; set; }        
        [DataMember]
        public FlowStepProgressData[] Progress { get; set; }
    }
    [DataContract]
    [KnownType(typeof(FlowStepStartedData))]
    [KnownType(typeof(UpdateFlowStepVisuals))]
    [KnownType(typeof(UpdateFlowStepMessage))]
    public class FlowStepProgressData
    {
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string StepId { get; set; }
        [DataMember]
        public string StepTrackingId { get; set; }
        [DataMember]
        public string StepDebuggingId { get; set; }
    }
    /// <summary>
    /// The completed and exception records are declared as known types here, on the started record,
    /// and not on the base class.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FlowStepCompleteData))]
    [KnownType(typeof(FlowStepExceptionData))]
    public class FlowStepStartedData : FlowStepProgressData
    {
        [DataMember]
        public DateTime Start { get; set; }
    }    
    [DataContract]
    public sealed class UpdateFlowStepVisuals : FlowStepProgressData
    {

        /// <summary>
        /// Each DefaultValue attribute marks null as the default for its optional visual setting.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DefaultValue(null)]
        public bool? Highlight { get; set; }
        [DataMember]
        [System.ComponentModel.DefaultValue(null)]
        public string BorderColor { get; set; }
        [DataMember]
        [System.ComponentModel.DefaultValue(null)]
        public int? BorderWidth { get; set; }
        [DataMember]
        [System.ComponentModel.DefaultValue(null)]
        public string BackgroundColor { get; set; }
    }
    [DataContract]
    public sealed class UpdateFlowStepMessage : FlowStepProgressData
    {
        [DataMember]
        public string Message { get; set; }
    }
}
