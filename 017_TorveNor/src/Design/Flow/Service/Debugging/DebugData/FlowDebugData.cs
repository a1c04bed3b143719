using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Debug node for one run of a flow, named after the flow. Its children are the steps that
    /// ran, the exceptions raised and the runs it started.
    /// </summary>
    public class FlowDebugData : AbstractDebugData, IDebugTrackingDataProvider
    {
        public FlowDebugData(AbstractDebugData parent, string trackingId, string flowId, string id = null)
            : base(string.Empty, flowId, parent, null, id)
        {
            this.TrackingId = trackingId;
            this.FlowId = flowId;

            // If the flow cannot be loaded, a placeholder name is used so the debug node is still
            // created.
            try
            {
                this.Name = FlowEngine.GetFlow(flowId).Name;
            }
            catch
            {
                this.Name = "[error loading flow]";
            }
        }

        public string TrackingId { get; private set; }
        public string FlowId { get; private set; }

        /// <summary>
        /// Whether the run is also profiled.
        /// </summary>
        public bool IsProfiling { get; set; }

        private DebugFlow flowInstance;

        /// <summary>
        /// The copy of the flow shown for this run, made when first asked; null when the flow
        /// cannot be loaded.
        /// </summary>
        public DebugFlow FlowInstance
        {
            get
            {
                if (flowInstance == null)
                {
                    Flow flow = FlowEngine.GetFlow(FlowId);
                    if (flow != null)
                        flowInstance = new DebugFlow(flow);
                }
                return flowInstance;
            }
        }

        public string GetTrackingId()
        {
            return TrackingId;
        }

        public override DebugTreeNodeType NodeType
        {
            get { return DebugTreeNodeType.Flow; }
        }

        public override string GetInfo()
        {
            return "FLOW";
        }

        public override string GetEntityShortName()
        {
            return "Flow Debug Data";
        }

        public override string GetEntityDescription()
        {
            return string.Empty;
        }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return base.GetEntityActions(userContext, types) ?? new BaseActionType[0];
        }

        /// <summary>
        /// Adds an exception reported by a form step as an exception node of this run.
        /// </summary>
        public void AddLegacyException(ExceptionEvent ev)
        {
            this.AddChild(new FlowDebugExceptionItem(this, ev.EventTime, ev.FlowStepId, null, ev.ExceptionMessage, ev.ExceptionStackTrace, ev.ExceptionType));
        }

        /// <summary>
        /// The progress of the steps of this run. With resetDirtyFlag only the steps changed since
        /// the last call are given, and they are marked as sent.
        /// </summary>
        public FlowProgressData GetProgress(bool resetDirtyFlag)
        {
            var progress = new List<FlowStepProgressData>();
            foreach (var item in this.Children.OfType<FlowDebugDataItem>())
            {
                var stepProgress = item as IFlowStepProgressData;
                if (stepProgress == null)
                    continue;
                if (resetDirtyFlag)
                {
                    if (!stepProgress.IsDirty)
                        continue;
                    stepProgress.IsDirty = false;
                }
                progress.AddRange(stepProgress.GetProgressData());
            }

            return new FlowProgressData()
            {
                FlowId = this.FlowId,
                FlowTrackingId = this.TrackingId,
                Progress = progress.ToArray()
            };
        }
    }
}
