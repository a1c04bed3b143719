/*
 * Carries flow and step details to clients as serializable objects. StepInfo copies a flow step's
 * identifiers and name and turns its input data and outcome scenarios into type descriptions
 * through ConfigurationStorageService. FlowInfo copies a flow's start and prompt settings.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities.Service;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class StepInfo
    {
        /// <summary>
        /// step.Flow must be non-null, because its Id is read first.
        /// </summary>
        public StepInfo(FlowStep step)
        {
            this.FlowID = step.Flow.Id;
            this.StepID = step.Id;
            TypeDescription[] typeDescriptions = ConfigurationStorageService.GetElementTypeDescription(step.InputData);
            // When no input type descriptions come back, StepInputs stays null rather than holding
            // an empty wrapper.
            if (typeDescriptions != null)
                this.StepInputs = new ElementInputTypeDescription()
                {
                    TypeDescription = typeDescriptions
                };

            // Output descriptions come from the step's outcome scenarios, not from its input data.
            this.StepOutputs = ConfigurationStorageService.GetElementOutputTypeDescriptions(step.OutcomeScenarios);

            Name = step.Name;
        }

        [DataMember]
        public string StepID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string FlowID { get; set; }

        [DataMember]
        public ElementOutputTypeDescription[] StepOutputs { get; set; }

        [DataMember]
        public ElementInputTypeDescription StepInputs { get; set; }
    }

    [DataContract]
    public class FlowInfo
    {
        /// <summary>
        /// A null flow is accepted and leaves every property at its default: null strings, the
        /// default StartFlowOption value and false.
        /// </summary>
        public FlowInfo(Flow flow)
        {
            if(flow != null)
            {
                this.FlowID = flow.Id;
                this.StartNewFlow = flow.StartNewFlow;
                this.PromptMessage = flow.PromptMessage;
                this.PromptButtonName = flow.PromptButtonName;
                this.ShowOpenPortalButton = flow.ShowOpenPortalButton;
            }

        }

        [DataMember]
        public string FlowID { get; set; }

        [DataMember]
        public StartFlowOption StartNewFlow { get; set; }

        [DataMember]
        public string PromptMessage { get; set; }

        [DataMember]
        public string PromptButtonName { get; set; }

        [DataMember]
        public bool ShowOpenPortalButton { get; set; }
    }
}
