/*
 * Progress update for one child node of the debug tree. It can merge with other updates for the
 * same child and is batched for delivery to clients.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [DataContract]
    public class DebugTreeUpdateEvent : IPlatformEvent, IMergeableEvent, IBatchedEvent, ILocalPlatformEvent
    {
        [DataMember] public string ChildId { get; set; }
        [DataMember] public string Info { get; set; }
        [DataMember] public DateTime? End { get; set; }
        [DataMember] public int Events { get; set; }
        [DataMember] public bool HasErrors { get; set; }
        [DataMember] public bool IsIgnoredRun { get; set; }

        public virtual bool CanMergeInto(IMergeableEvent ev)
        {
            // Updates merge only when they share a ChildId; an update for another child, or any
            // other event type, stays separate.
            return ev is DebugTreeUpdateEvent && ((DebugTreeUpdateEvent)ev).ChildId == ChildId;
        }

        public virtual void MergeInto(IMergeableEvent ev)
        {
            var debugTreeUpdateEvent = (DebugTreeUpdateEvent)ev;
            // The newer event's count, end time and info overwrite the target's, so the latest
            // state wins.
            debugTreeUpdateEvent.Events = Events;
            debugTreeUpdateEvent.End = End;
            debugTreeUpdateEvent.Info = Info;
            // The error and ignored flags are sticky: once either event sets one, the merged event
            // keeps it true.
            debugTreeUpdateEvent.HasErrors = HasErrors || debugTreeUpdateEvent.HasErrors;
            debugTreeUpdateEvent.IsIgnoredRun = IsIgnoredRun || debugTreeUpdateEvent.IsIgnoredRun;
        }
    }
}
