/*
 * Instruction that sends the client to a custom handler URL for a flow step, carrying the step
 * tracking id and form data. FlowId and StepId are not stored and are not serialized. Each read
 * looks up the tracking data through FlowEngine.GetFlowTrackingData by FlowTrackingId and walks to
 * the step run data, so either property returns null when a lookup finds nothing.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Flow.Service.Execution
{
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class CustomFormInstruction : BaseInstructionWithHandlerURL, IFormInstructionWithStepTrackingId, IFormInstructionWithData
    {
        private string stepTrackingId;
        private TorveNor.ServiceLayer.Services.ContextData.DataPair[] _formData;
        /// <summary>
        /// Instances created through a constructor open the URL in a new window unless told
        /// otherwise.
        /// </summary>
        private bool openUrlInNewWindow = true;

        public CustomFormInstruction(string flowTrackingId, string stepTrackingId, string handlerUrl, TorveNor.ServiceLayer.Services.ContextData.DataPair[] formData)
            : base(flowTrackingId, handlerUrl)
        {
            this.stepTrackingId = stepTrackingId;
            this._formData = formData;
        }

        public CustomFormInstruction()
            : base()
        { }

        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public string StepTrackingId
        {
            get
            {
                return this.stepTrackingId;
            }
            set
            {
                this.stepTrackingId = value;
            }
        }

        /// <summary>
        /// Sets this instruction on the step run data for StepTrackingId by dereferencing the
        /// lookup result directly, so it expects that step data to exist. Unlike the
        /// form-in-session version, it queues no delta.
        /// </summary>
        public void InstructionPushed(AbstractFlowTrackingData data)
        {
            data.GetFlowStepRunData(this.StepTrackingId, false).Instructions = this;
        }

        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] FormData
        {
            get
            {
                return this._formData;
            }
            set
            {
                this._formData = value;
            }
        }

        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public bool OpenUrlInNewWindow
        {
            get
            {
                return this.openUrlInNewWindow;
            }
            set
            {
                this.openUrlInNewWindow = value;
            }
        }

        public string FlowId
        {
            get
            {
                var flowTrackingData = FlowEngine.GetFlowTrackingData(this.FlowTrackingId);
                return flowTrackingData?.FlowId;
            }
        }

        /// <summary>
        /// Makes two lookups per read, first the flow tracking data and then its step run data,
        /// each guarded by a null-conditional so a missing link yields null.
        /// </summary>
        public string StepId
        {
            get
            {
                var flowTrackingData = FlowEngine.GetFlowTrackingData(this.FlowTrackingId);
                var runningStepData = flowTrackingData?.GetFlowStepRunData(this.StepTrackingId, false);
                return runningStepData?.FlowStepId;
            }
        }
    }


}
