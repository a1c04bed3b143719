/*
 * Records a rule set's run as a child node in the debug data tree of the flow being debugged. The
 * static factory creates the context, and the constructor pushes the new node's id onto the
 * debugging-id stack. Dispose stamps the node's end time and pops that id. Every context that is
 * created has to be disposed, or the stack stays unbalanced.
 */
using System;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

namespace Decisions.FlowSets
{
    public sealed class FlowSetDebugEntity : AbstractDebugData
    {
        public FlowSetDebugEntity(string name, string entityId, AbstractDebugData parent = null, DateTime? start = null, string id = null) : base(name, entityId, parent, start, id)
        {}

        public override DebugTreeNodeType NodeType => DebugTreeNodeType.Set;

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types) => new BaseActionType[0];

        public override string GetEntityDescription() => string.Empty;

        public override string GetEntityShortName() => "Set";

        public override string GetInfo() => string.Empty;
    }

    internal sealed class FlowSetDebugEntityContext : IDisposable
    {
        /// <summary>
        /// Returns null when there is no tracking id or no debugging id is on the stack. A using
        /// block accepts a null resource and then disposes nothing.
        /// </summary>
        public static FlowSetDebugEntityContext CreateFlowSetDebugEntityContext(string flowTrackingId, string flowSetName, string flowSetId)
        {
            if (flowTrackingId == null)
            { return null; }

            var parentDebugginId = DebugDataStorage.PeekDebuggingId();

            if (parentDebugginId == null)
            { return null; }
            
            return new FlowSetDebugEntityContext(flowTrackingId, flowSetName, flowSetId);
        }

        private string debuggingId;
        private FlowSetDebugEntityContext(string flowTrackingId, string flowSetName, string flowSetId)
        {
            string parentDebuggingId = null;
            // If the tracking id isn't registered, or AddChild returns a blank id, debuggingId
            // stays null and Dispose does nothing.
            if (DebugDataStorage.IsTrackingIdRegistered(flowTrackingId, out parentDebuggingId))
            {
                var childDebuggingId = DebugDataStorage.AddChild(parentDebuggingId, flowSetId, parent => new FlowSetDebugEntity(flowSetName, flowSetId, parent));

                if (!String.IsNullOrWhiteSpace(childDebuggingId))
                {
                    DebugDataStorage.PushDebuggingId(debuggingId = childDebuggingId);
                }
            }
        }

        public void Dispose()
        {
            if (!string.IsNullOrWhiteSpace(debuggingId))
            {
                // The cast yields null if the stored entry is some other type, and then no end
                // time is set, but the id is still popped.
                var debugEntity = DebugDataStorage.Retrieve(debuggingId) as FlowSetDebugEntity;
                if (debugEntity != null)
                {
                    debugEntity.End = DateTime.Now;
                }

                DebugDataStorage.PopDebuggingId(debuggingId);

                // Clearing the id makes any second Dispose call a no-op.
                debuggingId = null;
            }
        }
    }

}
