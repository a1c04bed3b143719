/*
 * Carries a custom form instruction for a running flow: the step tracking id, the handler URL held
 * by the base class, the form data pairs and a new-window flag, all marked for serialization and
 * as writable values. InstructionPushed attaches this instruction to the matching step's run data.
 * FlowId and StepId look up the engine's tracking data by FlowTrackingId on every read, so they
 * return null once the flow or the step can no longer be found.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
    [DataContract]
    [Writable]
    public class CustomFormInstruction : BaseInstructionWithHandlerURL, IFormInstructionWithStepTrackingId, IFormInstructionWithData
    {
        private string stepTrackingId;
        private DataPair[] _formData;

        /// <summary>
        /// Passes the flow tracking id and handler URL to the base class and keeps the step id and
        /// form data array exactly as given.
        /// </summary>
        public CustomFormInstruction(string flowTrackingId, string stepTrackingId, string handlerUrl, DataPair[] formData)
            : base(flowTrackingId, handlerUrl)
        {
            this.stepTrackingId = stepTrackingId;
            _formData = formData;
        }

        public CustomFormInstruction()
        {
        }

        [WritableValue]
        [DataMember]
        public string StepTrackingId
        {
            get { return stepTrackingId; }
            set { stepTrackingId = value; }
        }

        /// <summary>
        /// Stores this instruction on the run data of the step found by StepTrackingId; the lookup
        /// result is used directly, so the step is expected to exist in data when this is called.
        /// </summary>
        public void InstructionPushed(AbstractFlowTrackingData data)
        {
            RunningStepData stepData = data.GetFlowStepRunData(StepTrackingId, false);
            stepData.Instructions = this;
        }

        [WritableValue]
        [DataMember]
        public DataPair[] FormData
        {
            get { return _formData; }
            set { _formData = value; }
        }

        /// <summary>
        /// Starts as true, so both constructors leave new windows on unless a caller sets it
        /// otherwise.
        /// </summary>
        private bool openUrlInNewWindow = true;

        [WritableValue]
        [DataMember]
        public bool OpenUrlInNewWindow
        {
            get { return openUrlInNewWindow; }
            set { openUrlInNewWindow = value; }
        }

        /// <summary>
        /// Returns the Flowid of the flow calling this latest
        /// </summary>
        public string FlowId
        {
            get
            {
                // Read fresh on each access rather than cached, so the value follows the engine's
                // current tracking data.
                AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(FlowTrackingId);
                if (trackingData == null) return null;
                return trackingData.FlowId;
            }
        }


        /// <summary>
        /// Returns the stepId of the step
        /// </summary>
        public string StepId
        {
            get
            {
                AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(FlowTrackingId);
                if (trackingData == null) return null;
                // A second lookup for the step; either missing level yields null instead of an
                // exception.
                RunningStepData dataStep = trackingData.GetFlowStepRunData(StepTrackingId, false);
                if (dataStep == null) return null;
                return dataStep.FlowStepId;
            }
        }
    }
}
