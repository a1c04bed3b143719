/*
 * Reports removed debug-tree root nodes; queued removal events can merge so that one event carries
 * every removed id.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [DataContract]
    public class DebugTreeNodeRemovedEvent : IPlatformEvent, IMergeableEvent, ILocalPlatformEvent
    {
        [DataMember]
        public string[] RootNodeIds { get; set; }
        public bool CanMergeInto(IMergeableEvent ev)
        {
            return ev is DebugTreeNodeRemovedEvent;
        }
        public void MergeInto(IMergeableEvent ev)
        {
            DebugTreeNodeRemovedEvent debugTreeEvent = (DebugTreeNodeRemovedEvent)ev;
            // Appends this event's ids after the target's ids and keeps duplicates; a null array
            // on either side makes Concat throw.
            debugTreeEvent.RootNodeIds = debugTreeEvent.RootNodeIds.Concat(RootNodeIds).ToArray();
        }
    }
}
