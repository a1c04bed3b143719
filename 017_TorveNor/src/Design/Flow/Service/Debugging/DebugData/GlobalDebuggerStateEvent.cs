/*
 * Client event carrying an optional debugger state, cache timeout and grouping style, where a null
 * field carries no value. When this event is merged into another event of the same type, each
 * field it has set overwrites the target's, and fields it leaves null keep the target's value.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [DataContract]
    public sealed class GlobalDebuggerStateEvent : IPlatformEvent, IMergeableEvent
    {
        [DataMember]
        public bool? GlobalDebuggerState { get; set; }
        [DataMember]
        public long? CacheTimeout { get; set; }
        [DataMember]
        public GlobalDebugGroupingStyle? GroupingStyle { get; set; }

        public GlobalDebuggerStateEvent() { }
        public GlobalDebuggerStateEvent(bool state) { this.GlobalDebuggerState = state; }

        public bool CanMergeInto(IMergeableEvent ev)
        {
            return ev is GlobalDebuggerStateEvent;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            var stateEvent = ev as GlobalDebuggerStateEvent;
            if (stateEvent != null)
            {
                // Only fields that are set are copied. For example, merging {CacheTimeout=60} into
                // {GlobalDebuggerState=true} leaves the target holding both values.
                if (GlobalDebuggerState.HasValue)
                    stateEvent.GlobalDebuggerState = GlobalDebuggerState;

                if (CacheTimeout.HasValue)
                    stateEvent.CacheTimeout = CacheTimeout;

                if (GroupingStyle.HasValue)
                    stateEvent.GroupingStyle = GroupingStyle;
            }
        }
    }
}
