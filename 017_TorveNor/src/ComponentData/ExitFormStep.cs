/*
 * Runs as a synchronous flow step that ends the current form session. It reads the session id from
 * the FromSessionInfoId flow-state value and the Outcome Path input, hands that path to ExitForm
 * on the loaded session, and finishes on Done.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;

namespace TorveNor.ComponentData
{

    [Writable]
    public class ExitFormStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        public const string STEP_LABEL = "Exit Form";
        public const string STEP_ID = "exit_form";

        public const string OUTCOME_PATH_KEY = "Outcome Path";

        public override OutcomeScenarioData[] OutcomeScenarios => new[] {
           new OutcomeScenarioData("Done")
        };

        public DataDescription[] InputData => new[] {
            new DataDescription(typeof(string), OUTCOME_PATH_KEY)
        };

        public virtual ResultData Run(StepStartData data)
        {
            string fromSessionInfoId = data.CurrentFlowStateData["FromSessionInfoId"] as string;
            // Read before the id check; a value that is not a string becomes null and is passed to
            // ExitForm as is.
            string outcomePath = data.Data[OUTCOME_PATH_KEY] as string;
            if (string.IsNullOrWhiteSpace(fromSessionInfoId))
            {
                throw new BusinessRuleException("FromSessionInfoId not found in flow state data");
            }

            FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(fromSessionInfoId, true);
            formSessionInfo.ExitForm(outcomePath);
            return new ResultData("Done");
        }

    }
}
