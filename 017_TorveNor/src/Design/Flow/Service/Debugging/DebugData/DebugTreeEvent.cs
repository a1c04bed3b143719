using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// One node of the debug tree as sent to the debugger: where it sits, what it is, and how far
    /// it has run.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DebugTreeFlowEvent))]
    [KnownType(typeof(DebugTreeFormEvent))]
    public class DebugTreeEvent : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember] public string ChildId { get; set; }
        [DataMember] public string ParentId { get; set; }
        [DataMember] public string EntityId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public DebugTreeNodeType NodeType { get; set; }
        [DataMember] public string Info { get; set; }
        [DataMember] public DateTime Start { get; set; }
        [DataMember] public DateTime? End { get; set; }
        [DataMember] public int Events { get; set; }
        [DataMember] public bool HasErrors { get; set; }
        [DataMember] public bool IsGroup { get; set; }
    }
}
