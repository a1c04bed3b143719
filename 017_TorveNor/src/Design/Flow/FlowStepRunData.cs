/*
 * Holds one persisted timing record for a flow step run, which the ORM stores without caching. The
 * caller sets FlowStep and the run values. BeforeSave then copies the flow and step names, ids and
 * step type from that FlowStep into the stored fields. CompareTo orders records by Time.
 */
using System;
using TorveNor.Data.ORMapper;


namespace TorveNor.Design.Flow
{
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class FlowStepRunData : BaseORMEntity, IComparable<FlowStepRunData>
    {
        /// <summary>
        /// The key field has no property or setter in this class, so it is filled only through the
        /// ORM attribute.
        /// </summary>
        [ORMPrimaryKeyField()]
        string id; // Not settable

        [ORMField()]
        private string flowName;

        [ORMField()]
        private string stepName;

        /// <summary>
        /// stepId and flowId pass through KeyFieldConverter when stored, unlike the name and type
        /// fields.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        private string stepId;

        [ORMField(typeof(KeyFieldConverter))]
        private string flowId;

        [ORMField()]
        private string stepType;

        /// <summary>
        /// flowStep carries no ORMField attribute. BeforeSave reads the stored names and ids from
        /// it.
        /// </summary>
        internal FlowStep flowStep;
        /// <summary>
        /// These internal fields are stored through the attributed properties below rather than on
        /// the fields themselves.
        /// </summary>
        internal string primaryFlowTrackingId;
        internal string primaryFlowName;
        internal DateTime flowRunDate;
        internal int count;

        internal long time;

        /// <summary>
        /// Deliberately empty: the profiler's own run records are not reported as created objects.
        /// </summary>
        protected override void ProfileObjectCreated()
        {
        }

        public string FlowName
        {
            get { return flowName; }
            set { flowName = value; }
        }

        public string StepName
        {
            get { return stepName; }
            set { stepName = value; }
        }

        public string StepType
        {
            get { return stepType; }
            set { stepType = value; }
        }

        [ORMField(typeof(KeyFieldConverter))]
        public string PrimaryFlowTrackingId
        {
            get { return primaryFlowTrackingId; }
            set { primaryFlowTrackingId = value; }
        }

        /// <summary>
        /// FlowRunDate is the only column here marked with ORMFieldIndex.
        /// </summary>
        [ORMField()]
        [ORMFieldIndex()]
        public DateTime FlowRunDate
        {
            get { return flowRunDate; }
            set { flowRunDate = value; }
        }

        [ORMField()]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        [ORMField()]
        public long Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }

        public string StepId
        {
            get { return stepId; }
            set { stepId = value; }
        }

        [ORMField]
        public string PrimaryFlowName
        {
            get { return primaryFlowName; }
            set { primaryFlowName = value; }

        }

        /// <summary>
        /// FlowStep and its Flow must be set before saving. The first copy already dereferences
        /// both, so a null throws before any field is written.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            this.flowName = FlowStep.Flow.Name;
            this.flowId = FlowStep.Flow.Id;
            this.stepName = FlowStep.Name;
            this.stepId = FlowStep.Id;
            this.stepType = FlowStep.FlowStepType;
        }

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

        /// <summary>
        /// Sorts ascending by Time: a record with Time 40 comes before one with 120, because
        /// 40.CompareTo(120) is negative.
        /// </summary>
        public int CompareTo(FlowStepRunData other)
        {
            return this.time.CompareTo(other.time);
        }
    }
}
