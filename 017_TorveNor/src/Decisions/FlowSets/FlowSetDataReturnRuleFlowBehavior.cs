/*
 * Gives a rule-set flow one fixed "Done" outcome. When the folder sets a rule output type, that
 * outcome carries it as ResultData.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Flow behavior to support returning a Rule Set's resultant data
    /// </summary>
    public class FlowSetDataReturnRuleFlowBehavior : FlowSetFlowBehavior
    {
        public override bool ConstrainFlowOutputs
        {
            get => true;
        }

		public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
		{
			FlowSetTemplateFolderData data = RuleSetUtility.GetDataForFlow(f);

			// If there is no folder data or no RuleOutputType, the fallback is a bare "Done"
			// outcome with no output data.
			if (data?.RuleOutputType != null)
			{
				return new[] { new OutcomeScenarioData("Done", new DataDescription(data.RuleOutputType, "ResultData")) };
			}

			return new[] { new OutcomeScenarioData("Done") };
		}
    }
}
