/*
 * Data-contract summary of how the inputs of a rule, flow or matrix rule are presented: a prompt
 * message, whether input data exists and may be edited, and which edit mode applies. Each
 * constructor fills these values from its source object, and a flow always gets
 * EditInputsType.None.
 */
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class InputsDisplayData
    {
        public InputsDisplayData()
        {

        }

        public InputsDisplayData(Rule rule)
        {
            CanEditInputData = rule.CanEditInputData;
            HasInputData = rule.HasInputData();
            PromptMessage =rule.GetInputsForPrompt<RuleStep>();
            EditInputsType = rule.GetEditInputsType();
        }

        public InputsDisplayData(Flow flow)
        {
            CanEditInputData = flow.ShowFlowInputs;
            // For a flow, input data counts as present when InputData is not empty, and
            // editability comes from ShowFlowInputs.
            HasInputData = !flow.InputData.IsEmpty();
            PromptMessage = flow.GetInputsForPrompt<FlowStep>();
            EditInputsType = EditInputsType.None;
        }

        /// <summary>
        /// EditInputsType is not assigned here, so it keeps the enum's default value.
        /// </summary>
        public InputsDisplayData(MatrixRule rule)
        {
            CanEditInputData = rule.CanEditInputData;
            HasInputData = rule.HasInputData();
            PromptMessage = rule.GetInputsForPrompt();
        }

        [DataMember]
        public string PromptMessage { get; set; }

        [DataMember]
        public bool CanEditInputData { get; set; }

        [DataMember]
        public bool HasInputData { get; set; }

        [DataMember]
        public EditInputsType EditInputsType { get; set; }

    }
}
