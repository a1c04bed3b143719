/*
 * Serializable debug-tree event carrying the flow session id, the flow debug type and who started
 * the run.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [DataContract]
    public class DebugTreeFlowEvent : DebugTreeEvent
    {
        [DataMember] public string FlowSessionId { get; set; }
        [DataMember] public FlowDebugType FlowDebugType { get; set; }
        [DataMember] public string StartedBy { get; set; }
    }
}
