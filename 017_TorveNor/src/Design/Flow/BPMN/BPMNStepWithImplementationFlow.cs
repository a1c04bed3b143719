/*
 * Extends BPMNBaseStep with an optional link to another flow. The designer shows a fixed
 * explanatory message and a picker that stores the linked flow's registration id. Run loads that
 * flow and runs it synchronously with the current step's data before reporting "done".
 */
using System;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNStepWithImplementationFlow : BPMNBaseStep
    {
        [ReadonlyEditor]
        [PropertyClassification(0, "Linking to Implementation", new string[] { "Advanced" })]
        public string MessageForImplementationFlow
        {
            get { return "Selecting an implementation flow is an optional step that allows your business model to be connected to a complete flow that is used for automation and workflow activities. Currently, only synchronous steps are permitted in implementation flows."; }
            // The setter discards every value, so the message always reads the same.
            set { }
        }

        [WritableValue]
        [PropertyClassification(1, "Implementation Flow", new string[] { "Advanced" })]
        [ElementRegistrationPickerEditor(ElementType.Flow)]
        public string RealFlowRegistrationId { get; set; }

        public BPMNStepWithImplementationFlow(string imageId) : base(imageId)
        {
        }

        public override ResultData Run(StepStartData data)
        {
            try
            {
                // Any exception from loading or running the linked flow is rethrown as
                // LoggedException with this flow's tracking id and the original as its inner
                // exception. "done" is returned only after the linked flow completes.
                FlowEngine.StartSyncFlow(FlowEngine.LoadFlowByID(this.RealFlowRegistrationId, false, true, false), new FlowStateData(data));
            }
            catch (Exception e)
            {
                throw new LoggedException("Error running implementation flow step from within flow [" + data.FlowTrackingID + "]", e);
            }

            return new ResultData("done");
        }
    }
}
