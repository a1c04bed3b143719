using TorveNor.Design.Flow;
using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Instances order by accumulated run time alone, so sorting puts the fastest steps first; two
    /// steps with equal time compare as equal whatever their counts.
    /// </summary>
    public class FlowStepRunData : IComparable<FlowStepRunData>
    {
        internal FlowStep flowStep = null;
        public FlowStep FlowStep
        {
            get
            {
                return this.flowStep;
            }
            set
            {
                this.flowStep = value;
            }
        }

        internal  string primaryFlowTrackingId = null;  // Which primary flow this step is associated with
        internal string primaryFlowName = null;
        internal DateTime flowRunDate;

        internal int count = 0; // The number of times this step has run
        internal long time = 0; // The total amount of time this step has run.

        #region IComparable<FlowStepRunData> Members

        public int CompareTo(FlowStepRunData other)
        {
            // Throws NullReferenceException when other is null.
            return time.CompareTo(other.time);
        }

        #endregion
    }
}
