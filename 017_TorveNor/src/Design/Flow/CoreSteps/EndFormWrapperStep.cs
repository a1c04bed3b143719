using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Shows an end form, the last form of the form session, with the step data as the form's
    /// data and the display settings of this step.
    /// </summary>
    [Writable]
    public class EndFormWrapperStep : BaseFormStep
    {
        public EndFormWrapperStep()
        {
        }

        public EndFormWrapperStep(string formId) : base(formId)
        {
        }

        public EndFormWrapperStep(ElementRegistration formData) : base(formData)
        {
        }

        protected override FlowExecutionStateInstruction CreateStepInstruction(StepStartData data)
        {
            EndFormInstruction instruction = new EndFormInstruction(data.FlowTrackingID, data.StepTrackingID,
                data.DataValues.Select(kv => new DataPair(kv.Key, kv.Value)).ToArray(), RegistrationId);
            SetupInstruction(instruction, data.Data);
            InitalizeFormSessionInfo(instruction);
            return instruction;
        }
    }
}
