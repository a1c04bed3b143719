/*
 * Records a step queued for later execution in a flow run. Only the flow id, step id, flow
 * tracking id, state data and step tracking id are writable. The flow, step and tracking data are
 * reloaded on demand through FlowEngine. As a flow delta action, processing it adds it to the
 * top-level tracking data's queued steps and resets that data's hasOrderedStep value to null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    [ReflectionSize]
    [Writable]
    public class PendingStepData : IFlowDeltaAction
    {
        public PendingStepData()
        {}

        /// <summary>
        /// Reads flow.Id and step.Id, so flow and step must be non-null. The ids are stored
        /// alongside the object references so that a written copy can find both again.
        /// </summary>
        public PendingStepData(Flow flow, FlowStep step, string flowTrackingId, FlowStateData data, AbstractFlowTrackingData trackingData)
        {
            this._flow = flow;
            this._step = step;
            this.flowTrackingID = flowTrackingId;
            this._data = data;
            this.trackingData = trackingData;
            this.flowID = flow.Id;
            this.stepID = step.Id;
        }

        /// <summary>
        /// These fields have no WritableValue, so on a restored instance they start null until the
        /// Flow or Step getter reloads them.
        /// </summary>
        [ExcludeFromSizing]
        private Flow _flow;
        [ExcludeFromSizing]
        private FlowStep _step;
        
        [WritableValue]
        private string flowID;
        [WritableValue]
        private string stepID;
        [WritableValue]
        private string flowTrackingID;
        [WritableValue]
        private FlowStateData _data;

        [WritableValue]
        public string StepTrackingId { get; set; }

        /// <summary>
        /// Also not written. GetTrackingData reloads it from flowTrackingID the first time it is
        /// needed.
        /// </summary>
        private AbstractFlowTrackingData trackingData;

        // lazily returns the flow tracking data.
        public AbstractFlowTrackingData GetTrackingData()
        {
            if (this.trackingData != null)
                return this.trackingData;

            this.trackingData = FlowEngine.GetFlowTrackingData(this.flowTrackingID);
            return this.trackingData;
        }

        public Flow Flow
        {
            get 
            {
                if (_flow == null)
                    _flow = FlowEngine.GetFlow(this.flowID);
                return _flow;
            }
        }

        public FlowStep Step
        {
            get
            {
                // Step depends on Flow, so a restored instance first loads the flow by its id and
                // then looks the step up inside that flow.
                if (_step == null)
                    _step = this.Flow.GetStepById(this.stepID);
                return _step;
            }
        }

        public string FlowId
        {
            get { return flowID; }
        }

        public string StepId
        {
            get { return stepID; }
        }

        public string FlowTrackingId
        {
            get { return flowTrackingID; }
        }

        public FlowStateData Data
        {
            get { return _data; }
        }

        public void ProcessFlowAction(AbstractFlowTrackingData data)
        {
            // The step is queued on the top tracking data returned by GetTrackingDataTop, which
            // need not be the data that was passed in.
            data.GetTopTrackingData().allQueuedSteps.Add(this);
            data.GetTopTrackingData().hasOrderedStep = null;
        }

        public void PreSave(PrimaryFlowTrackingData data)
        {}

        public string ActionFlowTrackingId
        {
            get
            {
                return this.flowTrackingID;
            }
            set
            {
                // Changing the id only affects GetTrackingData when no tracking data is cached
                // yet.
                this.flowTrackingID = value;
            }
        }

        public override string ToString()
        {
            try
            {
                // Reads the fields directly rather than the lazy properties, so printing never
                // triggers a load. Any exception thrown while formatting falls back to the base
                // ToString.
                if (this._flow != null && this._step != null)
                {
                    return "[pending step data] " + this._flow.Name + "  " + this._step.Name + " : [" + this._step.WrappedStep.ToString() + "]";
                }
                return "[pending step data] Unknown or null step";
            }
            catch { }
            return base.ToString();
        }
    }
}
