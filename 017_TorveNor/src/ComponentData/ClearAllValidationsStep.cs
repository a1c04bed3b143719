/*
 * Runs as a synchronous flow step that reads the form session id stored under FromSessionInfoId in
 * the flow state, loads that form session, clears all of its validations and finishes on its only
 * outcome, Done.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using System;

namespace TorveNor.ComponentData
{

    [Writable]
    public class ClearAllValidationsStep : BaseFlowAwareStep, ISyncStep
    {
        public const string STEP_LABEL = "Clear All Validations";
        public const string STEP_ID = "clearallvalidations";

        public override OutcomeScenarioData[] OutcomeScenarios => new[] {
           new OutcomeScenarioData("Done")
        };

        public virtual ResultData Run(StepStartData data)
        {
            string fromSessionInfoId = data.CurrentFlowStateData["FromSessionInfoId"] as string;
            // A missing, empty or whitespace id, or a value that is not a string, ends the step
            // with a BusinessRuleException before any session lookup.
            if (String.IsNullOrWhiteSpace(fromSessionInfoId))
            {
                throw new BusinessRuleException("FromSessionInfoId not found in flow state data");
            }

            FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(fromSessionInfoId, true);
            formSessionInfo.ClearAllValidations();
            return new ResultData("Done");
        }

    }
}
