/*
 * Base for per-step entries in a flow's debug data, holding the step ids, the step type and a
 * dirty flag.
 */
using System;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    public abstract class FlowDebugDataItem : AbstractDebugEntity
    {
        public FlowDebugDataItem(string name, FlowDebugData parent, string stepId, string stepTrackingId, DateTime? start = null)
            : base(name, parent, start)
        {
            this.StepId = stepId;
            this.StepTrackingId = stepTrackingId;
            // New items start dirty, and the step update methods set the flag again after each
            // change.
            this.IsDirty = true;
        }

        public bool IsDirty { get; set; }

        public string StepId { get; private set; }
        public string StepTrackingId { get; private set; }
        public string StepType { get; set; }
    }
}
