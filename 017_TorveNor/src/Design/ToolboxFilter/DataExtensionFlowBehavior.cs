/*
 * Defines the flow behavior used for data extension flows. IncludeInRecentResults and
 * IsUserSettable are both false, validation requires exactly one input and one outcome scenario,
 * and every save reloads the data rules.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.ToolboxFilter
{
    public class DataExtensionFlowBehavior : DefaultFlowBehavior, ISaveAwareFlowBehavior
    {
        public override string Name => "Flow/Rule Data Extension Flow";
        public override string GetUserMessage(Flow.Flow f)
        {
            return "Data extension flows take in a single type and output any number of extra variables that should show up under that type in the data tree.";
        }

        public override bool IncludeInRecentResults => false;

        public override bool IsUserSettable => false;

        /// <summary>
        /// Checks the two rules separately, so one flow can get both issues at once. A null Input
        /// or OutcomeScenarios array fails its check, and an empty result means the flow is valid.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow.Flow flow)
        {
            List<ValidationIssue> validations = new List<ValidationIssue>();

            if (flow.Input == null || flow.Input.Length != 1)
            {
                validations.Add(new ValidationIssue(flow, "Must have one input"));
            }
            if (flow.OutcomeScenarios == null || flow.OutcomeScenarios.Length != 1)
            {
                validations.Add(new ValidationIssue(flow, "Must have one outcome scenario/end step"));
            }
            return validations.ToArray();
        }

        public void OnSave(ElementRegistration elementRegistration, Flow.Flow flow)
        {
            // Runs after every save of a flow with this behavior, whatever changed in it.
            DataRulesLoader.Refresh();
        }

        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow.Flow flow)
        {
            return new BaseActionType[] { };
        }
    }

}
