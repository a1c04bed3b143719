/*
 * Builds one "Done" outcome that passes each of the folder's flow inputs back out unchanged. When
 * a rule output type is set, it also adds ResultData, so callers get their inputs and the rule
 * result together.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Flow behavior to support passing into Rule Set RuleFlow input data and return
    /// </summary>
    public class FlowSetPassthroughFlowBehavior : FlowSetFlowBehavior
    {
        public override bool ConstrainFlowOutputs 
        { 
            get => true;
        }

		public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
		{
			FlowSetTemplateFolderData data = RuleSetUtility.GetDataForFlow(f);

			OutcomeScenarioData outcome = new OutcomeScenarioData("Done");
			if (ArrayUtilities.IsNotEmpty(data?.FlowInputs))
            {
				Array.ForEach(data.FlowInputs, (fi) => outcome.AddOutputData(fi.ToDataDescription()));
			}
			// Inputs are added before ResultData. With no folder data, the outcome carries no
			// output data at all.
			if (data?.RuleOutputType != null)
			{
				outcome.AddOutputData(new DataDescription(data.RuleOutputType, "ResultData"));
			}
			return new[] { outcome };
		}
	}
}
