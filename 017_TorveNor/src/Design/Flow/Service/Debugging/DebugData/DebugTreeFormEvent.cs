/*
 * Debug-tree form events keyed by flow and step tracking ids; the empty closed subclass is a known
 * type so the serializer accepts it where the base is declared.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [DataContract]
    [KnownType(typeof(DebugTreeFormClosedEvent))]
    public class DebugTreeFormEvent : DebugTreeEvent
    {
        [DataMember] public string FlowTrackingId { get; set; }
        [DataMember] public string StepTrackingId { get; set; }
    }

    [DataContract]
    public class DebugTreeFormClosedEvent : DebugTreeFormEvent
    {

    }
}
